/*
 * Builds the "Navigating in 3D" tutorial section: the static constructor appends guide steps in a
 * fixed order, with a platform switch placing desktop, mobile or XR camera-movement steps between
 * two opening steps and two closing "Go To" steps. Each interactive movement step snapshots the
 * main camera's position, forward direction and rotation into shared static fields when it
 * activates. Its done predicate then compares the live camera against that snapshot using
 * thresholds that depend on the platform. The snapshot has to be taken before any done check reads
 * it, and taking it throws when the scene has no main camera.
 */
using System;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.PrimalAppState;
using MelveNex.API.Selection;
using MelveNex.UI.Callbacks.Screen.Static.Dropdowns;
using MelveNex.UI.InputControls;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;
using WelveNia.InputControls.Buttons;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Guides.Tutorials.T0
{
    /// <summary>
    /// Every member is static, so the whole section, including the camera snapshot, exists once per
    /// application domain.
    /// </summary>
    internal static class Tutorial0Section2
    {
        /// <summary>
        /// Assigned once in the static constructor; steps are shown in the order of the Add calls
        /// below, so moving a call reorders the tutorial.
        /// </summary>
        internal static readonly GuideSection Section;

        /// <summary>
        /// Unlike the move and rotate thresholds, the sideways-shift distance is the same on every
        /// platform.
        /// </summary>
        private const float CameraStrafeThresholdMeters = 0.1f;

        /// <summary>
        /// Reference values written only by ResetCameraThresholdComparisonValues and read by
        /// CameraRotationExceeds and the done predicates; each movement step overwrites them on
        /// activation, so values left by an earlier step never affect a later one.
        /// </summary>
        private static Vector3 _cameraThresholdComparisonPosition;
        private static Vector3 _cameraThresholdComparisonForward;
        private static Quaternion _cameraThresholdComparisonRotation;

        static Tutorial0Section2()
        {
            // The section setup reloads the space before clearing the selection, then registers a
            // state check so the guide system can ask whether the space is loaded.
            Section = new GuideSection("Navigating in 3D", "", async () =>
            {
                await Tutorial0Common.ReloadSpace();
                await SelectionAPI.ResetSelection();

                GuidesInterface.SetStateCheck(GuideAppStateCheck.SpaceLoaded, () => Tutorial0Common.SpaceIsLoaded);
            });

            // Purely informational step with no done predicate; its only action is collapsing the
            // GUI when it activates.
            Section.Add(new GuideStep(
                name: "The Visual 3D Workspace",
                onActivate: async () => await UIToolkitInterface.CollapseGUI(),
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "The Visual 3D Workspace",
                floatingPanelText:
                $"The visual 3D workspace is the environment in which you view and interact with your loaded data."
            ));

            Section.Add(new GuideStep(
                name: "Moving Your Camera",
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Moving Your Camera",
                floatingPanelText: $"Your point of view in the 3D workspace is referred to as your camera."
            ));

            // Runs inside the static constructor, so a throw here surfaces as a
            // TypeInitializationException the first time the class is touched, and no step of this
            // section becomes available.
            switch (AppConfig.Platform)
            {
                case Platform.Unknown:
                    throw new ArgumentOutOfRangeException();
                
                case Platform.Desktop:
                    AddDesktopCameraMovementSections();
                    break;
                
                case Platform.Mobile:
                    AddMobileCameraMovementSections();
                    break;

                case Platform.XR:
                    AddXRCameraMovementSections();
                    break;

                // Server adds no movement steps, which matters because the threshold properties
                // below throw on Server, so no step that reads them may be added for it.
                case Platform.Server:
                    break;
                
                default:
                    throw new NotImplementedException();
            }

            // Interactive step: onActivate collapses the GUI, places the space and camera far
            // apart, selects the space and only then requires the click, so pressing the button
            // acts on that selection; done turns true once the required button has been clicked.
            Section.Add(new GuideStep(
                name: "Go To Selection",
                elementToHighlight: () => GoToSelectedContentButton,
                done: () => GuidesInterface.RequiredButtonClicked,
                onActivate: async () =>
                {
                    await UIToolkitInterface.CollapseGUI();
                    await Tutorial0Common.MoveSpaceOrCameraSoTheyAreFarApart(); 
                    await SelectionAPI.SelectContent(Tutorial0Common.Space);
                    GuidesInterface.RequireClick(GoToSelectedContentButton);
                },
                floatingPanelHeader: "Go To Selection",
                floatingPanelText: "The 'Go To' function will bring the selected element into the focus of your view.", 
                floatingPanelMoreText: $"Using the 'Go To Selection' button when you have nothing selected will bring you back to the origin in the 3D workspace.",
                floatingPanelNextActionText: "Use the 'Go To' button."
            ));

            // Closing step with no done predicate, pointing back at the same button after the user
            // has used it.
            Section.Add(new GuideStep(
                name: "Go To Selection",
                elementToHighlight: () => GoToSelectedContentButton,
                floatingPanelHeader: "Go To Selection",
                floatingPanelText: "If you lose track of content in the 3D workspace, you can always select it via the Explore then and use `Go To`"
            ));
        }

        /// <summary>
        /// Adds six desktop steps: two explanations, three steps that wait for camera movement, and
        /// a final camera-mode step.
        /// </summary>
        private static void AddDesktopCameraMovementSections()
        {
            Section.Add(new GuideStep(
                name: "Mouse-Based Movement",
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Mouse-Based Movement",
                floatingPanelText: $"On desktop, the mouse serves as a primary tool for moving the user camera. "
            ));

            Section.Add(new GuideStep(
                name: "Keyboard-Based Movement",
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Keyboard-Based Movement (WASD + QE)",
                floatingPanelText: $"You can also move the camera using keyboard inputs (WASD + QE).  Holding SHIFT accelerates keyboard-based navigation.",
                floatingPanelMoreText: "Note that you can use the mouse and keyboard independently. However, free camera movement can be most effective when using both in combination."
            ));

            // Activation snapshots the camera; the step completes once the view has turned more
            // than CameraRotateThresholdDegrees (20 on desktop) away from that snapshot. Awaiting
            // Task.CompletedTask only lets the synchronous reset fit the async callback.
            Section.Add(new GuideStep(
                name: "Free Rotation",
                onActivate: async () =>
                {
                    ResetCameraThresholdComparisonValues();
                    await Task.CompletedTask;
                },
                done: () => CameraRotationExceeds(CameraRotateThresholdDegrees),
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Free Rotation (RMB + MOVE)",
                floatingPanelText: $"Hold the right mouse button (RMB) and move the mouse to rotate in any direction and essentially 'look around'.",
                floatingPanelNextActionText: $"Rotate the camera to continue."
            ));

            Section.Add(new GuideStep(
                name: "Moving In & Out (Mouse Wheel/Keys: WS)",
                onActivate: async () =>
                {
                    ResetCameraThresholdComparisonValues();
                    await Task.CompletedTask;
                },
                done: () =>
                {
                    // A missing camera keeps the step waiting instead of throwing, and returning
                    // here also keeps CameraRotationExceeds, which throws on null, from being
                    // reached.
                    if (MelveNexScene.MainCamera == null)
                    {
                        return false;
                    }

                    // Once the view turns more than the small reset angle (5 degrees on desktop),
                    // the snapshot is retaken so movement is measured along the current view
                    // direction; this also discards any distance covered before the turn.
                    if (CameraRotationExceeds(CameraResetComparisonThresholdDegrees))
                    {
                        ResetCameraThresholdComparisonValues();
                    }

                    var position = MelveNexScene.MainCamera.transform.position;
                    // Because transform.forward has unit length, the dot product is the signed
                    // distance travelled along the snapshot's forward axis. Example: forward
                    // (0,0,1), movement (0.1,0,0.2) gives 0.2, which beats the desktop 0.125,
                    // while the 0.1 sideways part is ignored.
                    var product = Vector3.Dot(position - _cameraThresholdComparisonPosition, _cameraThresholdComparisonForward);
                    return Mathf.Abs(product) > CameraMoveThresholdMeters;
                },
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Moving In & Out (Mouse Wheel/Keys: WS)",
                floatingPanelText: $"Use the mouse wheel or the W and S keys to move the camera forward and backward. ",
                floatingPanelNextActionText: $"Move the camera in or out to continue."
            ));

            Section.Add(new GuideStep(
                name: "Shifting Sideways, Up, & Down (MMB + MOVE/Keys: ADQE)",
                onActivate: async () =>
                { 
                    ResetCameraThresholdComparisonValues();
                    await Task.CompletedTask;
                },
                done: () =>
                {
                    if (MelveNexScene.MainCamera == null)
                    {
                        return false;
                    }

                    if (CameraRotationExceeds(CameraResetComparisonThresholdDegrees))
                    {
                        ResetCameraThresholdComparisonValues();
                    }

                    // The cross product's magnitude over the forward length is the distance from
                    // the line running through the snapshot position along forward, so only
                    // sideways and vertical movement counts.
                    var difference = MelveNexScene.MainCamera.transform.position - _cameraThresholdComparisonPosition;
                    var relativity = Vector3.Cross(difference, _cameraThresholdComparisonForward);
                    // Example: forward (0,0,1), difference (0.06,0.08,0.5) gives a cross product
                    // of (0.08,-0.06,0), magnitude 0.1, which does not exceed 0.1, so the step
                    // continues; the 0.5 forward part has no effect.
                    var distance = relativity.magnitude / _cameraThresholdComparisonForward.magnitude;
                    return distance > CameraStrafeThresholdMeters;
                },
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Shifting Sideways, Up, & Down (MMB + MOVE/Keys: ADQE)",
                floatingPanelText: $"Hold the middle mouse button (MMB) and move the mouse to shift the camera sideways, up, or down. Alternatively, use ADQE on the keyboard.",
                floatingPanelMoreText: "If you are using a trackpad, you might be missing a middle mouse button in which case you can still use the keyboard.",
                floatingPanelNextActionText: "Shift the camera to continue."
            ));

            // Informational step with no done predicate; the highlight target is worked out again
            // each time the lambda is called.
            Section.Add(new GuideStep(
                name: "Camera Modes",
                elementToHighlight: () =>
                {
                    // Highlights the dropdown only when it exists and is visible; otherwise it
                    // falls back to the camera mode icon button, so a collapsed or absent dropdown
                    // still leaves something highlighted.
                    var element = CameraModeDropdown.VisualElement;
                    return element is { } visualElement
                        ? visualElement.IsVisible() ? visualElement : UIToolkitElements.CameraModeIconButton
                        : UIToolkitElements.CameraModeIconButton;
                },
                floatingPanelHeader: "Camera Modes",
                floatingPanelText: $"You can switch between different camera movement modes via the top bar.",
                floatingPanelMoreText: $"The default mode is the 'free camera' mode, which you have already used. The second mode is the 'orbiting' mode, which orbits the camera around selected content. You can also use orbiting temporarily by holding LALT on your keyboard whilst rotating the camera (RMB + MOVE). In the 'orbiting' mode, you can still use other movements to move freely, such as shifting sideways. However, when you rotate, you will orbit and focus on the selected content."
            ));
        }

        /// <summary>
        /// Mobile gets one explanation and one step that waits for the device to turn, with no step
        /// for moving in or out or for shifting.
        /// </summary>
        private static void AddMobileCameraMovementSections()
        {
            Section.Add(new GuideStep(
                name: "AR-Based Movement",
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "AR-Based Movement",
                floatingPanelText: $"With augmented reality (AR) on your mobile device, the primary way to move the camera is by moving the device itself."
            ));

            // Completes once the device has turned past the mobile rotate threshold of 30 degrees
            // from the rotation captured on activation.
            Section.Add(new GuideStep(
                name: "AR-Based Movement 2",
                onActivate: async () =>
                {
                    ResetCameraThresholdComparisonValues();
                    await Task.CompletedTask;
                },
                done: () => CameraRotationExceeds(CameraRotateThresholdDegrees),
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "AR-Based Movement",
                floatingPanelText: $"Notice how the content stays in place as you move your device.",
                floatingPanelNextActionText: $"Look around by moving your device to continue."
            ));
        }

        /// <summary>
        /// XR gets one explanation and one step that waits for forward or backward movement; unlike
        /// desktop and mobile, it has no step that waits only for rotation.
        /// </summary>
        private static void AddXRCameraMovementSections()
        {
            Section.Add(new GuideStep(
                name: "XR-Based Movement",
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "XR-Based Movement",
                floatingPanelText: $"With your mixed reality headset, the primary way to move the camera is by moving yourself."
            ));

            // Shares the desktop move check but uses the XR values: 0.15 m along the view axis,
            // and a re-snapshot after 45 degrees of turning, which leaves room for normal head
            // movement while walking.
            Section.Add(new GuideStep(
                name: "XR-Based Movement 2",
                onActivate: async () =>
                {
                    ResetCameraThresholdComparisonValues();
                    await Task.CompletedTask;
                },
                done: () =>
                {
                    if (MelveNexScene.MainCamera == null)
                    {
                        return false;
                    }

                    if (CameraRotationExceeds(CameraResetComparisonThresholdDegrees))
                    {
                        ResetCameraThresholdComparisonValues();
                    }

                    var position = MelveNexScene.MainCamera.transform.position;
                    var product = Vector3.Dot(position - _cameraThresholdComparisonPosition, _cameraThresholdComparisonForward);
                    return Mathf.Abs(product) > CameraMoveThresholdMeters;
                },
                elementToHighlight: () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "XR-Based Movement",
                floatingPanelText: $"Notice how the content stays in place as you move.",
                floatingPanelNextActionText: $"Move around to continue."
            ));
        }

        /// <summary>
        /// A property rather than a cached field, so the platform is read on every call; Unknown
        /// and Server throw, so only steps added for Desktop, Mobile or XR may use it.
        /// </summary>
        private static float CameraRotateThresholdDegrees => AppConfig.Platform switch
        {
            Platform.Desktop => 20,
            Platform.Mobile => 30,
            Platform.XR => 30,
            Platform.Unknown => throw new ArgumentOutOfRangeException(),
            Platform.Server => throw new ArgumentOutOfRangeException(),
            
            _ => throw new NotImplementedException()
        };

        /// <summary>
        /// Kept below the rotate thresholds. It sets how far the view may turn during a move or
        /// shift step before the snapshot is retaken.
        /// </summary>
        private static float CameraResetComparisonThresholdDegrees => AppConfig.Platform switch
        {
            Platform.Desktop => 5,
            Platform.Mobile => 10,
            Platform.XR => 45,

            Platform.Unknown => throw new ArgumentOutOfRangeException(),
            Platform.Server => throw new ArgumentOutOfRangeException(),
            
            _ => throw new NotImplementedException()
        };

        /// <summary>
        /// Distances in metres along the snapshot's forward axis; the most movement is asked for on
        /// mobile (0.25) and the least on desktop (0.125).
        /// </summary>
        private static float CameraMoveThresholdMeters => AppConfig.Platform switch
        {
            Platform.Desktop => 0.125f,
            Platform.Mobile => 0.25f,
            Platform.XR => 0.15f,
            
            Platform.Unknown => throw new ArgumentOutOfRangeException(),
            Platform.Server => throw new ArgumentOutOfRangeException(),
            
            _ => throw new NotImplementedException()
        };

        /// <summary>
        /// Throws rather than returning quietly, and it runs from onActivate, so a step activated
        /// without a main camera fails at once instead of waiting on a stale snapshot.
        /// </summary>
        private static void ResetCameraThresholdComparisonValues()
        {
            if (MelveNexScene.MainCamera == null)
            {
                throw new Exception("MelveNexScene.MainCamera is null.");
            }

            var transform = MelveNexScene.MainCamera.transform;
            _cameraThresholdComparisonPosition = transform.position;
            _cameraThresholdComparisonForward = transform.forward;
            _cameraThresholdComparisonRotation = transform.rotation;
        }

        private static bool CameraRotationExceeds(float degrees)
        {
            if (MelveNexScene.MainCamera == null)
            {
                throw new Exception("MelveNexScene.MainCamera is null.");
            }

            // For unit quaternions the dot product equals cos(θ/2), θ being the angle between the
            // two rotations, so the result is true when θ exceeds the given degrees. Example: a 20
            // degree limit gives cos(10°) ≈ 0.985, and a 30 degree turn gives about 0.966, which
            // is below it, so true.
            return Quaternion.Dot(MelveNexScene.MainCamera.transform.rotation, _cameraThresholdComparisonRotation) < Mathf.Cos(degrees * Mathf.Deg2Rad / 2f);
        }

        /// <summary>
        /// Always the first entry of GoToObjectButtons; the highlight and the required click in the
        /// Go To steps both read this property, so they name the same button.
        /// </summary>
        private static IconButtonWithLabel GoToSelectedContentButton => UIToolkitElements.GoToObjectButtons[0];
    }

}
