/*
 * Toggles two kinds of occlusion. Spatial-mesh occlusion goes through the MRTK mesh observer.
 * Hologram occlusion goes through two named renderer features and the opaque layer mask of the
 * active Universal Render Pipeline asset. Setup must run first: it reads the asset from
 * GraphicsSettings and uses reflection on non-public members to get the feature list, the renderer
 * data and its opaque layer mask. Changes are written into that renderer data and marked dirty.
 */
using System.Collections.Generic;
using System.Reflection;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace Plugins.elleLin.Modules.MixedReality {
    public static class Occlusion {
        static UniversalRenderPipelineAsset _defaultUrpAsset;

        static ScriptableRendererFeature _featureOcclusionHologram;
        static ScriptableRendererFeature _featureOcclusionSelf;
        static ScriptableRendererData _scriptableRendererData;
        static LayerMask _opaqueLayerMask;
        static int _opaqueLayerMaskDefaultValue;

        public static void Setup() {
            // The cast throws InvalidCastException if the active pipeline asset is of another
            // type.
            _defaultUrpAsset = (UniversalRenderPipelineAsset)GraphicsSettings.renderPipelineAsset;

            List<ScriptableRendererFeature> features =
                _defaultUrpAsset.scriptableRenderer.GetType()
                    .GetProperty("rendererFeatures", BindingFlags.Instance | BindingFlags.NonPublic)
                    ?.GetValue(_defaultUrpAsset.scriptableRenderer) as List<ScriptableRendererFeature>;

            _scriptableRendererData =
                _defaultUrpAsset.GetType()
                    .GetProperty("scriptableRendererData", BindingFlags.Instance | BindingFlags.NonPublic)
                    ?.GetValue(_defaultUrpAsset) as ScriptableRendererData;

            // This lookup has no null-conditional, so if the m_OpaqueLayerMask field is not found
            // the call throws here.
            _opaqueLayerMask = (LayerMask)_scriptableRendererData.GetType()
                .GetField("m_OpaqueLayerMask", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(_scriptableRendererData);

            // The fixed mask that OcclusionHologramSetEnabled writes back when hologram occlusion
            // is turned on.
            _opaqueLayerMaskDefaultValue = -2147482830;

            SetupFeatureBindings(features);
        }

        public static void OcclusionSetEnabled(bool enabled) {
            if (enabled)
                OcclusionEnable();
            else
                OcclusionDisable();
        }

        public static void OcclusionHoloEnable() => OcclusionHologramSetEnabled(true);
        public static void OcclusionHoloDisable() => OcclusionHologramSetEnabled(false);

        private static void SetupFeatureBindings(List<ScriptableRendererFeature> features) {
            // Features are matched by exact name and others are ignored; if a name appears twice,
            // the later feature is the one kept.
            foreach (ScriptableRendererFeature feature in features)
                switch (feature.name) {
                    case "Melvenex AR Occlusion":
                        _featureOcclusionHologram = feature;
                        break;
                    case "prevent self occlusion on default layer":
                        _featureOcclusionSelf = feature;
                        break;
                }
        }

        public static bool OcclusionHologramSetEnabled(bool value) {
            // Both features must have been found by Setup; otherwise nothing changes and false is
            // returned, even when value was false.
            if (_featureOcclusionHologram == null || _featureOcclusionSelf == null) {
                Debug.LogError("OcclusionHologramSetEnabled: Occlusion features not found");
                return false;
            }

            _featureOcclusionHologram.SetActive(value);
            _featureOcclusionSelf.SetActive(value);

            // SetDirty tells URP that the renderer data has changed, so the renderer picks up the
            // new feature states.
            _scriptableRendererData.SetDirty();

            LayerMask layerMask = new LayerMask();
            if (value) {
                layerMask.value = _opaqueLayerMaskDefaultValue;
                _scriptableRendererData.GetType().GetField("m_OpaqueLayerMask",
                    BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(
                    _scriptableRendererData, layerMask);
            }
            else {
                // A value of -1 sets every bit, so every layer is drawn in the opaque pass while
                // hologram occlusion is off.
                layerMask.value = -1;
                _scriptableRendererData.GetType().GetField("m_OpaqueLayerMask",
                    BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(
                    _scriptableRendererData, layerMask);
            }

            // Returns the requested state, not a value read back from the features.
            return value;
        }

        private static void OcclusionDisable() {
            // Suspending the observers stops mesh updates, and the display option None hides the
            // spatial mesh already built.
            CoreServices.SpatialAwarenessSystem.SuspendObservers();
            CoreServices.GetSpatialAwarenessSystemDataProvider<IMixedRealitySpatialAwarenessMeshObserver>()
                .DisplayOption = SpatialAwarenessMeshDisplayOptions.None;
        }

        private static void OcclusionEnable() {
            CoreServices.SpatialAwarenessSystem.ResumeObservers();
            CoreServices.GetSpatialAwarenessSystemDataProvider<IMixedRealitySpatialAwarenessMeshObserver>()
                .DisplayOption = SpatialAwarenessMeshDisplayOptions.Occlusion;
        }
    }
}
