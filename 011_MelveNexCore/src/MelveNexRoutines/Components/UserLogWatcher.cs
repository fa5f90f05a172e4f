using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Components;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.GlobalAppState;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;
using Length = UnityEngine.UIElements.Length;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Core.MelveNexRoutines.Components
{
    /// <summary>
    /// Rebuilds the on-screen log list and its always-visible line when the message count changes
    /// or a refresh is requested.
    /// </summary>
    public class UserLogWatcher : MonoBehaviour
    {
        private static ListElementUserLog _userMessagesAlwaysVisible;
        private static Action<ListElementUserLog, Update> _paintAlwaysVisibleMessage;
        
        private int _userLogMessagesCount;


        private void Start()
        {
            // Make sure there is no lag writing log messages in the log text box.
            UIToolkitElementsQueries.UIToolkitElements.UserMessagesTextField.isAlwaysReadOnly = true;

            // Add the always visible identifier and update the actual logs text. 
            var newAlwaysVisibleLabel = new ListElementUserLog();
            // Absolutely positioned at 89% width so it overlays the text field without covering
            // its full width.
            newAlwaysVisibleLabel.style.top = 7;
            newAlwaysVisibleLabel.style.position = Position.Absolute;
            newAlwaysVisibleLabel.style.overflow = Overflow.Hidden;
            newAlwaysVisibleLabel.style.width = new StyleLength(Length.Percent(89));
            _userMessagesAlwaysVisible = newAlwaysVisibleLabel;
            UIToolkitElementsQueries.UIToolkitElements.UserMessagesTextField.Add(_userMessagesAlwaysVisible);
        }

        // Refresh the log list.
        private void Update()
        {
            // Only refresh when we have an update to do.
            if (_userLogMessagesCount != UserLog.UserLogUpdates.Count || UserLog.RefreshUserLogNextFrame)
            {
                // Comparing counts misses a same-count change, which is what
                // RefreshUserLogNextFrame covers.
                _userLogMessagesCount = UserLog.UserLogUpdates.Count;
                RefreshUserLog();
                UserLog.RefreshUserLogNextFrame = false;
            }
            
        }
        
        private static void RefreshUserLog()
        {
            // make sure we show the latest updates, only if necessary.
            var lastSpace = GlobalSelector.LastSelectedSpace;
            
            // refresh the log messages.
            UserLog.InterfaceLogMessages.Clear();
            
            // Execution order issue: the updates may not have been loaded before this is executed.
            List<Update> spaceUpdates;
            // Without a space or its updates manager, only session messages are shown.
            if (lastSpace != null && lastSpace.SpaceUpdatesManager != null)
            {
                // Order by date: first we get the last 20 messages.
                spaceUpdates = lastSpace.SpaceUpdatesManager.GetLastUpdatesFromArrays( takeCount: 20);
                UserLog.InterfaceLogMessages.AddRange(spaceUpdates);
            }
            
            // Add the new messages at the end.
            UserLog.InterfaceLogMessages.AddRange(UserLog.UserLogUpdates);

            // Sorted with the Update type's own comparison, which decides which entry ends up
            // first.
            UserLog.InterfaceLogMessages.Sort();
            
            UIToolkitElementsQueries.UIToolkitElements.LogList.RefreshItems();

            // Alwaysvisible message will be the last one on the list.
            var lastMessage = UserLog.InterfaceLogMessages.FirstOrDefault();
            UserLog.PaintAlwaysVisibleMessage.Invoke(
                _userMessagesAlwaysVisible,
                lastMessage
            );
            
        }


    }
}
