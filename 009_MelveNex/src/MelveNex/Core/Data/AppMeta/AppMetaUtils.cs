using System;
using Humanizer;

namespace MelveNex.Core.Data.AppMeta
{
    /// <summary>
    /// Helpers that turn app metadata values into text for the interface.
    /// </summary>
    public static class AppMetaUtils
    {
        /// <summary>
        /// Unix milliseconds as relative text, e.g. "2 hours ago".
        /// </summary>
        public static string HumanizeTimeStamp(long unixTimeMilliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(unixTimeMilliseconds).UtcDateTime.Humanize();
        }
    }
}
