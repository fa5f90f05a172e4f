/*
 * An exception that carries the version text an update must reach, in the public read-only
 * RequiredVersion field.
 */
using System;

namespace MelveNex.Core.Data.CustomExceptions
{
    public class AppRequiresUpdateException : Exception
    {
        public readonly string RequiredVersion;

        /// <summary>
        /// Leaves Message at the default text of Exception. The other two constructors set the
        /// message, and the last also sets the inner exception.
        /// </summary>
        public AppRequiresUpdateException(string requiredVersion)
        {
            RequiredVersion = requiredVersion;
        }

        public AppRequiresUpdateException(string message, string requiredVersion)
            : base(message)
        {
            RequiredVersion = requiredVersion;
        }

        public AppRequiresUpdateException(string message, string requiredVersion, Exception inner)
            : base(message, inner)
        {
            RequiredVersion = requiredVersion;
        }
    }
}
