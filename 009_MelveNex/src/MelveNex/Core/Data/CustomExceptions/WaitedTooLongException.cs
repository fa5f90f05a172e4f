using System;

namespace MelveNex.Core.Data.CustomExceptions
{
    /// <summary>
    /// Thrown when a wait gives up before its condition came true within the allowed time.
    /// </summary>
    public class WaitedTooLongException : Exception
    {
        public WaitedTooLongException()
        {
        }

        public WaitedTooLongException(string message) : base(message)
        {
        }

        public WaitedTooLongException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
