using System;

namespace MelveNex.Core.Data.CustomExceptions
{
    /// <summary>
    /// Thrown when a server resource (a blob or an endpoint) does not exist.
    /// </summary>
    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException()
        {
        }

        public ResourceNotFoundException(string message) : base(message)
        {
        }

        public ResourceNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
