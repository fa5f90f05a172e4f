/*
 * Wires the explorer's add-3D-object panel: one button shows the type picker and hides the bottom
 * frame, and its cancel button reverses both display styles. It also makes a palette button
 * draggable with a prepared Object3D.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Explorer
{
    public static class GUIExplorer3DObjects
    {
        internal static void Register3DObjectsCallbacks()
        {
            UIToolkitElements.AddObject3DButton.Button.clicked += () =>
            {
                UIToolkitElements.Objects3dByType.style.display = DisplayStyle.Flex;
                UIToolkitElements.ExplorerBottomFrame.style.display = DisplayStyle.None;
            };
            UIToolkitElements.Objects3dAddObjectCancel.clicked += () =>
            {
                UIToolkitElements.Objects3dByType.style.display = DisplayStyle.None;
                UIToolkitElements.ExplorerBottomFrame.style.display = DisplayStyle.Flex;
            };

            // One Object3D is built here, once at registration, and handed to MakeButtonDraggable
            // for the Object3DSphere button.
            var object3d = new Object3D(Object3DType.Capsule);
            UIToolkitElements.Object3DSphere.MakeButtonDraggable(object3d);
        }
    }
}
