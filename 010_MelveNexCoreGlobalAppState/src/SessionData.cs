using System;
using System.Linq;
using UnityEngine;

namespace MelveNex.Core.GlobalAppState
{
  public static class SessionData
  {
    private static string _uriThatOpenedApp;

    /// <summary>
    /// Reading this property triggers the lookup below.
    /// </summary>
    public static bool WasAppOpenedViaUri => UriThatOpenedApp.Length > 0;

    /// <summary>
    /// Resolved once and cached; the web or deep-link URL wins, then a second command line argument
    /// with the welvenix scheme.
    /// </summary>
    public static string UriThatOpenedApp
    {
      get
      {
        // Caching happens only on a non-null value.
        if (_uriThatOpenedApp != null) return _uriThatOpenedApp;

        _uriThatOpenedApp = Application.absoluteURL;

        if (!string.IsNullOrEmpty(_uriThatOpenedApp)) return _uriThatOpenedApp;
        
        var args = Environment.GetCommandLineArgs().ToList();

        // The first argument is the executable path, so a link can only appear from the second one
        // on.
        if (args.Count <= 1) return _uriThatOpenedApp;

        string potentialUri = args[1];

        if (potentialUri.StartsWith("welvenix://"))
        {
          _uriThatOpenedApp = potentialUri;
        }

        return _uriThatOpenedApp;
      }
    }
  }
}
