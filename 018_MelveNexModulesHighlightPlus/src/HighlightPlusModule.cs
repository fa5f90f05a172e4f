/*
 * Drives one shared HighlightEffect, found through a named scene object on first use, to outline
 * the current selection's renderers. ApplyMode turns highlighting on or off, ApplyQuality maps the
 * baseline quality onto the outline quality, and TargetRenderers points the effect at a renderer
 * list. Both appliers skip a repeat of the last applied value. The requested quality and target
 * list stay in static fields, so turning highlighting back on re-targets the stored selection.
 * After the first highlight that succeeds, the quality is switched once to another level and back.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.Settings;
using HighlightPlus;
using UnityEngine;

#endregion

namespace MelveNex.Modules.HighlightPlus
{
    public static class HighlightPlusModule
    {
        #region Fields

        private static readonly global::HighlightPlus.HighlightEffect HighlightEffect;
        private static          Transform                     _target;
        private static          List<Renderer>                _targetRenderers;
        private static          bool                          _aModeHasBeenApplied;
        private static          bool                          _aQualityHasBeenApplied;
        private static          BaselineGraphicsQuality       _targetQuality;
        private static          BaselineGraphicsQuality       _appliedQuality;
        private static          SelectionHighlightMode        _appliedMode;
        private static          bool                          _nonsenseHasBeenDisposed;

        #endregion

        #region The Events

        /// <summary>
        /// Starts false, so TargetRenderers only stores targets until ApplyMode enables
        /// highlighting.
        /// </summary>
        public static bool HighlightEnabled { get; private set; }

        /// <summary>
        /// Runs on first use of the class; GameObject.Find returns null if no object has that exact
        /// name, so the lookup throws and the type cannot be used.
        /// </summary>
        static HighlightPlusModule()
        {
            HighlightEffect = GameObject.Find("MelveNex.Modules.HighlightPlus").GetComponent<HighlightPlusHelper>().highlightEffect;
            LoadProfile();
        }

        private static void LoadProfile()
        {
            HighlightEffect.ProfileLoad(HighlightEffect.profile);
        }

        /// <summary>
        /// Records the request before the repeat check, so the one-time switch in
        /// TryToDisposeOfNonsenseIfNotAlreadyDisposed restores the latest requested level even when
        /// this call returns early.
        /// </summary>
        public static void ApplyQuality(BaselineGraphicsQuality quality)
        {
            _targetQuality = quality;
            if (_aQualityHasBeenApplied && quality == _appliedQuality)
                return;

            // Any value other than Low, Medium or High falls back to Medium.
            var setting = quality switch
            {
                BaselineGraphicsQuality.Low    => global::HighlightPlus.QualityLevel.Fastest,
                BaselineGraphicsQuality.Medium => global::HighlightPlus.QualityLevel.Medium,
                BaselineGraphicsQuality.High   => global::HighlightPlus.QualityLevel.High,
                _                              => global::HighlightPlus.QualityLevel.Medium,
            };
            HighlightEffect.outlineQuality = setting;
            HighlightEffect.UpdateMaterialProperties();
            _aQualityHasBeenApplied = true;
            _appliedQuality = quality;
        }

        public static void TargetRenderers(List<Renderer> renderers)
        {
            // A null list or a null first entry clears the stored target and turns the highlight
            // off.
            if (renderers?.FirstOrDefault() is null)
            {
                _target                   = null;
                _targetRenderers          = null;
                HighlightEffect.highlighted = false;
                return;
            }

            _target          = renderers.FirstOrDefault()?.transform;
            _targetRenderers = renderers;

            if (renderers.Count == 0)
            {
                HighlightEffect.highlighted = false;
                return;
            }

            // While highlighting is off the list is only stored; EnableHighlight replays it later.
            if (!HighlightEnabled) return;
            if (_target is null)
                HighlightEffect.SetTarget(null);
            else
                HighlightEffect.SetTargets(_target.transform, renderers.ToArray());
            HighlightEffect.UpdateMaterialProperties();
            HighlightEffect.highlighted = true;

            TryToDisposeOfNonsenseIfNotAlreadyDisposed();
        }

        private static async void TryToDisposeOfNonsenseIfNotAlreadyDisposed()
        {
            // Does its work at most once, because the flag is never cleared, and only when the
            // target is active in the hierarchy and the effect is enabled and highlighted;
            // otherwise a later TargetRenderers call tries again.
            if (_nonsenseHasBeenDisposed) return;
            if (_target is null) return;
            if (!_target.gameObject.activeInHierarchy) return;
            if (!HighlightEnabled) return;
            if (!HighlightEffect.enabled) return;
            if (!HighlightEffect.highlighted) return;

            _nonsenseHasBeenDisposed = true;
            var specifiedQuality = _targetQuality;
            // Picks a different level to pass through: for example, Medium goes to Low and back to
            // Medium, and Low goes to Medium and back to Low.
            var someOtherQuality = specifiedQuality switch
            {
                BaselineGraphicsQuality.Low    => BaselineGraphicsQuality.Medium,
                BaselineGraphicsQuality.Medium => BaselineGraphicsQuality.Low,
                BaselineGraphicsQuality.High   => BaselineGraphicsQuality.Low,
                _                              => BaselineGraphicsQuality.Low,
            };
            // Each Task.Yield defers the next step, so the two ApplyQuality calls run in separate
            // continuations rather than back to back.
            await Task.Yield();
            ApplyQuality(someOtherQuality);
            await Task.Yield();
            ApplyQuality(specifiedQuality);
        }

        public static void ApplyMode(SelectionHighlightMode mode)
        {
            // The first call always applies, because _aModeHasBeenApplied starts false.
            if (_aModeHasBeenApplied && mode == _appliedMode)
                return;

            switch (mode)
            {
                case SelectionHighlightMode.HighlightNone:
                    DisableHighlight();
                    break;
                // HighlightOnSelect and any other mode both enable highlighting.
                case SelectionHighlightMode.HighlightOnSelect:
                    EnableHighlight();
                    break;
                default:
                    EnableHighlight();
                    break;
            }

            _aModeHasBeenApplied = true;
            _appliedMode = mode;
        }

        /// <summary>
        /// Should be called if the target's renderers have changed
        /// </summary>
        public static void RefreshHighlightForChangedTargetHierarchy()
        {
            HighlightEffect.Refresh();
        }

        /// <summary>
        /// Enables first and then replays the stored renderer list, so a selection made while
        /// highlighting was off becomes highlighted.
        /// </summary>
        private static void EnableHighlight()
        {
            HighlightEnabled              = true;
            HighlightEffect.enabled       = true;
            TargetRenderers(_targetRenderers);
        }

        /// <summary>
        /// Leaves the stored targets in place for a later EnableHighlight.
        /// </summary>
        private static void DisableHighlight()
        {
            HighlightEnabled        = false;
            HighlightEffect.enabled = false;
        }

        /// <summary>
        /// Changes and returns the interactable's own list: when the content is a static mesh over
        /// both the vertex count limit and the vertex-to-cell limit, the list is emptied and keeps
        /// only the mesh's bounds renderer.
        /// </summary>
        public static List<Renderer> OptimizeHighlightForLargeMesh(MelveNexWorldInteractableData worldInteractable)
        {
            var renderersToHighlight = worldInteractable.renderersToHighlight;
            if (worldInteractable.ContentToSelect is MelveNexStaticMeshData meshData
                && meshData.UnityMesh.vertexCount          > VisualThemeSettings.MaxVertexCountToAlwaysOutlineMesh
                && meshData.VertexToCellRatio              > VisualThemeSettings.MaxVertexToCellRatioForMeshOutline)
            {
                renderersToHighlight.Clear();

                renderersToHighlight.Add(meshData.BoundsRenderer);
            }

            return renderersToHighlight;
        }
        #endregion
    }
}
