/*
 * Connects geolocation buttons to GeoLocation routines: one button starts GPS, and five buttons
 * spawn, select, anchor to, move or delete the tablet anchor. A 100 ms poll also writes the
 * current location's horizontal accuracy into a label. SetUp should run once, since every call
 * adds duplicate click handlers and another poll.
 */
using MelveNex.API.App.Routines;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Modules.UIToolkitMelveNex;
using WelveNia.Container;
using WelveNia.InputControls;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static
{
    public static class GeolocationUI
    {
        public static void SetUp()
        {
            CallbackStartGPS();
            CallbackHorizontalAccuracy();
            RegisterTableAnchorCallbacks();
        }

        private static void RegisterTableAnchorCallbacks()
        {
            UIToolkitElements.SpawnTabletAnchor.Button.clicked += () => GeoLocation.SpawnTabletAnchor();
            UIToolkitElements.SelectTabletAnchor.Button.clicked += () => GeoLocation.SelectTabletAnchor();
            UIToolkitElements.AnchorToTabletButton.Button.clicked += () => GeoLocation.AnchorSpaceToTablet();
            UIToolkitElements.MovingTabletAnchor.Button.clicked += () => GeoLocation.VirtualTableToRealTablet();
            UIToolkitElements.DeleteTabletAnchor.Button.clicked += () => GeoLocation.DeleteVirtualTablet();
        }

        private static void CallbackStartGPS()
        {
            UIToolkitElements.StartGPS.clicked += () => GeoLocation.Setup();
        }

        private static void CallbackHorizontalAccuracy()
        {
            // The poll runs on the mapping progress element's scheduler, so it is tied to that
            // element.
            UIToolkitElements.MappingProgress.schedule.Execute(UpdateHorizontalAccuracy).Every(100);
        }

        private static void UpdateHorizontalAccuracy()
        {
            // Until a location exists, the accuracy label keeps whatever text it already had.
            if (GeoLocation.CurrentLocation != null)
            {
                UIToolkitElements.HorizontalAccuracy.text = GeoLocation.CurrentLocation.HorizontalAccuracy.ToString();
            }
        }
    }
}
