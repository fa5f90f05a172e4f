/*
 * Keeps the static-mesh inspector in step with the mesh in GlobalSelector.LastSelectedStaticMesh.
 * It tints the color picker icon with the mesh's main color, writes vertex and triangle counts
 * into labels, and wires the rollback and picker buttons. The update methods do nothing when no
 * mesh is selected, while the click handlers read the selection only when clicked.
 */
using MelveNex.Core.Data.GUI;
using MelveNex.UI;
using MelveNex.UI.UIActions;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalRoutines;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    internal static class GUIInspectorStaticMesh
    {
        public static void UpdateColorFieldFromGo(Button colorPickerButton)
        {
            if (GlobalSelector.LastSelectedStaticMesh == null)
            {
                return;
            }

            // Looks up the child element named "icon-button-icon" inside the button, since that
            // child's tint, not the button's, shows the color.
            var icon = colorPickerButton.QueryFirst<VisualElement>("icon-button-icon");

            icon.style.unityBackgroundImageTintColor = GlobalSelector.LastSelectedStaticMesh.MainColor;
        }

        internal static void UpdateMeshProperties()
        {
            if (GlobalSelector.LastSelectedStaticMesh == null)
            {
                return;
            }

            UIToolkitElements.MeshVertexCountValue.text =
                GlobalSelector.LastSelectedStaticMesh.UnityMesh.vertexCount.ToString();
            // The triangle index array holds three indices per triangle, so its length is divided
            // by three; a mesh with 12 triangles shows 12.
            UIToolkitElements.MeshCellCountValue.text =
                (GlobalSelector.LastSelectedStaticMesh.UnityMesh.triangles.Length / 3).ToString();
        }

        public static void RegisterCallbackRollbacks()
        {
            UIToolkitElements.MeshColorPickerRollbackButton.clicked += () =>
            {
                // Resets the color through the mesh state, then copies the mesh's resulting main
                // color into any open picker so the two agree.
                GlobalSelector.LastSelectedStaticMesh.MeshState.SetColor(default);

                if (AppState.TempGUIControls.OpenedMeshColorPicker != null)
                {
                    AppState.TempGUIControls.OpenedMeshColorPicker.SelectedColor =
                        GlobalSelector.LastSelectedStaticMesh.MainColor;
                }
            };
        }

        public static void RegisterCallbackMeshColorPicker()
        {
            var colorPickerButton = UIToolkitElements.MeshColorPickerButton;

            colorPickerButton.RegisterToggleState(null);

            colorPickerButton.Button.clicked += async () =>
            {
                // The mesh is passed as a function rather than a value, so SetColorPicker reads
                // the selection current at the moment it calls it.
                await UIActionsColorPicker.SetColorPicker(colorPickerButton,
                    () => { return GlobalSelector.LastSelectedStaticMesh; });
            };
        }
    }
}
