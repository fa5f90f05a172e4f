/*
 * Finds one sandbox label and registers two hyperlink keys on it, "0" and "1", each paired with an
 * action that silently zooms to the view with that same index.
 */
using MelveNex.Core.Data.GUI;
using MelveNex.Core.PrimalRoutines;
using MelveNex.UI.UIActions;
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Sandbox
{
	internal static class SandboxHyperlinksHandler
    {
        internal static void Setup()
        {
            HandleFoo();
        }

        static void HandleFoo()
        {
            #region Get the label

            var labelToModify = UIToolkitQueries.QueryFirst<Label>("settings-dev-sandbox-hyperlinks-label-0");

            #endregion
            
            // Each key is paired with the action for that link; adding a view means adding both a
            // key and its zoom call here.
            var dict = new Dictionary<string, System.Action>
            {
                {"0", () => UIActionsViewBlocks.SilentZoomToView(0)}, 
                {"1", () => UIActionsViewBlocks.SilentZoomToView(1)}, 
            };
            
            UIToolkitUtilities.RegisterHyperlinks(labelToModify, dict);
        }
    }
}
