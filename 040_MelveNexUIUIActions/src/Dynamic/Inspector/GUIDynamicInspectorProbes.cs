/*
 * Wires probe blocks in the inspector to live values. For each probe's concrete type, it looks up
 * named labels or vector fields in the block's VisualElement and then either schedules repeated
 * refreshes or hands getters to the fields. Tape measure and GPS blocks refresh through the UI
 * Toolkit scheduler: every 50 ms for values and every 100 ms for the GPS warning. Orientation
 * blocks pass getter functions to TextFieldVector3.UpdateTextFieldsFromVector3. Any other
 * ProbeBaseBlock type passes through the switch untouched.
 */
using System;
using System.Globalization;
using WelveNia.InputControls.TextFields;
using MelveNex.API.App.Routines;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.MelveNexRoutines.UIToolkitControlsExtensions;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.UIActions.Dynamic.Inspector
{
    public static class GUIDynamicInspectorProbes
    {
        /// <summary>
        /// Each Q lookup matches by element name, so the names must match the block's layout. Q
        /// returns null when no element matches, and the scheduled updates would then fail when
        /// they touch it.
        /// </summary>
        internal static void BindProbesBlockActionsToVisualElements(ProbeBaseBlock block)
        {
            switch (block)
            {
                case ProbeTapeMeasure tapeMeasureBlock:
                    var tapeMeasureValueLabel = tapeMeasureBlock.VisualElement.Q<Label>("value");
                    // Invariant culture keeps '.' as the decimal separator whatever the device
                    // locale, so a length of 3.5 never shows as "3,5".
                    tapeMeasureValueLabel.schedule.Execute(() => tapeMeasureValueLabel.text = tapeMeasureBlock.WorldLength.ToString(CultureInfo.InvariantCulture)).Every(50);
                    break;
                case ProbeGps gpsBlock:
                    // Only this lookup guards VisualElement with '?.'; the label lookups below
                    // dereference it directly.
                    var gpsBlockElement = gpsBlock.VisualElement?.Q<VisualElement>("gps-block");
                    var latitudeLabel = gpsBlock.VisualElement.Q<Label>("latitude-label");
                    var longitudeLabel = gpsBlock.VisualElement.Q<Label>("longitude-label");
                    var altitudeLabel = gpsBlock.VisualElement.Q<Label>("altitude-label");
                    var bearingLabel = gpsBlock.VisualElement.Q<Label>("bearing-label");
                    var verticalAccuracyLabel = gpsBlock.VisualElement.Q<Label>("vertical-accuracy-label");
                    var horizontalAccuracyLabel = gpsBlock.VisualElement.Q<Label>("horizontal-accuracy-label");
                    var userIdLabel = gpsBlock.VisualElement.Q<Label>("userID-label");
                    var deviceIdLabel = gpsBlock.VisualElement.Q<Label>("deviceID-label");
                    var csWarningLabel = gpsBlock.VisualElement.Q<Label>("coordinate-system-warning");

                    // Both refreshes run on the gps-block element's scheduler, the warning every
                    // 100 ms and the values every 50 ms.
                    gpsBlockElement.schedule.Execute(() => UpdateWarningLabel(csWarningLabel, gpsBlock)).Every(100);
                    gpsBlockElement.schedule.Execute(()=>UpdateGpsProbeValues(latitudeLabel, longitudeLabel, altitudeLabel, bearingLabel, verticalAccuracyLabel, horizontalAccuracyLabel, userIdLabel, deviceIdLabel, gpsBlock)).Every(50);
                    break;
                case ProbeOrientation probeOrientationBlock:
                    var probeOrientationPoleVector3 = probeOrientationBlock.VisualElement.Q<TextFieldVector3>("pole");
                    var probeOrientationDipVector3 = probeOrientationBlock.VisualElement.Q<TextFieldVector3>("dip");
                    // Factories are passed instead of current values, so each call of the returned
                    // function reads Pole or AzimuthDipVector as they are at that moment.
                    probeOrientationPoleVector3.UpdateTextFieldsFromVector3(GetLastSelectedPoleVector3Factory(probeOrientationBlock));
                    probeOrientationDipVector3.UpdateTextFieldsFromVector3(GetLastSelectedDipVector3Factory(probeOrientationBlock));
                    // Hides the last of the dip vector's three fields, leaving two visible.
                    probeOrientationDipVector3.XYZFields.Last().style.display = DisplayStyle.None;
                    break;
            }

            // Local functions close over the given probe, so each field's getter stays tied to
            // this block.
            Func<Vector3> GetLastSelectedPoleVector3Factory(ProbeOrientation probeOrientation)
            {
                return () => probeOrientation.Pole;
            }

            Func<Vector3> GetLastSelectedDipVector3Factory(ProbeOrientation probeOrientation)
            {
                return () => probeOrientation.AzimuthDipVector;
            }
        }
        
        private static void UpdateWarningLabel(Label label, ProbeGps gpsBlock)
        {
            // The warning shows (Flex) whenever the probe is not active and locating, and is
            // hidden otherwise.
            label.style.display = gpsBlock.IsActiveAndLocating ? DisplayStyle.None : DisplayStyle.Flex;
        }
        
        private static void UpdateGpsProbeValues 
        (
            Label latitude, 
            Label longitude, 
            Label altitude,
            Label bearing,
            Label verticalAccuracy, 
            Label horizontalAccuracy, 
            Label userId, 
            Label deviceId, 
            ProbeGps gpsBlock
        )
        {
            // The probe is refreshed from the device location before it is read, so the labels get
            // the newest converted values.
            GeoLocation.UpdateProbeWithDeviceLocation(gpsBlock);
            var convertedLocation = gpsBlock.LatestConvertedLocation;
            // With no converted location yet, the labels keep whatever text they already had.
            if (convertedLocation != null)
            {
                latitude.text = convertedLocation.Latitude.ToString(CultureInfo.InvariantCulture);
                longitude.text = convertedLocation.Longitude.ToString(CultureInfo.InvariantCulture);
                altitude.text = convertedLocation.Altitude.ToString(CultureInfo.InvariantCulture);
                bearing.text = convertedLocation.Bearing.ToString(CultureInfo.InvariantCulture);
                verticalAccuracy.text = convertedLocation.VerticalAccuracy.ToString(CultureInfo.InvariantCulture);
                horizontalAccuracy.text = convertedLocation.HorizontalAccuracy.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
