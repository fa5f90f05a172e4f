/*
 * Connects the inspector's space section to its UI Toolkit controls. It binds the project box
 * toggle and the vertical exaggeration slider to static properties, wires the unload button, and
 * registers the geolocation menus. Some controls are kept in step with the last selected space by
 * polling on an element's scheduler instead of by events, so they follow the selection without
 * being registered again. RegisterSpaceCallbacks is the entry point and calls the two private
 * helpers.
 */
using System.Linq.Expressions;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.UI.UIActions;
using UnityEngine.UIElements;
using Toggle = UnityEngine.UIElements.Toggle;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
   internal static class GUIInspectorSpace
   {
        internal static void RegisterSpaceCallbacks()
        {
            UIToolkitElements.ProjectBoxToggle
               .BindToStaticProperty(() => InspectorControls.ProjectBoxToggle);

            RegisterProjectBoxSelectionToggle();

            RegisterSpaceVerticalExaggeration();
            
            UIToolkitElements.UnloadSpace.Button
               .clicked += UIActionsInterface.UnloadSelectedSpace;
            
            GUIInspectorGeolocation.RegisterCallbacksDatumMenu();
            GUIInspectorGeolocation.RegisterCallbacksProjectionMenu(); 
            GUIInspectorGeolocation.RegisterCallbacksHemisphereMenu(); 
            GUIInspectorGeolocation.RegisterCallbackZoneTextfield();

            // Polls every 150 ms so the coordinate system controls show changes made outside these
            // menus.
            UIToolkitElements.CoordinateSystemFunctionalFrame.schedule
               .Execute(GUIInspectorGeolocation.ScheduledUpdateCoordinateSystemUI)
               .Every(150);
        }

        private static void RegisterSpaceVerticalExaggeration()
        {
            // Limits the slider to 1–10. The rollback button below resets the space to 1, the
            // slider's lower bound.
            UIToolkitElements.VerticalExaggeration.BasicSlider.lowValue = 1;
            UIToolkitElements.VerticalExaggeration.BasicSlider.highValue = 10;
            
            UIToolkitElements.VerticalExaggeration.BindingToStaticProperty(
               () => InspectorControls.VerticalExaggeration);
            
            UIToolkitElements.RollbackVerticalExaggeration.clicked += () => GlobalSelector.LastSelectedSpace
               .SpaceState.SetVerticalExaggeration(1);
        }

        private static void RegisterProjectBoxSelectionToggle()
        {
            var toggle = UIToolkitElements.ProjectBoxBlockSelectionToggle;
            
            // Copies the selected space's flag into the toggle every 100 ms. When no space is
            // selected, the toggle keeps whatever value it last had.
            toggle.schedule.Execute(() =>
            {
                if (GlobalSelector.LastSelectedSpace == null)
                {
                    return;
                }
                
                toggle.value = GlobalSelector.LastSelectedSpace.SelectionBlockedByBox;
            }).Every(100);
            
            // Writes user changes back to the space. When the poll above changes toggle.value,
            // this callback also fires and writes back the value it just read.
            toggle.RegisterValueChangedCallback(evt => 
            { 
                if (GlobalSelector.LastSelectedSpace == null)
                {
                    return;
                }
                
                GlobalSelector.LastSelectedSpace.SelectionBlockedByBox = evt.newValue;
            });
        }
   }
}
