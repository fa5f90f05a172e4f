/*
 * Hands a URL to Application.OpenURL to open it outside the app.
 */
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Helpers
{
    public static class OpenWebView
    {
        public static void Open(string url)
        {
            Application.OpenURL(url);
        }
    }
}
