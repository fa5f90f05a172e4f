/*
 * Defines an exception type derived from SystemException; both constructors only forward the
 * message, and optionally an inner exception, to the base.
 */
using System;
using System.Dynamic;

namespace MelveNex.Core.Data.CustomExceptions
{
    public class SettingsNotYetAppliedException : SystemException
    {
        public SettingsNotYetAppliedException(string? message) : base(message)
        {
        }

        public SettingsNotYetAppliedException(string? message, Exception? inner) : base(message, inner)
        {
        }
    }
}
