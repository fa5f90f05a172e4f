/*
 * Drives selection navigation: clearing the selection, going up one level, and stepping back or
 * forward through the selection history. Going up checks the selection in a fixed order, block
 * before content before space meta. An annotation block goes to its annotated content, a space
 * goes to its parent or to nothing at the root, other content goes to its space, and a space meta
 * goes to nothing. History moves change the shared SelectionHistoryData.CurrentIndex, restyle the
 * history buttons, then select that entry and focus the camera on it.
 */
using System;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.Selection;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.GUI;
using MelveNex.UI.InputControls.ControllerBehaviours;
using UnityEngine;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.UI.UIActions
{
    public static class UIActionsSelection
    {
        public static void DeselectAll()
        {
            SelectionAPI.ResetSelection();
            // The deselect and both history buttons are disabled together with the reset.
            UIToolkitElements.DeselectAllButton.SetEnabledAndChildren(false);
            UIToolkitElements.BackwardButton.SetEnabledAndChildren(false);
            UIToolkitElements.ForwardButton.SetEnabledAndChildren(false);
        }
        
        public static void SelectUp()
        {
            // The task is not awaited, so SelectUp returns before the selection change finishes.
            _SelectUp();
        }

        public static async void MoveBack()
        {
            if (SelectionHistoryData.SelectionHistoryList.Count == 0) return;
            // Example: with three entries and index 0, back does nothing; from index 2 it moves to
            // 1 and selects that entry.
            if (SelectionHistoryData.CurrentIndex <= 0) return;
            // The index changes before the button style update, so the buttons reflect the new
            // position.
            SelectionHistoryData.CurrentIndex--;
            SelectionAPI.UpdateSelectionHistoryButtonStyle();
            MelveNexContentBase content = SelectionHistoryData.SelectionHistoryList[SelectionHistoryData.CurrentIndex];
            await SelectionAPI.SelectContent(content);
            await CameraActions.FocusWorldInteractable(content.WorldInteractableData, true);
        }
        
        public static async void MoveForward()
        {
            if (SelectionHistoryData.SelectionHistoryList.Count == 0) return;
            // With three entries the last index is 2, so forward from 2 does nothing.
            if (SelectionHistoryData.CurrentIndex >= SelectionHistoryData.SelectionHistoryList.Count - 1) return;
            SelectionHistoryData.CurrentIndex++;
            SelectionAPI.UpdateSelectionHistoryButtonStyle();
            MelveNexContentBase content = SelectionHistoryData.SelectionHistoryList[SelectionHistoryData.CurrentIndex];
            await SelectionAPI.SelectContent(content);
            await CameraActions.FocusWorldInteractable(content.WorldInteractableData, true);
        }
        
        private static async Task _SelectUp()
        {
            if (GlobalAppState.GlobalSelector.AnyBlockIsSelected) await BlockSelectUp();
            else if (GlobalAppState.GlobalSelector.AnyContentIsSelected) await ContentSelectUp();
            else if (GlobalAppState.GlobalSelector.AnySpaceMetaIsSelected) await SpaceMetaSelectUp();
            else Debug.LogWarning("Nothing is selected.");
        }
        
        private static async Task SpaceMetaSelectUp()
        {
            await SelectionAPI.ResetSelection();
        }

        private static async Task ContentSelectUp()
        {
            MelveNexContentBase content = GlobalAppState.GlobalSelector.SelectedContent;
            if (content is null) return;
            
            // A space's Space is the space itself, so reference equality tells a selected space
            // apart from content inside one.
            if (ReferenceEquals(content, content.Space))
            {
                if (content.Space.IsRootSpace) await SelectionAPI.ResetSelection();
                else await SelectionAPI.SelectContent(content.Space.ParentSpace);
            }
            else await SelectionAPI.SelectContent((MelveNexSpace) content.Space);
        }
        
        private static async Task BlockSelectUp()
        {
            // Only annotation blocks have a level above them; any other selected block leaves the
            // selection unchanged.
            if (GlobalAppState.GlobalSelector.SelectedBlock is not AnnotationBaseBlock annotationBlock) return;

            if (annotationBlock is AnnotationSketchBlock sketch) 
                await SketchBlockSelectUp(sketch);
            else await SelectionAPI.SelectContent(annotationBlock.Annotation.AnnotatedContent);
        }

        private static async Task SketchBlockSelectUp(AnnotationSketchBlock sketch)
        {
            // With no polyline in progress, going up moves to the sketch's annotated content;
            // while a polyline is in progress it only acts on the drawing and keeps the selection.
            if (!SketchAtPointer.Instance.PolylineInProgress)
            {
                await SelectionAPI.SelectContent(sketch.Annotation.AnnotatedContent);
                return;
            }

            // Polyline mode calls StopPolyline and Rectangle mode calls CancelPolyline; None
            // throws, and any other mode returns without acting.
            switch (sketch.ActivePenMode)
            {
                case PenMode.Polyline:
                    SketchAtPointer.Instance.StopPolyline();
                    return;
                case PenMode.Rectangle:
                    SketchAtPointer.Instance.CancelPolyline();
                    return;
                case PenMode.None:
                    throw new ArgumentOutOfRangeException();
                default:
                    return;
            }
        }
    }
}
