/*
 * Drives selection changes for space metadata, content and blocks. SelectSpaceMeta, SelectBlock
 * and SelectContent write the new selection into GlobalSelector; when GlobalSelector then reports
 * it as dirty, they refresh the UI first and then the scene-side effects (highlights, selection
 * indicator, transform gizmo, manipulators) through SelectionGameObjects, yielding between steps.
 * A shared _selecting flag makes these three mutually exclusive, so a call that arrives while
 * another selection is still awaiting is dropped, not queued. Clicks on world interactables reach
 * the same path through a handler registered in the static constructor, and content selections are
 * also recorded in SelectionHistory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.API.App.Routines.Mods;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia.Container.Blocks;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.HighlightPlus;
using MelveNex.Modules.Indicators;
using MelveNex.Modules.RuntimeLevelDesign;
using MelveNex.Modules.SelectionHistory;
using MelveNex.Modules.UIToolkitMelveNex;
using WelveNia;
using Plugins.elleLin.API;
using UnityEngine;
using UnityEngine.UIElements;
using CalloutBlock = MelveNex.Core.Data.MelveNexContent.Annotations.AnnotationCalloutBlock;
using ClipBlock = MelveNex.Core.Data.MelveNexContent.Blocks.AnnotationClipBlock;

namespace MelveNex.API.Selection
{
    public static class SelectionAPI
    {
        /// <summary>
        /// Visual element of the last annotation block made active; GUICleanPreviousSelection
        /// deactivates it, and it is never reset to null.
        /// </summary>
        private static WelveNixVisualElement _activeBlockVisualElement;
        /// <summary>
        /// True while a select call is awaiting; reset in finally, so a thrown exception cannot
        /// leave it stuck.
        /// </summary>
        private static bool _selecting;
        /// <summary>
        /// Holds the clicked interactable only for the duration of one click-driven selection.
        /// </summary>
        private static MelveNexWorldInteractableData _selectedViaWorldInteractable;

        static SelectionAPI()
        {
            // Subscribed once for the life of the app domain and never removed.
            MelveNexWorldInteractableActions.ClickActions += SelectViaWorldInteraction;
        }

        /// <summary>
        /// SelectContent(null) runs first and records its history entry, so clearing the history
        /// last discards that entry too.
        /// </summary>
        public static async Task ResetSelection()
        {
            await SelectContent(null);
            GlobalSelector.ResetSelection();
            HyperLinkPopUpControl.CloseHyperLinkWindow();
            
            SelectionHistory.ClearHistory();
        }
        
        public static async Task SelectSpaceMeta(SpaceMetaData spaceMetaData)
        {
            // A concurrent call returns at once without selecting anything, and the caller gets no
            // signal that it was dropped.
            if(_selecting) return;
            _selecting = true;
            try
            {
                await _SelectSpaceMeta(spaceMetaData);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
            finally
            {
                _selecting = false;
            }
        }
        
        private static async Task _SelectSpaceMeta(SpaceMetaData spaceMetaData)
        {
            GlobalSelector.SelectedSpaceMeta = spaceMetaData;
            GlobalSelector.SelectedContent = null;
            GlobalSelector.SelectedBlock = null;

            // The dirty flag is read after the three assignments; when it is false, none of the
            // visual or GUI work below runs.
            if (!GlobalSelector.SelectionIsDirty) return;
            GlobalSelector.SelectionIsDirty = false;

            SelectionGameObjects.GizmoTargetWorldInteractable(null);
                    
            // Each yield lets the awaiting code resume in a later continuation, so the cleanup
            // steps are spread out rather than run together.
            await Task.Yield();
            SelectionGameObjects.HighlightContent(null);
            
            await Task.Yield();
            SelectionGameObjects.HighlightBlock(null);
                    
            await Task.Yield();
            SelectionGameObjects.SelectionIndicatorTargetWorldInteractable(null);
                    
            await Task.Yield();           
            SelectionGameObjects.EnableOnlyTheseManipulators(null);

            GUICleanPreviousSelection();
            UIToolkitInterface.GUITargetSpaceMeta(spaceMetaData);
            
            ModsAPI.ApplyMods();
        }
        public static async Task SelectBlock(BaseBlock block, MelveNexWorldInteractableData overrideGizmoTarget = null)
        {
            if(_selecting) return;
            _selecting = true;
            try
            {
                await _SelectBlock(block, overrideGizmoTarget);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
            finally
            {
                _selecting = false;
            }
        }

        /// <summary>
        /// Unlike _SelectContent, this clears the dirty flag before the visual work, so a failure
        /// later on does not leave it set.
        /// </summary>
        private static async Task _SelectBlock(BaseBlock block, MelveNexWorldInteractableData overrideGizmoTarget = null)
        {
            GlobalSelector.SelectedSpaceMeta = null;
            GlobalSelector.SelectedContent = block?.ParentContent;
            GlobalSelector.SelectedBlock = block;
            
            // Even an unchanged selection still moves the gizmo when a click supplied an override
            // target.
            if (!GlobalSelector.SelectionIsDirty) 
            {
                if(overrideGizmoTarget is not null) SelectionGameObjects.GizmoTargetWorldInteractable(overrideGizmoTarget);
                return;
            }
            GlobalSelector.SelectionIsDirty = false;
            
            _nonGameObjectRelatedFunctions(block);
            
            // A null block still clears the GUI through _nonGameObjectRelatedFunctions, but the
            // scene highlights are left as they are.
            if (block != null)
                await _gameObjectsRelatedFunctions(block, overrideGizmoTarget);
        }

        /// <summary>
        /// Builds the block's GUI state on top of its parent content's state, because the content
        /// overload runs before the block-specific step.
        /// </summary>
        private static void _nonGameObjectRelatedFunctions(BaseBlock block)
        {
            UIToolkitInterface.RefreshSelectedBlock(null);

            GUICleanPreviousSelection();
            if (block == null) return;

            // That content overload also sets GUITargetContent; for surface points and
            // orientations, the later call on LinkedGeoModel overwrites it with the geo model.
            _nonGameObjectRelatedFunctions(block.ParentContent);
            // Only annotation blocks, surface points and orientations are handled; any other block
            // type throws ArgumentOutOfRangeException, which SelectBlock logs and rethrows.
            if (block is AnnotationBaseBlock annotationBaseBlock)
            {
                annotationBaseBlock.SetThisBlockAsActive();
                // Remembered so the next GUICleanPreviousSelection can deactivate this element.
                _activeBlockVisualElement = annotationBaseBlock.VisualElement;
                UIToolkitInterface.RefreshSelectedBlock(annotationBaseBlock);
            }
            else if (block is SurfacePoint surfacePoint)
            {
                surfacePoint.SetThisBlockAsActive();
                _nonGameObjectRelatedFunctions(surfacePoint.LinkedGeoModel);
            }
            else if (block is Orientation orientation)
            {
                orientation.SetThisBlockAsActive();
                _nonGameObjectRelatedFunctions(orientation.LinkedGeoModel);
            }
            else throw new ArgumentOutOfRangeException();
            

            // Reached only by blocks that passed the type chain above without throwing.
            if (block is ClipBlock asClipBlock)
                ClippingPrimitivesAPI.OnSelectClippingPlane(asClipBlock);
        }
        #region Back and Forward history
        public static void UpdateSelectionHistoryButtonStyle( )
        {
            SelectionHistory.UpdateSelectionHistoryButtonStyle();
        }
        #endregion
        /// <summary>
        /// Selects the content; the same as SelectContent.
        /// </summary>
        public static Task Select(MelveNexContentBase content) => SelectContent(content);

        /// <summary>
        /// The game object the transform gizmo moves: the manipulator target of the world
        /// interactable last handed to the gizmo, or null when the gizmo has no target.
        /// </summary>
        public static GameObject TransformGizmoTarget { get; internal set; }

        /// <summary>
        /// Moves the transform gizmo to the given world interactable without changing the
        /// selection; null clears the gizmo's target.
        /// </summary>
        public static void GizmoTargetWorldInteractable(MelveNexWorldInteractableData worldInteractableData) =>
            SelectionGameObjects.GizmoTargetWorldInteractable(worldInteractableData);

        public static async Task SelectContent(MelveNexContentBase content)
        {
            if(_selecting) return;
            _selecting = true;
            try
            {
                await _SelectContent(content);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
            finally
            {
                _selecting = false;
            }
        }
        
        /// <summary>
        /// History is updated before the dirty check, so re-selecting the same content is still
        /// recorded.
        /// </summary>
        private static async Task _SelectContent(MelveNexContentBase content)
        {
            GlobalSelector.SelectedSpaceMeta = null;
            GlobalSelector.SelectedContent = content;
            GlobalSelector.SelectedBlock = null;
            
            SelectionHistory.AddToHistory(content);
            UpdateSelectionHistoryButtonStyle();


            if (!GlobalSelector.SelectionIsDirty) return;
            
            _nonGameObjectRelatedFunctions(content);

            await _gameObjectsRelatedFunctions(content);
            // Cleared only after the scene steps finish, so if one of them throws, the flag stays
            // set and the next call redoes the work.
            GlobalSelector.SelectionIsDirty = false;
        }

        /// <summary>
        /// async void because it is an event handler; exceptions are logged in SelectBlock or
        /// SelectContent before they escape here.
        /// </summary>
        private static async void SelectViaWorldInteraction(MelveNexWorldInteractableData worldInteractable)
        {
            await _SelectViaWorldInteraction(worldInteractable);
        }
        private static async Task _SelectViaWorldInteraction(MelveNexWorldInteractableData worldInteractable)
        {
            try
            {
                // A NullReferenceException from the check is treated as "not selectable" and ends
                // the click silently.
                if (worldInteractable is not null && !worldInteractable.selectionEnabled) return;
            }
            catch (NullReferenceException) { return; }
            
            _selectedViaWorldInteractable = worldInteractable;
            
            // A block takes precedence over content, and the clicked interactable is passed as the
            // gizmo override so the gizmo lands on what was clicked.
            if (worldInteractable.BlockToSelect != null)
                await SelectBlock(worldInteractable.BlockToSelect, _selectedViaWorldInteractable);
            else if (worldInteractable.ContentToSelect != null)
                await SelectContent(worldInteractable.ContentToSelect);
            else Debug.LogError("World interactable selection is enabled but there is nothing to select.");
            
            // Cleared even when the inner select call was dropped by the _selecting guard.
            _selectedViaWorldInteractable = null;
        }
        
        /// <summary>
        /// The block highlight is cleared because whole content, not a block, is now selected.
        /// </summary>
        private static async Task _gameObjectsRelatedFunctions(MelveNexContentBase content)
        {
            SelectionGameObjects.HighlightContent(content);

            await Task.Yield();
            SelectionGameObjects.HighlightBlock(null);
            
            await Task.Yield();           
            SelectionGameObjects.SelectionIndicatorTargetWorldInteractable(content?.WorldInteractableData);

            await Task.Yield();
            // Without BaseAllowSceneManipulations the target is null, which clears the gizmo and,
            // in the next step, disables every tracked manipulator.
            var targetWorldInteractable = AppConfig.AppliedMods.HasFlag(WelveNixMods.BaseAllowSceneManipulations)
                ? content?.WorldInteractableData
                : null;
            SelectionGameObjects.GizmoTargetWorldInteractable(targetWorldInteractable);
            
            await Task.Yield();
            SelectionGameObjects.EnableOnlyTheseManipulators(targetWorldInteractable);
        }

        private static async Task _gameObjectsRelatedFunctions(BaseBlock block, MelveNexWorldInteractableData overrideGizmoTarget = null)
        {
            SelectionGameObjects.HighlightContent(block?.ParentContent);
            
            await Task.Yield();
            SelectionGameObjects.HighlightBlock(block);

            await Task.Yield();           
            SelectionGameObjects.SelectionIndicatorTargetWorldInteractable(block?.WorldInteractable);

            // Without the level-design tools flag, only the level-design selection is cleared; the
            // gizmo target and manipulators are not updated on this path.
            if (!AppConfig.AppliedMods.HasFlag(WelveNixMods.UI_ShowMRTKLevelDesignTools))
            {
                RuntimeLevelDesignModule.ClearSelection();
                return;
            }
            await Task.Yield();
            // The override from a click wins for the gizmo, but manipulators always follow the
            // block's own interactable.
            SelectionGameObjects.GizmoTargetWorldInteractable(overrideGizmoTarget ?? block?.WorldInteractable);
            
            await Task.Yield();
            SelectionGameObjects.EnableOnlyTheseManipulators(block?.WorldInteractable);
        }
        
        /// <summary>
        /// Rebuilds GUI state for content; a null content only cleans up and sets GUITargetContent
        /// to null.
        /// </summary>
        private static void _nonGameObjectRelatedFunctions(MelveNexContentBase content)
        {
            GUICleanPreviousSelection();
            switch (content)
            {
                #region Model
                case MelveNexProbe melveNexProbe:
                    // Selecting a probe always throws.
                    throw new NotImplementedException();
                case MelveNexGeoModel geoModel:
                {
                    geoModel.ResetActiveBlock();
                    content?.LinkedAnnotation?.ResetActiveBlock();

                    // The list is cleared before it is refilled, so it holds only the current
                    // model's structural features before the list view is rebuilt.
                    GlobalUIToolKitList.StructuralElementsList.Clear();
                    GlobalUIToolKitList.StructuralElementsList.AddRange(geoModel.StructuralFrame.StructuralFeatures);
                    UIToolkitElements.StructuralFeaturesListView.Rebuild();
                    break;
                }
                #endregion

                default:
                    content?.LinkedAnnotation?.ResetActiveBlock();
                    break;
            }

            // Mods are applied only for real content, and also to the blocks of its linked
            // annotation when there is one.
            if (content != null)
            {
                ModsAPI.ApplyMods();

                if (content.LinkedAnnotation != null)
                    ModsAPI.ApplyModsToBlocks(content.LinkedAnnotation);
            }

            UIToolkitInterface.GUITargetContent = content;
        }
        
        private static void GUICleanPreviousSelection()
        {
            UIToolkitElements.ExplorerAvailableProjectsList.SetSelection(-1);
            // Called on every cleanup, so the same element may be deactivated repeatedly.
            _activeBlockVisualElement?.SetActive(false, false);
        }
    }
}
