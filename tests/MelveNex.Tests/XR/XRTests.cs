/*
 * Drives mixed-reality components the way headset input would: the transform gizmo's placement,
 * manipulation and hiding, the two-hand grip that scales and turns the first space, and a world
 * panel that scales with camera distance. Each test first calls OnMainThread, then advances the
 * program with Program.RunFrames, so component updates happen between the test's steps. Hands are
 * faked with TrackedController and added to CoreServices.InputSystem.DetectedControllers. The
 * constructor saves AppConfig.Platform, and Dispose restores it and clears the detected
 * controllers, so no test's platform or hands carry over into the next.
 */
using System;
using System.Linq;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Player;
using MelveNex.Tests.Start;
using MelveNex.UI.MixedReality.Panel.Components;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Plugins.elleLin.API;
using Plugins.elleLin.Modules.MixedReality;
using Plugins.elleLin.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace MelveNex.Tests.XR
{
    /// <summary>
    /// Job 59, using the app in an XR headset, on the MRTK stand-in: the transform gizmo, the two-hand grip and the
    /// world UI panels, driven as the headset's controllers and pointers would drive them.
    /// </summary>
    public sealed class XRTests : IDisposable
    {
        private readonly Platform _savedPlatform;

        public XRTests()
        {
            // Reading MelveNexObject makes sure the program has started before each test.
            _ = StartedProgram.MelveNexObject;
            _savedPlatform = AppConfig.Platform;
        }

        public void Dispose()
        {
            AppConfig.Platform = _savedPlatform;
            // The controller list is shared, and the grip test adds two hands to it, so clearing
            // it keeps later tests free of them.
            CoreServices.InputSystem.DetectedControllers.Clear();
        }

        /// <summary>
        /// Makes the test's thread the player's main thread, inside the test (xunit sets its own context between the
        /// constructor and the test): the program's awaits then resume in the frames the test runs, and no async
        /// method left waiting on a later frame holds the test's end.
        /// </summary>
        private static void OnMainThread() => PlayerLoop.Install();

        private static void AssertNear(Vector3 expected, Vector3 actual) =>
            Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");

        [Fact]
        public void TheTransformGizmoSitsNearTheAnchorMovesItsTargetAndEndsTheManipulation()
        {
            OnMainThread();
            var gizmo = MixedRealityInterface.XRTransformGizmo;
            // A frame runs before any target exists, so the frame after the target is set is the
            // first one that sees it.
            Program.RunFrames(1);
            var target = GameObject.CreatePrimitive(PrimitiveType.Cube);
            target.transform.position = new Vector3(2, 1, 3);

            SelectionMRTK.XRTransformGizmoTarget = target.transform;
            TransformGizmoAPI.ChangeGizmo(TransformGizmoType.Move);
            Program.RunFrames(1);

            Transform left = MixedRealityInterface.LeftPointerProxyTransform;
            // The anchor sits 0.1 forward and 0.1 up from the left pointer proxy. The gizmo is
            // expected 90% of the way from the target to it, so a target at (2,1,3) and an anchor
            // at (2,1,5) give (2,1,4.8).
            Vector3 anchor = left.position + left.forward * 0.1f + left.up * 0.1f;
            AssertNear(target.transform.position + 0.9f * (anchor - target.transform.position), gizmo.transform.position);
            // The Move type shows only the move gizmo, leaving the rotate and scale gizmos
            // inactive.
            Assert.True(gizmo.moveGizmo.activeSelf && !gizmo.rotateGizmo.activeSelf && !gizmo.scaleGizmo.activeSelf);

            var manipulator = gizmo.moveGizmo.GetComponent<ObjectManipulator>();
            Assert.Same(target.transform, manipulator.HostTransform);
            int ended = 0;
            // The callback counts ended manipulations, and exactly one end is expected.
            APISetup.RegisterActionOnXRTransformGizmoManipulationEnded(() => ended++);
            // The event names the manipulator as its source, and the started and ended handlers
            // receive it.
            var data = new ManipulationEventData { ManipulationSource = manipulator };

            manipulator.OnManipulationStarted.Invoke(data);
            Assert.True(UserManipulatingObjects.UserIsManipulatingObject);
            // HostTransform is the target itself, so moving it one unit right takes the target
            // from (2,1,3) to (3,1,3).
            manipulator.HostTransform.position += Vector3.right;
            manipulator.OnManipulationEnded.Invoke(data);

            Assert.False(UserManipulatingObjects.UserIsManipulatingObject);
            Assert.Equal(1, ended);
            AssertNear(new Vector3(3, 1, 3), target.transform.position);

            // Clearing the target and running a frame must hide the whole gizmo parent.
            SelectionMRTK.XRTransformGizmoTarget = null;
            Program.RunFrames(1);
            Assert.False(gizmo.gizmosParent.activeSelf);
        }

        [Fact]
        public void TwoHandGripScalesAndTurnsTheFirstSpaceByTheControllersSpacingAndYaw()
        {
            OnMainThread();
            // This test runs with the platform set to Mr, and Dispose puts the saved platform
            // back.
            AppConfig.Platform = Platform.Mr;
            // If the user space has no child space yet, one is added from a fresh project item, so
            // index 0 below exists.
            if (MelveNexHierarchy.UserSpace.DownTreeSpaces.Count == 0)
            {
                var item = new MelveNex.Core.Data.RemoteContent.AvailableProjectItem("Gripped space", Guid.NewGuid().ToString(), "alice@melvenex.test", "alice@melvenex.test", "");
                MelveNexHierarchy.UserSpace.Contents.Add(new MelveNex.Core.Data.MelveNexContent.MelveNexSpace(new MelveNex.Core.Data.RemoteContent.SpaceMetaData(item)));
            }
            var space = MelveNexHierarchy.UserSpace.DownTreeSpaces[0];
            // The hands start 0.5 apart along x, both at height 1, so the line between them points
            // along x.
            var leftHand = new TrackedController(Handedness.Left, new Vector3(-0.25f, 1, 0));
            var rightHand = new TrackedController(Handedness.Right, new Vector3(0.25f, 1, 0));
            CoreServices.InputSystem.DetectedControllers.Add(leftHand);
            CoreServices.InputSystem.DetectedControllers.Add(rightHand);
            // The grip lives on its own object and is destroyed at the end of the test.
            var grip = new GameObject("DualGrip").AddComponent<DualGripToTransform>();
            Program.RunFrames(1);
            Vector3 scaleBefore = space.Transform.lossyScale;
            float yawBefore = space.Transform.eulerAngles.y;

            // Both hands must be gripping before the moves below count as a two-hand grip.
            grip.SetControllerIsGripping(new BaseInputEventData { InputSource = leftHand });
            grip.SetControllerIsGripping(new BaseInputEventData { InputSource = rightHand });
            Program.RunFrames(1);
            // Both hands turn a quarter about the vertical and move apart from 0.5 m to 0.6 m.
            leftHand.Position = new Vector3(0, 1, -0.3f);
            rightHand.Position = new Vector3(0, 1, 0.3f);
            Program.RunFrames(1);

            // Scale follows the spacing ratio, 0.6 / 0.5 = 1.2. The line between the hands turns
            // from +x to +z, which is a yaw of -90 degrees, and Mathf.Repeat maps that to 270 for
            // the comparison at two decimals.
            AssertNear(scaleBefore * 1.2f, space.Transform.lossyScale);
            Assert.Equal(270f, Mathf.Repeat(space.Transform.eulerAngles.y - yawBefore, 360f), 2);

            // The right hand is released before the grip is destroyed, and the last frame lets the
            // destroy take effect.
            grip.SetControllerIsNotGripping(new BaseInputEventData { InputSource = rightHand });
            UnityEngine.Object.Destroy(grip.gameObject);
            Program.RunFrames(1);
        }

        [Fact]
        public void AWorldPanelScalesWithItsDistanceToTheCameraAndKeepsItsPivotOnTheClamp()
        {
            OnMainThread();
            Transform camera = Camera.main.transform;
            var panel = new GameObject("WorldPanel");
            var pivot = new GameObject("Pivot");
            pivot.transform.SetParent(panel.transform, false);
            // The pivot sits 0.1 below the panel's origin, so keeping it on the clamp means the
            // panel itself is moved.
            pivot.transform.localPosition = new Vector3(0, -0.1f, 0);
            var measured = new GameObject("Measured");
            var clamp = new GameObject("Clamp");
            clamp.transform.position = new Vector3(0.5f, 1, 0);
            var scaling = panel.AddComponent<ScaleWithCameraDistance>();
            scaling.pointToMeasure = measured.transform;
            scaling.pivot = pivot.transform;
            scaling.pivotExternalClamp = clamp.transform;

            // At 1 in front of the camera the expected scale is 2, and at 5 it is 3. These two
            // points pin the distance-to-scale mapping that ScaleWithCameraDistance applies.
            measured.transform.position = camera.position + camera.forward * 1f;
            Program.RunFrames(1);
            AssertNear(Vector3.one * 2f, panel.transform.localScale);
            // The panel is placed so that its child pivot lands exactly on the clamp.
            AssertNear(clamp.transform.position, pivot.transform.position);

            measured.transform.position = camera.position + camera.forward * 5f;
            // The clamp moves together with the distance, which checks that the pivot follows it
            // on every frame and not just the first.
            clamp.transform.position = new Vector3(-1, 2, 0);
            Program.RunFrames(1);
            AssertNear(Vector3.one * 3f, panel.transform.localScale);
            AssertNear(clamp.transform.position, pivot.transform.position);

            UnityEngine.Object.Destroy(panel);
        }

        /// <summary>A tracked motion controller with its one pointer, as the headset reports it.</summary>
        private sealed class TrackedController : IMixedRealityController, IMixedRealityInputSource, IMixedRealityPointer
        {
            public TrackedController(Handedness handedness, Vector3 position)
            {
                ControllerHandedness = handedness;
                Position = position;
            }

            public Handedness ControllerHandedness { get; }
            /// <summary>
            /// InputSource, Controller and the only pointer all return this one object, so a grip
            /// event's InputSource matches a detected controller directly.
            /// </summary>
            public IMixedRealityInputSource InputSource => this;
            /// <summary>
            /// Each read builds a new one-element array holding this same object.
            /// </summary>
            public IMixedRealityPointer[] Pointers => new IMixedRealityPointer[] { this };
            public string PointerName => ControllerHandedness + " pointer";
            public bool IsActive => true;
            public Vector3 Position { get; set; }
            /// <summary>
            /// The rotation is always identity, so only the positions drive the grip's scale and
            /// yaw.
            /// </summary>
            public Quaternion Rotation => Quaternion.identity;
            /// <summary>
            /// No cursor and no pointer result are reported, so code reading them gets null.
            /// </summary>
            public IMixedRealityCursor BaseCursor => null;
            public IPointerResult Result => null;
            public IMixedRealityController Controller => this;
        }
    }
}
