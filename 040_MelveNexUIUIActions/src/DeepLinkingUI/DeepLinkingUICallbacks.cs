/*
 * Wires the copy-public-link button: a click creates a new sharing link for the selected space's
 * metadata, copies it to the clipboard and may show the warning popup.
 */
using MelveNex.API.Selection;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using UnityEngine;

namespace MelveNex.UI.UIActions.DeepLinkingUI
{
    public static class DeepLinkingUICallbacks
    {
        public static void Register() 
        {
            UIToolkitElements.CopyPublicLinkToSpaceButton.Button.clicked += () => 
            {
                if (SelectionState.SelectedSpaceMeta == null) 
                {
                    Debug.LogWarning("No project meta is selected");
                    return;
                }

                // Links from this button expire after 7 days and are always copied; the task is
                // discarded, so the handler returns without waiting for it.
                _ = DeepLinkingUIActions.RefreshSharingLink(SelectionState.SelectedSpaceMeta, 7, true);
            };
        }
    }
}
