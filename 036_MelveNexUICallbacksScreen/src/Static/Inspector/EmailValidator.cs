using System.Text.RegularExpressions;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    /// <summary>
    /// Checks the shape of an e-mail address before a space is shared with it.
    /// </summary>
    internal static class EmailValidator
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// One "@" with a name before it and a domain with a dot after it, no spaces.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && EmailPattern.IsMatch(email);
        }
    }
}
