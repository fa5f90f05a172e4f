/*
 * Records user-facing log messages and marks that the log needs a refresh. AddMessage wraps the
 * text in an Update, appends it to UserLogUpdates, and starts the progress bar when a loading
 * token is given. The token-only overload uses the token's name as the text, or null when there is
 * no token.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.Updates;
using WelveNia;
using UnityEngine;

namespace MelveNex.Core.GlobalAppState
{
  public static class UserLog
  {
    public static readonly List<Update> UserLogUpdates = new();
    public static readonly List<Update> InterfaceLogMessages = new();
    /// <summary>
    /// Read from UIToolkitElements when the class is first initialized, so that element must exist
    /// by then.
    /// </summary>
    private static readonly WelveNixProgressBar UserLogProgressBar = UIToolkitElements.UserLogProgressBar;
    public static Action<ListElementUserLog, Update> PaintAlwaysVisibleMessage;
    public static bool RefreshUserLogNextFrame = false;


    public static void AddMessage(LoadingToken loadingToken = null)
      => AddMessage(loadingToken?.name, loadingToken);

    public static void AddMessage(string newMessage, LoadingToken loadingToken = null)
    {
      Update message = new Update(newMessage);

      UserLogUpdates.Add(message);

      if (loadingToken != null)
      {
        UserLogProgressBar.StartProgressBar(loadingToken);
      }
    }

    /// <summary>
    /// Only sets the flag; nothing in this class clears it.
    /// </summary>
    public static void RefreshUserLog() => RefreshUserLogNextFrame = true;
  }
}
