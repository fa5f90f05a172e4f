/*
 * Wires up the static inspector panel. One entry point asks the sibling inspector classes to
 * register their own callbacks, hooks the multiplayer buttons, and then sets up two recycled
 * ListViews. Both lists read from shared lists in GlobalUIToolKitList, so each view shows whatever
 * its list holds at the next rebuild. UpdateClippingPrimitivesList refills the clipping list from
 * a space and redraws it. Row handlers capture the item bound at that moment, so a click acts on
 * the row's current content.
 */
using System.Linq;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.API.Content.Allocation;
using MelveNex.API.App.Routines;
using MelveNex.Core.Data;
using MelveNex.UI.Callbacks.Screen.Static.Inspector;
using MelveNexContent = MelveNex.Core.Data.MelveNexContent;
using Plugins.elleLin.API;
using MelveNex.API.Selection;
using System;
using MelveNex.Core.Data.GUI.WelveNia;
using UnityEngine.UIElements;
using MelveNex.Modules.UIToolkitMelveNex.Tooltips;
using WelveNia.Container.ExpansionPanel;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    static class GUIInspector
    {
        internal const int SCHEDULE_TIMER_DURATION = 150;
        /// <summary>
        /// The sibling classes register first and the two list bindings come last. Every handler
        /// here is added with +=, so calling this twice would add each handler again, and one click
        /// would then fire it twice.
        /// </summary>
        public static void RegisterCallbacksInspector()
        {
            GUIInspectorStaticData.RegisterStaticDataCallbacks();
            GUIInspectorSpace.RegisterSpaceCallbacks();
            GUIInspectorRemoteSpaceMeta.RegisterSpaceMetaInspectorCallbacks();
            GUIInspectorVersionControl.RegisterStateVersionControl();
            GUIInspectorGeoModel.RegisterGeoModelInspectorCallbacks();
            // MultiplayerButton is a collection, so every button in it gets the same handler. The
            // `as` cast yields null when nothing is selected in the sessions list or the selection
            // is not a Lobby, and ToggleConnection then receives that null.
            UIToolkitElements.MultiplayerButton.ForEach(button =>
            {
                button.clicked += () =>
                {
                    MultiplayerAPI.ToggleConnection(UIToolkitElements.AvailableSessionsList.selectedItem as Unity.Services.Lobbies.Models.Lobby);
                };
            });

            GUIInspectorAnnotations.RegisterAnnotationsCallbacks();
            GUIInspectorProbes.RegisterProbeCallbacks();
            BindClippingPrimitivesList();
            BindModifiersList();
        }

        static void BindClippingPrimitivesList()
        {
            var clippingPrimitiveListView = UIToolkitElements.ClippingPrimitivesList;
            Func<VisualElement> makeItem = () => MelveNexLoader.ClippingPrimitivesListItem.Instantiate();

            // Because rows are recycled, each bind adds another value callback to the same toggle; each
            // button keeps its handler in userData, so a bind replaces the handler of the row's earlier content.
            void BindItem(VisualElement e, int i)
            {
                var annotationIcon = e.Q<ExpansionPanelTop>("clipping-list-item").TitleText;
                var content = GlobalUIToolKitList.ClippingPrimitivesPerProject[i];
                // The title uses the list index, so the third plane reads "Clipping plane: 2".
                // After a delete, the list is rebuilt and the remaining planes are numbered again.
                annotationIcon.text = "Clipping plane: " + i;
                e.Q<IconButtonWithLabel>("clipping-primitives-inspector-select-content-button").Button.ReplaceClickHandler(() => { SelectionAPI.SelectContent(content); });
                var toggle = e.Q<IconButtonWithLabel>("clipping-primitives-inspector-show").Toggle;
                toggle.value = true;
                toggle.RegisterValueChangedCallback(evt =>
            {
                UnityEngine.Debug.LogError("Obsolete method no longer implemented.");
});
                e.Q<IconButtonWithLabel>("clipping-primitives-inspector-delete").Button.ReplaceClickHandler(() =>
                {
                    // The plane is deleted first. The list is then refilled from the last selected
                    // space, so the removed row is gone after the rebuild.
                    ClippingPrimitivesAPI.DeletePlaneForCurrentProject(content);
                    UpdateClippingPrimitivesList(GlobalSelector.LastSelectedSpace);
                });
            }

            // The view holds a reference to this shared list. UpdateClippingPrimitivesList clears
            // and refills this same object rather than assigning a new one, which keeps this
            // binding valid.
            clippingPrimitiveListView.itemsSource = GlobalUIToolKitList.ClippingPrimitivesPerProject;
            clippingPrimitiveListView.bindItem = BindItem;
            clippingPrimitiveListView.makeItem = makeItem;
            // Selecting a row selects its plane. With an empty selection, FirstOrDefault returns
            // null, and that null is passed on.
            clippingPrimitiveListView.onSelectionChange += (evt) => { SelectionAPI.SelectContent((MelveNexContent.MelveNexClippingPrimitive)evt.FirstOrDefault()); };
        }

        /// <summary>
        /// Fills the clipping list with the space's clipping planes and redraws it.
        /// </summary>
        internal static void UpdateClippingPrimitivesList(MelveNexContent.MelveNexSpace space)
        {
            // Precondition: space must not be null, because its Contents are read. Clear followed
            // by AddRange replaces the entries in place, and Rebuild then binds every row again.
            GlobalUIToolKitList.ClippingPrimitivesPerProject.Clear();
            GlobalUIToolKitList.ClippingPrimitivesPerProject.AddRange(space.Contents.ClippingPrimitives);
            UIToolkitElements.ClippingPrimitivesList.Rebuild();
        }

        /// <summary>
        /// Same pattern as the clipping list, over ModifiersPerContent: rows come from a template,
        /// there is one modifier per row, and no selection handler is set.
        /// </summary>
        static void BindModifiersList()
        {
            var clippingPrimitiveListView = UIToolkitElements.ModifiersList;
            Func<VisualElement> makeItem = () => MelveNexLoader.ModifiersListItem.Instantiate();
            // Rows are recycled here too, so each bind replaces the delete handler of the row's earlier modifier.
            void BindItem(VisualElement e, int i)
            {
                var expansionPanelTop = e.Q<ExpansionPanelTop>("modifiers-list-item");
                var titleElement = expansionPanelTop.TitleText;
                var icon = expansionPanelTop.TitleIcon;


                // Read at bind time and captured by the delete handler below. A click therefore
                // removes the modifier from the content that was selected when this row was bound.
                var selectedContentBase = GlobalSelector.SelectedContent;

                var modifier = GlobalUIToolKitList.ModifiersPerContent[i];
                // GeoLocated and Metadata each set their icon and then jump to the Height case,
                // which holds the shared setup. Height itself sets no image. For example, a
                // Metadata modifier gets the database icon, its name as the title, and its delete
                // and applied state.
                switch (modifier.Type)
                {
                    case Core.Data.Modifiers.ModifierType.GeoLocated:
                        expansionPanelTop.SetImage("from_blender/gizmo_icon1_color.png");
                        goto case Core.Data.Modifiers.ModifierType.Height;
                    case Core.Data.Modifiers.ModifierType.Metadata:
                        expansionPanelTop.SetImage("icons-white/database.png");
                        goto case Core.Data.Modifiers.ModifierType.Height;
                    case Core.Data.Modifiers.ModifierType.Height:
                        titleElement.text = modifier.Name;
                        Button button = e.Q<IconButtonWithLabel>("modifiers-delete").Button;
                        Checkbox isApplied = e.Q<Checkbox>("is-applied");
                        // Set on every bind, so a recycled row that once held a non-removable
                        // modifier enables its delete button again.
                        button.SetEnabled(modifier.CanBeRemoved);

                        button.ReplaceClickHandler(() => { MelveNex.API.Content.Server.ContentMetaAPI.RemoveModifer(modifier, selectedContentBase.ContentMeta, true); });
                        // The checkbox only displays IsApplied. With picking ignored, pointer
                        // clicks pass through it and cannot change the value.
                        isApplied.pickingMode = PickingMode.Ignore;
                        isApplied.Toggle.value = modifier.IsApplied;

                        // The tooltip needs the selected content's ScalingParam, so it is skipped
                        // when nothing is selected.
                        if (selectedContentBase != null)
                        {
                            expansionPanelTop.SetTooltip(modifier.GetTooltip(selectedContentBase.ScalingParam));
                            expansionPanelTop.AddManipulator(new TooltipManipulatorPro(null));
                        }
                        break;
                    default:
                        // Binding throws for any modifier type other than the three handled above.
                        throw new ArgumentOutOfRangeException();
                }
            }

            clippingPrimitiveListView.itemsSource = GlobalUIToolKitList.ModifiersPerContent;
            clippingPrimitiveListView.bindItem = BindItem;
            clippingPrimitiveListView.makeItem = makeItem;
        }
    }
}
