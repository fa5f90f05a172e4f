/*
 * Exposes device location data and a tablet-anchor workflow. SpawnTabletAnchor creates a probe in
 * the last selected space and keeps it in a static field, which SelectTabletAnchor and
 * DeleteVirtualTablet later act on. The other methods forward to the location, focus and GPS
 * modules, using the current global selection as their input.
 */
#nullable enable
using MelveNex.Core.Data;
using MelveNex.Core.Data.GeoReferencing;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.GeoLocation;
using MelveNex.Modules.RuntimeLevelDesign;
using UnityEngine;
using AC = MelveNex.API.Content.Allocation.Probes;
using AS = MelveNex.API.Selection.SelectionAPI;

namespace MelveNex.API.App.Routines
{
    public static class GeoLocation
    {
        /// <summary>
        /// This stays null until SpawnTabletAnchor runs. The select and delete methods dereference
        /// it with the null-forgiving operator, so they must be called after a spawn.
        /// </summary>
        private static MelveNexProbe? _tabletAnchor;

        public static void Setup()
        {
            LocationService.Setup();
        }

        public static Location CurrentLocation => LocationService.GetLocation();

        public static string WktString => LocationService.WktString;

        public static void SpawnTabletAnchor()
        {   // Get all the parts needed
            MelveNexProbe tabletProbe = AC.NewProbe(GlobalSelector.LastSelectedSpace, false);
            // Shrinks the probe to a tenth of its size on each axis.
            tabletProbe.Transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            _tabletAnchor = tabletProbe;

            // Hide spheres, show Device specific Probe only
            ProbesChildrenGameObjects tabletChildrenGameObjects = tabletProbe.ChildrenGameObjects;
            tabletChildrenGameObjects.innerSphere.SetActive(false);
            tabletChildrenGameObjects.outerSphere.SetActive(false);
            tabletChildrenGameObjects.mobileAvatar.SetActive(true);
        }

        public static void AnchorSpaceToTablet()
        {
            RuntimeLevelDesignModuleFocus.MoveRootSpaceGameObjectToCamera(GlobalSelector.LastSelectedProbe);
        }

        public static void VirtualTableToRealTablet()
        {
            // The selected block's interactable is preferred. The selected content's interactable
            // is used only when there is no selected block or the block has no interactable.
            MelveNexWorldInteractableData? worldInteractable = GlobalSelector.SelectedBlock?.WorldInteractable
                ?? GlobalSelector.SelectedContent?.WorldInteractableData;
            // With neither source present, the method returns without moving anything.
            if (worldInteractable is null)
                return;

            RuntimeLevelDesignModule.BringWorldInteractableToCameraFocusByMovingItsRootSpaceExact(worldInteractable);
        }

        public static void SelectTabletAnchor()
        {
            AS.SelectContent(_tabletAnchor!);
        }

        public static void DeleteVirtualTablet()
        {
            AC.RemoveProbe(_tabletAnchor!, false);
        }

        public static void UpdateProbeWithDeviceLocation(ProbeGps probeGps)
        {
            GPSLocationToProbe.UpdateProbeWithDeviceLocation(probeGps);
        }
    }
}
