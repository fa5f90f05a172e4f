/*
 * Static entry points for the mixed-reality module. Awake prepares render-pipeline occlusion only
 * on the mixed-reality platform. Start starts the mixed-reality interface and turns off the gaze
 * pointer. The register methods append callbacks to lists that run when a gizmo manipulation or an
 * object manipulation ends. ApplyMRTKSettings maps an occlusion-mode setting onto the two switches
 * in Occlusion.
 */
using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.Settings;
using Microsoft.MixedReality.Toolkit;
using Plugins.elleLin.Modules.MixedReality;

namespace Plugins.elleLin.API {
    public static class APISetup {
        public static void Awake() {
            // Occlusion.Setup has to run before Apply toggles hologram occlusion; without it,
            // OcclusionHologramSetEnabled finds no features and only logs an error.
            if (AppConfig.Platform == Platform.MixedReality) Occlusion.Setup();
        }

        public static void Start() {
            MixedRealityInterface.Start();
            TrackingAPI.DisableGazePointer();
        }

        public static void RegisterActionOnXRTransformGizmoManipulationEnded(Action action) {
            // Callbacks are appended, so registering the same delegate twice runs it twice each
            // time a manipulation ends.
            MixedRealityInterface.XRTransformGizmo.ActionsOnManipulationEnded.Add(action);
        }

        public static void RegisterActionOnObjectManipulationEnded(Action<MelveNexWorldInteractableData> action) {
            MelveNexWorldInteractableActions.MixedRealityManipulationEndedActions.Add(action);
        }

        /// <summary>
        /// The mixed-reality counterpart of the desktop gizmo's post-drag event: the action runs
        /// when a manipulation of the XR transform gizmo ends.
        /// </summary>
        public static void RegisterActionOnManipulationEndedEvent(Action action) {
            RegisterActionOnXRTransformGizmoManipulationEnded(action);
        }
    }

    public static class ApplyMRTKSettings {
        public static void Apply(AugmentedRealitySettings settings) {
            // With no spatial awareness system nothing is changed, because OcclusionSetEnabled
            // calls into that system in both directions.
            if (CoreServices.SpatialAwarenessSystem == null) return;

            // A mode other than these three leaves occlusion as it is.
            switch (settings.OcclusionMode.Value) {
                case OcclusionMode.Off:
                    Plugins.elleLin.Modules.MixedReality.Occlusion.OcclusionSetEnabled(false);
                    break;
                case OcclusionMode.OccludeWithHolograms:
                    Plugins.elleLin.Modules.MixedReality.Occlusion.OcclusionSetEnabled(true);
                    Plugins.elleLin.Modules.MixedReality.Occlusion.OcclusionHologramSetEnabled(true);
                    break;
                case OcclusionMode.OccludeWithoutHolograms:
                    Plugins.elleLin.Modules.MixedReality.Occlusion.OcclusionSetEnabled(true);
                    Plugins.elleLin.Modules.MixedReality.Occlusion.OcclusionHologramSetEnabled(false);
                    break;
            }
        }
    }
}
