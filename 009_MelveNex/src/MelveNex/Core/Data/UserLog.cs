/*
 * Collects log messages as Update entries in a static list and starts the shared progress bar when
 * a message comes with a loading token. Redrawing is requested by raising a flag rather than done
 * directly.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.Data.UserContainers.UserStreamContainers;
using MelveNex.Core.Interfaces;
using MelveNex.Core.PrimalRoutines;
using WelveNia.ScrollViews;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace MelveNex.Core.Data
{
    using WelveNia;
    using System;
    using Data.GUI.UIToolkitElementsQueries;

    public static class UserLog
    {
        public static readonly List<Update> UserLogUpdates = new List<Update>();
        public static readonly List<Update> InterfaceLogMessages = new List<Update>();
        private static readonly WelveNixProgressBar UserLogProgressBar;

        public static Action<ListElementUserLog, Update> PaintAlwaysVisibleMessage;
        public static bool RefreshUserLogNextFrame = false;

        /// <summary>
        /// Runs on first use of the class and reads the progress bar once, so the UI elements must
        /// already exist by then.
        /// </summary>
        static UserLog()
        {
            UserLogProgressBar = UIToolkitElements.UserLogProgressBar;
        }

        /// <summary>
        /// Uses the token's name as the message text; with no token, the text is null.
        /// </summary>
        public static void AddMessage(LoadingToken loadingToken = null)
        {
            AddMessage(loadingToken?.name, loadingToken);
        }

        public static void AddMessage(string newMessage, LoadingToken loadingToken = null)
        {
            Update messageUpdate = new(newMessage);
            
            UserLogUpdates.Add(messageUpdate);
            
            if (loadingToken != null)
            {        
                UserLogProgressBar.StartProgressBar(loadingToken);
            }
        }

        public static void RefreshUserLog()
        {
            RefreshUserLogNextFrame = true;
        }
    }
}
