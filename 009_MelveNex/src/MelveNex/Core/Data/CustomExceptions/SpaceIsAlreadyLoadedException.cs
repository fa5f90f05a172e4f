using System;

namespace MelveNex.Core.Data.CustomExceptions
{
    /// <summary>
    /// Thrown when a space is asked to load while it is already loaded.
    /// </summary>
    public class SpaceIsAlreadyLoadedException : Exception
    {
        public SpaceIsAlreadyLoadedException()
        {
        }

        public SpaceIsAlreadyLoadedException(string message) : base(message)
        {
        }

        public SpaceIsAlreadyLoadedException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
