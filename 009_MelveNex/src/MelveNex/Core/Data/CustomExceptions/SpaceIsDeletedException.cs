using System;

namespace MelveNex.Core.Data.CustomExceptions
{
    /// <summary>
    /// Thrown when an action needs a space that has been deleted.
    /// </summary>
    public class SpaceIsDeletedException : Exception
    {
        public SpaceIsDeletedException()
        {
        }

        public SpaceIsDeletedException(string message) : base(message)
        {
        }

        public SpaceIsDeletedException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
