using MelveNex.Core.Data;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.UI.Callbacks.Screen;
using WelveNia;
using MelveNex.AppState;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.UI.Settings;

namespace MelveNex.Testing.Helpers
{
    /// <summary>
    /// Some elements require waiting for certain transitions to end after being activated. Each such case is handled here.
    /// <para>It is called at the end of the method that activates elements through simulated inputs.</para>
    /// </summary>
    public static class InputSimulationSpecialCases
    {
        /// <summary>
        /// Dispatches by element identity; add one branch per element that needs an extra wait.
        /// </summary>
        public static async Task HandleSpecialCases(VisualElement element)
        {
            if (element == UIToolkitElements.MeshColorPickerButton)
            {
                await WaitForColorPickerInstanceToBePickable();
            }
        }

        private static async Task WaitForColorPickerInstanceToBePickable()
        {
            ColorPicker colorPicker = ScreenInterface.MeshColorPicker;
            // Throws if the colour picker is not pickable within 30 frames.
            await Async.WaitUntilTrue(() => colorPicker.IsPickable, 30);

            await AsyncAppState.WaitForAllTransitions();
            // A yield between two waits catches transitions that begin only after the first ones
            // end.
            await Task.Yield();
            await AsyncAppState.WaitForAllTransitions();
        }
    }
}
