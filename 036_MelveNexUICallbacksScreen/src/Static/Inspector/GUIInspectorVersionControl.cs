/*
 * Connects the state-versioning controls: choosing an entry in the children list checks out that
 * version, and the branch button commits the current state. The merge and delete buttons only log
 * an error.
 */
using MelveNex.API.AppStateChangeCallbacks;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using UnityEngine.UIElements;


namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    public static class GUIInspectorVersionControl
    {
        private static int _privateIdx;
        
        internal static void RegisterStateVersionControl()
        {
            // Example: list value 3 checks out version index 2.
            UIToolkitElements.ChildrenStateList.RegisterValueChangedCallback<int>(_ =>
            {
                StateVersioning.CheckoutStateVersioning(_.newValue - 1); // Minus 1 because the list starts at 0.
            });

            UIToolkitElements.BranchStateButton.Button.clicked += StateVersioning.CommitStateVersioning;
            UIToolkitElements.MergeStateButton.Button.clicked += () => UnityEngine.Debug.LogError("Not implemented yet");
            UIToolkitElements.DeleteStateButton.Button.clicked += () => UnityEngine.Debug.LogError("Not implemented yet");
        }
    }
}
