/*
 * Applies a selection to scene objects: the selection highlight, the on-screen selection
 * indicator, the transform gizmo on each platform, and Mixed Reality manipulators. A private list
 * records every interactable whose manipulator this class switched on, so the next call can switch
 * exactly those off before enabling the new set.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.HighlightPlus;
using MelveNex.Modules.Indicators;
using MelveNex.Modules.RuntimeLevelDesign;
using Plugins.elleLin.API;
using UnityEngine;

namespace MelveNex.API.Selection
{
    internal static class SelectionGameObjects
    {        
        internal static void HighlightContent(MelveNexContentBase content)
        {
            // Tagged with the Selection reason, so the selection highlight is handled under that
            // reason.
            HighlightPlusInterface.HighlightContent(content, HighlightReason.Selection);
        }
        internal static void HighlightBlock(BaseBlock block)
        {
            HighlightPlusInterface.HighlightBlock(block, HighlightReason.Selection);
        }
        
        
        
        
        
        /// <summary>
        /// Interactables whose manipulator this class turned on; the next
        /// EnableOnlyTheseManipulators call turns them off again.
        /// </summary>
        private static readonly List<MelveNexWorldInteractableData> WorldInteractablesWithManipulationEnabled = new List<MelveNexWorldInteractableData>();
        private static bool SettingsAllowSelectionIndicator => GlobalSettingsState.AppliedInstance.GUIContent.ShowSelectorIndicator.Value;
        
        internal static void SelectionIndicatorTargetWorldInteractable(MelveNexWorldInteractableData interactable)
        {
            // The indicator follows the first highlight renderer; a null interactable or an empty
            // renderer list gives no target.
            Renderer rendererToFollow = interactable == null ? null : interactable.renderersToHighlight.FirstOrDefault();
            
            IndicatorsInterface.SelectionIndicatorTarget = rendererToFollow;
            // The indicator shows only when the user setting allows it and a renderer was found.
            IndicatorsInterface.SelectionIndicatorEnabled = SettingsAllowSelectionIndicator && rendererToFollow != null;
            IndicatorsInterface.ChangeIndicatorImage();
        }
        internal static void GizmoTargetWorldInteractable(MelveNexWorldInteractableData worldInteractableData)
        {
            SelectionAPI.TransformGizmoTarget = worldInteractableData != null ? worldInteractableData.manipulatorTarget : null;
            // Without the level-design tools flag, the gizmo is switched off even though
            // TransformGizmoTarget is still set above.
            if(!AppConfig.AppliedMods.HasFlag(WelveNixMods.UI_ShowMRTKLevelDesignTools))
                TransformGizmoAPI.ChangeGizmo(TransformGizmoType.Off);

            switch (AppConfig.Platform)
            {
                case Platform.Handheld:
                case Platform.Desktop:
                    // On desktop and handheld, the runtime level-design module owns the gizmo;
                    // null clears its selection.
                    if (worldInteractableData is null) RuntimeLevelDesignModule.ClearSelection();
                    else RuntimeLevelDesignModule.SelectGameObject(worldInteractableData.manipulatorTarget);
                    break;
                case Platform.HMD:
                    SelectionMRTK.XRTransformGizmoTarget = worldInteractableData != null &&
                                                           worldInteractableData.manipulatorTarget != null
                        ? worldInteractableData.manipulatorTarget.transform
                        : null;
                    break;
                case Platform.None:
                default:
                    // Platform.None or an unlisted platform throws, so callers must run only after
                    // a platform is set.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        
        internal static void EnableOnlyTheseManipulators(MelveNexWorldInteractableData worldInteractable)
        {
            // The loop iterates over a copy because removing from the list while enumerating it
            // would throw InvalidOperationException.
            foreach (MelveNexWorldInteractableData mrtkEnabledGizmo in WorldInteractablesWithManipulationEnabled.ToList())
            {
                mrtkEnabledGizmo.MixedRealityManipulatorEnabled = false;
                WorldInteractablesWithManipulationEnabled.Remove(mrtkEnabledGizmo);
            }

            if (worldInteractable is not null && worldInteractable.HasMixedRealityManipulator)
            {
                worldInteractable.MixedRealityManipulatorEnabled = true;
                WorldInteractablesWithManipulationEnabled.Add(worldInteractable);
            }
            
            switch (worldInteractable?.BlockToSelect)
            {
                // A callout also has its point and label interactables enabled and tracked without
                // a HasMixedRealityManipulator check, so both are disabled again on the next call.
                case AnnotationCalloutBlock calloutBlock:
                    calloutBlock.PointWorldInteractable.MixedRealityManipulatorEnabled = true;
                    calloutBlock.LabelWorldInteractable.MixedRealityManipulatorEnabled = true;
                    WorldInteractablesWithManipulationEnabled.Add(calloutBlock.PointWorldInteractable);
                    WorldInteractablesWithManipulationEnabled.Add(calloutBlock.LabelWorldInteractable);
                    break;
            }
        }
    }
}
