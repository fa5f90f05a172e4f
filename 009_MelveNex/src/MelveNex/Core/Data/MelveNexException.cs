using System;

namespace MelveNex.Core.Data
{
    /// <summary>
    /// An error raised by the program's own checks (for example a command the user has no access
    /// to).
    /// </summary>
    public class MelveNexException : Exception
    {
        public MelveNexException(string message) : base(message)
        {
        }

        public MelveNexException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
