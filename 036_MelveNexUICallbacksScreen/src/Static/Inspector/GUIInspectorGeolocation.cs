/*
 * Builds the inspector's coordinate reference system controls: dropdown menus for datum,
 * projection and hemisphere, a zone text field, and a refresh routine that writes the last
 * selected space's system back into the labels. All three menus open through one shared Dropdown
 * attached to InspectorContent, placed at the clicked button's worldBound. Edits go out through
 * UIActionsInterface, and ScheduledUpdateCoordinateSystemUI reads the result back. The populate
 * helpers rely on that routine having already checked that the space and its coordinate system
 * exist.
 */
using MelveNex.UI.UIActions;
using UnityEngine.UIElements;
using static MelveNex.Core.Data.GUI.UIToolkitElementsQueries.UIToolkitElements;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.Dropdown;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    public static class GUIInspectorGeolocation
    {
        /// <summary>
        /// The menus are static and filled by the Register methods, so each extra call appends the
        /// same actions again and the menu lists them twice.
        /// </summary>
        static DropdownMenu DatumMenu = new DropdownMenu();
        static DropdownMenu ProjectionMenu = new DropdownMenu();
        static DropdownMenu HemisphereMenu = new DropdownMenu();
        /// <summary>
        /// One Dropdown instance is reused for all three menus.
        /// </summary>
        static Dropdown dropdown = new Dropdown(UIToolkitElements.InspectorContent);

        internal static void RegisterCallbacksDatumMenu()
        {
            DatumMenu.AppendAction("WGS84", (action) => UIActionsInterface.SetDatum(Core.Data.GeoReferencing.CoordinateReferenceSystem.Datum.WGS84), DropdownMenuAction.AlwaysEnabled);
            DatumMenu.AppendAction("Sweref99", (action) => UIActionsInterface.SetDatum(Core.Data.GeoReferencing.CoordinateReferenceSystem.Datum.SWEREF99), DropdownMenuAction.AlwaysEnabled);
            DatumMenu.AppendAction("None", (action) => UIActionsInterface.SetDatum(Core.Data.GeoReferencing.CoordinateReferenceSystem.Datum.None), DropdownMenuAction.AlwaysEnabled);

            DatumDropdownButton.clicked += () =>
            {
                dropdown.Open(DatumMenu, DatumDropdownButton.worldBound);
            };
        }

        internal static void RegisterCallbacksProjectionMenu()
        {
            ProjectionMenu.AppendAction("UTM", (action) => UIActionsInterface.SetProjection(Core.Data.GeoReferencing.CoordinateReferenceSystem.Projection.UTM), DropdownMenuAction.AlwaysEnabled);
            ProjectionMenu.AppendAction("WebMercator", (action) => UIActionsInterface.SetProjection(Core.Data.GeoReferencing.CoordinateReferenceSystem.Projection.WebMercator), DropdownMenuAction.AlwaysEnabled);
            ProjectionMenu.AppendAction("Sweref99 TM", (action) => UIActionsInterface.SetProjection(Core.Data.GeoReferencing.CoordinateReferenceSystem.Projection.SWEREF99_TM), DropdownMenuAction.AlwaysEnabled);
            ProjectionMenu.AppendAction("None", (action) => UIActionsInterface.SetProjection(Core.Data.GeoReferencing.CoordinateReferenceSystem.Projection.None), DropdownMenuAction.AlwaysEnabled);

            ProjectionDropdownButton.clicked += () =>
            {
                dropdown.Open(ProjectionMenu, ProjectionDropdownButton.worldBound);
            };
        }

        internal static void RegisterCallbacksHemisphereMenu()
        {
            HemisphereMenu.AppendAction("North", (action) => UIActionsInterface.SetHemisphere('N'), DropdownMenuAction.AlwaysEnabled);
            HemisphereMenu.AppendAction("South", (action) => UIActionsInterface.SetHemisphere('S'), DropdownMenuAction.AlwaysEnabled);

            HemisphereDropdownButton.clicked += () =>
            {
                dropdown.Open(HemisphereMenu, HemisphereDropdownButton.worldBound);
            };
        }

        internal static void RegisterCallbackZoneTextfield()
        {
            // The text present at registration time is kept as the fallback for out-of-range
            // input.
            var defaultValue = ZoneTextfield.text;
            ZoneTextfield.RegisterValueChangedCallback((evt) =>
            {
                // Edits are ignored while no space is selected.
                if(GlobalSelector.LastSelectedSpace == null)
                {
                    return;
                }

                // A failed parse leaves newValue at 0, which passes the range check, so a
                // non-numeric entry sets zone 0. For example, "61" restores the fallback text,
                // while "33" calls SetZone(33).
                int.TryParse(evt.newValue, out int newValue);
                if (newValue < 0 || newValue > 60)
                {
                    ZoneTextfield.value = defaultValue;
                    return;
                }

                
                UIActionsInterface.SetZone(newValue);
            });
        }

        /// <summary>
        /// Only WGS84 gets its own name. SWEREF99 and None both show the generic "Datum".
        /// </summary>
        static void populateDatumLabel()
        {
            if(GlobalSelector.LastSelectedSpace._CoordinateSystem.datum == Core.Data.GeoReferencing.CoordinateReferenceSystem.Datum.WGS84)
            {
                DatumLabel.text = "WGS84";
                return;
            }

            DatumLabel.text = "Datum";
        }
        /// <summary>
        /// SWEREF99_TM and None fall through to the default case and show "Projection".
        /// </summary>
        static void populateProjectionLabel()
        {
            switch (GlobalSelector.LastSelectedSpace._CoordinateSystem.projection)
            {
                case Core.Data.GeoReferencing.CoordinateReferenceSystem.Projection.UTM:
                    ProjectionLabel.text = "UTM";
                    break;
                
                case Core.Data.GeoReferencing.CoordinateReferenceSystem.Projection.WebMercator:
                    ProjectionLabel.text = "WebMercator";
                    break;

                default:
                    ProjectionLabel.text = "Projection";
                    break;
            }
        }
        /// <summary>
        /// Any hemisphere character other than 'N' or 'S' shows the generic label.
        /// </summary>
        static void populateHemisphereLabel()
        {
            switch (GlobalSelector.LastSelectedSpace._CoordinateSystem.Hemisphere)
            {
                case 'N':
                    HemisphereLabel.text = "North";
                    break;
                case 'S':
                    HemisphereLabel.text = "South";
                    break;
                default:
                    HemisphereLabel.text = "Hemisphere";
                    break;
            }
        }
        /// <summary>
        /// A negative zone leaves the field's current text as it is.
        /// </summary>
        static void populateZoneLabel()
        {
            if (GlobalSelector.LastSelectedSpace._CoordinateSystem.Zone >= 0)
            {
                ZoneTextfield.value = GlobalSelector.LastSelectedSpace._CoordinateSystem.Zone.ToString();
            }
        }

        /// <summary>
        /// Returns early when there is no selected space or it has no coordinate system, leaving
        /// every control unchanged. Otherwise the UTM options row is shown only for the UTM
        /// projection. The four labels are then refreshed, and the valid icon follows IsValid.
        /// </summary>
        internal static void ScheduledUpdateCoordinateSystemUI()
        {
            if (GlobalSelector.LastSelectedSpace == null)
            {
                return;
            }

            if (GlobalSelector.LastSelectedSpace._CoordinateSystem == null)
            {
                return;
            }

            if (GlobalSelector.LastSelectedSpace._CoordinateSystem.projection == Core.Data.GeoReferencing.CoordinateReferenceSystem.Projection.UTM)
            {
                UtmOptions.style.display = DisplayStyle.Flex;
            }
            else
            {
                UtmOptions.style.display = DisplayStyle.None;
            }
            populateDatumLabel();
            populateHemisphereLabel();
            populateProjectionLabel();
            populateZoneLabel();

            if (GlobalSelector.LastSelectedSpace._CoordinateSystem.IsValid)
            {
                CoordinateSystemValidIcon.style.display = DisplayStyle.Flex;

            }
            else
            {
                CoordinateSystemValidIcon.style.display = DisplayStyle.None;
            }
        }
    }
}
