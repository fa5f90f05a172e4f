/*
 * Opens a color picker next to a toggle button and writes each color it reports into either a
 * static mesh's main color or a structural element's color. Both public overloads capture their
 * target and pass a setter to one shared routine. That routine keeps the open picker in the static
 * TempGUIControls.OpenedMeshColorPicker field and opens or closes it according to the button's
 * toggle state.
 */
using System;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data.GeoModeling;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.UIActions
{
    public static class UIActionsColorPicker
    {
        public static async Task SetColorPicker(Core.GUI.WelveNia.WelveNixVisualElementInput colorPickerButton,
            Func<Core.Data.MelveNexContent.GeologicalData.MelveNexStaticMeshData> selectedMesh)
        {
            await Task.Yield();
            // The getter is read once, after the yield, and the callback writes into that captured
            // object. The color therefore keeps going to the mesh that was selected when the
            // picker opened, even if the selection changes later.
            var selectedMeshWhenOpened = selectedMesh();
            await OpenColorPickerAndLinkItToColor(colorPickerButton, selectedMeshWhenOpened.MainColor,
                () => selectedMeshWhenOpened.MainColor = TempGUIControls.OpenedMeshColorPicker.SelectedColor);
        }


        public static async Task SetColorPicker(Core.GUI.WelveNia.WelveNixVisualElementInput colorPickerButton,
            Func<StructuralElement> linkedObject)
        {
            await Task.Yield();
            var linkedObjectWhenOpened = linkedObject();
            await OpenColorPickerAndLinkItToColor(colorPickerButton, linkedObjectWhenOpened.Color,
                () =>
                {
                    linkedObjectWhenOpened.Color =
                        TempGUIControls.OpenedMeshColorPicker.SelectedColor;
                });
        }

        static async Task OpenColorPickerAndLinkItToColor(
            Core.GUI.WelveNia.WelveNixVisualElementInput colorPickerButton, Color previousColor,
            Action changeSpecificColor)
        {
            // A checked toggle means open, and the new picker replaces whatever the shared field
            // held; unchecked means close the picker currently stored there.
            if (colorPickerButton.ToggleStateChecked)
            {
                TempGUIControls.OpenedMeshColorPicker = new global::WelveNia.ColorPicker()
                {
                    pickingMode = PickingMode.Position,
                    style = { position = Position.Absolute },
                    RGB = previousColor,
                };
                await TempGUIControls.OpenedMeshColorPicker.OpenColorPicker(previousColor,
                    colorPickerButton.parent);
                // This callback is registered only after OpenColorPicker completes, and it reads
                // SelectedColor from the shared field each time it runs.
                TempGUIControls.OpenedMeshColorPicker.RegisterActionOnValueChanged(changeSpecificColor);
                TempGUIControls.OpenedMeshColorPicker.RegisterOnClosePanelAction(()=>
                {
                    // When the panel closes, the button is unchecked and deactivated, so its state
                    // matches the panel again.
                    colorPickerButton.ToggleStateChecked = false;
                    colorPickerButton.SetActive(false, false);
                }, global::WelveNia.WelveNixVisualElementContainer.PanelLocation.Inspector);
                    
                TempGUIControls.OpenedMeshColorPicker.PreviousColorIconButton.Icon.style
                    .unityBackgroundImageTintColor = previousColor;
            }
            else
            {
                await TempGUIControls.OpenedMeshColorPicker.ClosePanel();
            }
        }
    }
}
