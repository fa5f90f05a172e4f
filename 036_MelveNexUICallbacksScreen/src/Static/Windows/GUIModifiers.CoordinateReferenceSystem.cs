using System;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Routines;
using MelveNex.Modules.GeoLocation;
using ProjectedCoordinateSystem = ProjNet.CoordinateSystems.ProjectedCoordinateSystem;
using UnityEngine;
using WelveNia.InputControls;
using static MelveNex.Core.Data.GeoReferencing.CoordinateReferenceSystem;

namespace MelveNex.UI.Callbacks.Screen.Static.Windows
{
    public static partial class GUIModifiers
    {
        /// <summary>
        /// The shift that carries the selected content from the "from" coordinate system of the
        /// coordinate-system tab into the "to" one: its geo-located position (easting, elevation,
        /// northing) is converted and the difference becomes a relative position, with no rotation
        /// and unit scale. UTM uses the zone of the content's space. UTM and Web Mercator are
        /// converted, both datums taken as WGS84; any other choice gives no shift.
        /// </summary>
        static ModifierInput CoordinateReferenceSystemChangeToModifier()
        {
            var content = GlobalSelector.SelectedContent;
            var position = GameObjectsMelveNexUtilities.GetMelveNexContentGeoLocatedPosition(content);
            var zone = content.Space?.CoordinateSystem?.Zone ?? -1;

            var fromWkt = ProjectedWkt(UIToolkitElements.FromProjectionModifier, UIToolkitElements.FromHemisphereModifier, zone);
            var toWkt = ProjectedWkt(UIToolkitElements.ToProjectionModifier, UIToolkitElements.ToHemisphereModifier, zone);

            var shift = Vector3.zero;
            if (fromWkt == null || toWkt == null)
            {
                Debug.LogWarning("The chosen coordinate systems cannot be converted; the modifier has no shift.");
            }
            else
            {
                var converter = new CoordinateConverter(fromWkt, toWkt);
                double[] converted = converter.Transformation.MathTransform.Transform(new double[] { position.x, position.z });
                shift = new Vector3((float)(converted[0] - position.x), 0f, (float)(converted[1] - position.z));
            }

            return new ModifierInput(shift, Vector3.zero, Vector3.one, true, false, false);
        }

        /// <summary>
        /// The WKT of the projected system chosen in the dropdowns, or null for one that is not
        /// built here or a UTM zone outside 1 to 60.
        /// </summary>
        static string ProjectedWkt(DropdownSelectorControl projectionDropdown, DropdownSelectorControl hemisphereDropdown, int zone)
        {
            var projection = projectionDropdown.EnumValue is Projection chosen ? chosen : Projection.None;
            var north = !(hemisphereDropdown.EnumValue is NorthSouth hemisphere) || hemisphere == NorthSouth.North;

            switch (projection)
            {
                case Projection.UTM when zone >= 1 && zone <= 60:
                    return ProjectedCoordinateSystem.WGS84_UTM(zone, north).WKT;
                case Projection.WebMercator:
                    return ProjectedCoordinateSystem.WebMercator.WKT;
                default:
                    return null;
            }
        }
    }
}
