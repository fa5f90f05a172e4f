using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using UnityEngine;

namespace MelveNex.Modules.AutoUpdate
{
    /// <summary>
    /// Handles the server's answer that this version of the app is too old: the user is told
    /// which version is needed and the downloads page is opened.
    /// </summary>
    public static class AutoUpdateInterface
    {
        public static Task UpdateApp(string requiredVersion)
        {
            var message = $"This version ({Application.version}) of the app is out of date. " +
                          $"Please install version {requiredVersion} or later.";
            Debug.LogWarning(message);
            UserLog.AddMessage(message);
            Application.OpenURL(ExternalPublicLinks.Downloads);
            return Task.CompletedTask;
        }
    }
}
