/*
 * Camera commands for the app: bringing selected content into view, moving the desktop camera to
 * its start pose or backwards, toggling orbiting, and switching the AR tracked pose driver. Focus
 * uses the world interactable of the selected block, or else of the selected content. It points
 * the zoom indicator at the target, then lets the level-design module either move the camera or
 * move the content's root space. After a configured delay it clears the indicator. The AR pose
 * driver is looked up once on the main camera and cached.
 */
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.Guides;
using MelveNex.Modules.Indicators;
using MelveNex.Modules.RuntimeLevelDesign;
using UnityEngine;

namespace MelveNex.API.App.Routines
{
    public static class CameraActions
    {
        public static bool CameraIsRefocusing => RuntimeLevelDesignModuleFocus.IsDoingFocus;

        /// <summary>
        /// The lookup flag is never reset, so the main camera is searched for a pose driver only on
        /// the first access.
        /// </summary>
        private static bool _arCameraQueried = false;
        private static bool _arCameraFound;
        private static UnityEngine.InputSystem.XR.TrackedPoseDriver _arCameraTrackedPoseDriver;
        public static bool ARCameraEnabled
        {
            get
            {
                if (!_arCameraQueried)
                {
                    _arCameraQueried = true;
                    _arCameraTrackedPoseDriver = MelveNexScene.MainCamera.GetComponent<UnityEngine.InputSystem.XR.TrackedPoseDriver>();
                    _arCameraFound = _arCameraTrackedPoseDriver != null;
                }
                // False whenever the camera has no driver, whatever the setter was given.
                return _arCameraFound && _arCameraTrackedPoseDriver.enabled;
            }
            set
            {
                // Reading ARCameraEnabled first also runs the lazy lookup, so _arCameraFound is
                // already filled on the next line.
                if (value == ARCameraEnabled) return;
                if (!_arCameraFound) return;
                _arCameraTrackedPoseDriver.enabled = value;
            }
        }

        public static async Task FocusWorldInteractable(MelveNexWorldInteractableData worldInteractable, bool moveCamera = false)
        {
            if (worldInteractable == null)
                return;

            // While a guide runs, the indicator is left alone. Otherwise it targets the first
            // highlight renderer, so that list must hold at least one entry.
            if (!GuidesInterface.GuideIsActive)
                IndicatorsInterface.ZoomIndicatorTarget = worldInteractable.renderersToHighlight[0];

            if (moveCamera)
                await RuntimeLevelDesignModule.FocusCameraOnWorldInteractable(worldInteractable);
            else
                await RuntimeLevelDesignModule.BringWorldInteractableToCameraFocusByMovingItsRootSpace(worldInteractable);

            // Scheduled only after the move above has finished, so the indicator stays for
            // zoomIndicatorDurationMS after arrival.
            Async.DoAfterMilliseconds(
                () =>
                {
                    IndicatorsInterface.ZoomIndicatorTarget = null;
                },
                IndicatorsInterface.Options.zoomIndicatorDurationMS);
        }
        
        public static async Task DesktopMoveCameraToInitialTransform()
        {
            await RuntimeLevelDesignModuleFocus.MoveCameraTo(
                MelveNexScene.MainCamera,
                CameraSettings.DesktopInitialCameraPosition,
                Quaternion.Euler(CameraSettings.DesktopInitialCameraEulerAngles), true);
        }
        
        public static async Task DesktopMoveCameraBack(float distance)
        {
            // We want to keep looking at the same spot. 

            Camera camera = MelveNexScene.MainCamera;
            Transform cameraTransform = camera.transform;
            // Steps back along the view direction with the rotation kept. For example, a distance
            // of 2 from (0,0,0) facing +Z gives (0,0,-2).
            Vector3 position = cameraTransform.position - cameraTransform.forward * distance;

            await RuntimeLevelDesignModuleFocus.MoveCameraTo(
                camera,
                position,
                cameraTransform.rotation, true);
        }
        
        public static async Task FocusSelection(bool moveCamera = false)
        {
            // A selected block takes precedence over selected content.
            MelveNexWorldInteractableData selectionWorldInteractable = GlobalSelector.SelectedBlock?.WorldInteractable;
            
            if (selectionWorldInteractable == null)
                selectionWorldInteractable = GlobalSelector.SelectedContent?.WorldInteractableData;

            // If nothing has been selected; bring the camera to default position.
            if (selectionWorldInteractable == null)
            {
                // Only desktop has a default camera pose; other platforms show the user a message
                // instead.
                if (AppConfig.Platform == Platform.Desktop) 
                    await DesktopMoveCameraToInitialTransform();
                else
                    UserLog.AddMessage("No content is selected. Select content (e.g. via the local data explorer) and then use this feature to bring it into view.");
                
                return;
            }

            // When the target's block to select is a callout, focus moves to that block's own
            // world interactable.
            if (selectionWorldInteractable.BlockToSelect is AnnotationCalloutBlock)
                selectionWorldInteractable = selectionWorldInteractable.BlockToSelect.WorldInteractable;


            await FocusWorldInteractable(selectionWorldInteractable, moveCamera);
        }
        
        public static void SetOrbitModeActive(bool active)
        {
            RuntimeLevelDesignModule.SetOrbitingActive(active);
        }

        /// <summary>
        /// Turns orbiting on or off; the same as SetOrbitModeActive.
        /// </summary>
        public static void ToggleOrbitMode(bool orbit) => SetOrbitModeActive(orbit);
    }
}
