/*
 * Implements UI actions for annotations and probes: creating and removing them, adding, removing
 * and reordering their blocks, camera capture and zoom, and sketching controls. Most actions take
 * their target from GlobalSelector's last-selected state, call the matching API and then rebuild
 * the affected UI. For new content and new blocks the order is fixed: the API creates the item,
 * the explorer list or inspector is refreshed with visual elements, and only then are block
 * actions bound to those elements.
 */
using MelveNex.API.Content.Allocation;
using MelveNex.API.Content.Allocation.Annotations;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.API.Selection;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.UI.InputControls;
using MelveNex.UI.UIActions.Dynamic.Inspector;
using UnityEngine;
using MelveNex.Core.Data.MelveNexContent.Blocks;

namespace MelveNex.UI.UIActions
{
    public static class UIActionsAnnotationsProbes
    {
	    /// <summary>
	    /// Creates an annotation on the last selected content; a null result ends the action with
	    /// no UI change. The new annotation gets its UI before it is selected.
	    /// </summary>
	    internal static void NewAnnotation()
	    {
		    var annotation = Annotations.NewAnnotation(GlobalSelector.LastSelectedMelveNexContent, true, true);
		    if (annotation == null)
		    {
			    return;
		    }
		    SetupAnnotationUI(annotation);
		    SelectionAPI.Select(annotation);
	    }

	    internal static void NewProbe()
	    {
		    var probe = Probes.NewProbe(GlobalSelector.LastSelectedMelveNexContent, true);
		    if (probe == null)
		    {
			    return;
		    }
		    SetupProbeUI(probe);
		    SelectionAPI.Select(probe);
	    }

	    /// <summary>
	    /// Refreshes the annotations list for the annotation's space in the explorer, then builds
	    /// and binds visual elements for all of its current blocks.
	    /// </summary>
	    public static void SetupAnnotationUI(MelveNexAnnotation annotation)
	    {
		    UIToolkitInterface.RefreshExplorerProjectContentListView(annotation.Space, MelveNexContentType.Annotations);
		    GUIDynamicInspector.SetupInspectorForBlockAnnotations(annotation);
	    }

	    public static void SetupProbeUI(MelveNexProbe probe)
	    {
		    UIToolkitInterface.RefreshExplorerProjectContentListView(probe.Space, MelveNexContentType.Probes);
		    GUIDynamicInspector.SetupInspectorForBlockProbes(probe);
	    }

	    /// <summary>
	    /// Removes through the API first and refreshes the explorer afterwards, reaching the space
	    /// through the annotation's annotated content. With nothing selected, only a user message
	    /// is logged.
	    /// </summary>
	    internal static void RemoveLastSelectedAnnotation()
	    {
		    var lastSelectedAnnotation = GlobalSelector.LastSelectedAnnotation;
		    if (lastSelectedAnnotation != null)
		    {
			    Annotations.RemoveAnnotation(lastSelectedAnnotation, true);
			    UIToolkitInterface.RefreshExplorerProjectContentListView(
				    lastSelectedAnnotation.AnnotatedContent.Space, MelveNexContentType.Annotations);
		    }
		    else
		    {
			    UserLog.AddMessage("No annotation is selected.", null);
		    }
	    }

	    internal static void RemoveLastSelectedProbe()
	    {
		    var lastSelectedProbe = GlobalSelector.LastSelectedProbe;
		    if (lastSelectedProbe != null)
		    {
			    Probes.RemoveProbe(lastSelectedProbe, true);
			    UIToolkitInterface.RefreshExplorerProjectContentListView(
				    lastSelectedProbe.ProbedContent.Space, MelveNexContentType.Probes);
		    }
		    else
		    {
			    UserLog.AddMessage("No probe is selected.", null);
		    }
	    }


	    /// <summary>
	    /// Video player blocks are turned away with a user message before any API call. Otherwise
	    /// the block returned by the awaited API call is given its UI.
	    /// </summary>
	    internal static async System.Threading.Tasks.Task AddBlockToLastSelectedAnnotation(BlockType blockType)
	    {
		    if (blockType == BlockType.VideoPlayer)
		    {
                UserLog.AddMessage("Video player plugin is not installed.", null);
			    return;
		    }
			
		    var annotation = GlobalSelector.LastSelectedAnnotation;
		    var block = await AnnotationsBlocksAPI.AddBlock(new BaseBlockArgs(blockType, null, true), annotation, true);
		    SetupUIToolkitForBlock(block);

	    }

	    /// <summary>
	    /// Unlike the annotation version, this call is synchronous and has no block-type filter.
	    /// </summary>
	    internal static void AddBlockToLastSelectedProbe(BlockType blockType)
	    {
		    var probe = GlobalSelector.LastSelectedProbe;
		    var block = ProbesBlocksAPI.AddBlock(new BaseBlockArgs(blockType, null, true), probe, true);
		    SetupUIToolkitForBlock(block);

	    }

	    /// <summary>
	    /// Creates the block's visual element, adds it to the inspector, then binds actions by the
	    /// block's runtime type. A block that is neither an annotation block nor a probe block gets
	    /// an element but no bindings.
	    /// </summary>
	    internal static void SetupUIToolkitForBlock(BaseBlock block)
	    {
		    block.VisualElement = UIToolkitInterface.CreateBlockVisualElement(block);
		    UIToolkitInterface.AddBlockVisualElementToInspector(block);

		    switch (block)
		    {
			    case AnnotationBaseBlock annotationBlock:
				    GUIDynamicInspectorAnnotations.BindAnnotationBlockActionsToVisualElements(annotationBlock);
				    break;
			    case ProbeBaseBlock probeBlock:
				    GUIDynamicInspectorProbes.BindProbesBlockActionsToVisualElements(probeBlock)
					    ;
				    break;
		    }
	    }

	    /// <summary>
	    /// The visual element leaves the inspector before the block is removed through the API.
	    /// </summary>
	    internal static void RemoveBlock(AnnotationBaseBlock block)
	    {
		    UIToolkitInterface.RemoveBlockVisualElementFromInspector(block);
		    AnnotationsBlocksAPI.RemoveBlock(block, true);
	    }

	    internal static void SelectAnnotatedContentOfLastSelectedAnnotation()
	    {
		    var lastSelectedAnnotation = GlobalSelector.LastSelectedAnnotation;
		    var annotatedContent = lastSelectedAnnotation.AnnotatedContent;
		    SelectionAPI.Select(annotatedContent);
	    }

	    /// <summary>
	    /// Capture and ZoomTo both act on the main camera's transform and only log an error when no
	    /// main camera is found.
	    /// </summary>
	    internal static void Capture(AnnotationViewBlock view)
	    {
		    if (Camera.main != null)
		    {
			    AnnotationsBlocksActionsAPI.Capture(Camera.main.transform, view, true);
		    }
		    else
		    {
			    Debug.LogError("Failed to find camera");
		    }
	    }

	    internal static void ZoomTo(AnnotationBaseBlock block)
	    {
		    if (Camera.main != null)
		    {
			    AnnotationsBlocksActionsAPI.ZoomTo(Camera.main.transform, block);
		    }
		    else
		    {
			    Debug.LogError("Failed to find camera");
		    }
	    }

	    /// <summary>
	    /// Switches between Interact and Sketching; in any other control mode nothing happens.
	    /// </summary>
	    internal static void ToggleSketchingMode()
	    {
		    switch (ControlModes.ControlMode)
		    {
			    case ControlMode.Interact:
                   UIActionsInterface.SetWorldControlMode(ControlMode.Sketching);
					    break;
			    case ControlMode.Sketching:
                    UIActionsInterface.SetWorldControlMode(ControlMode.Interact);
					    break;
		    }
	    }

	    internal static void ToggleSketchingPointSource()
	    {
		    Sketching.TogglePointSource();
	    }


	    /// <summary>
	    /// Clears the last selected sketch block, passing both sync flags straight through.
	    /// </summary>
	    internal static void ClearSelectedSketch(bool serverSync, bool multiplayerSync )
	    {
			Sketching.ClearSketch(GlobalSelector.LastSelectedSketchBlock, serverSync, multiplayerSync);
	    }

	    /// <summary>
	    /// After each move, the annotation's blocks are refreshed in the inspector so the displayed
	    /// order follows the new block order.
	    /// </summary>
	    internal static void MoveBlockDown(AnnotationBaseBlock block)
	    {
		    AnnotationsBlocksAPI.MoveBlockDown(block);
		    UIToolkitInterface.RefreshAnnotationBlocksInInspector(block.Annotation);
		    
	    }

	    internal static void MoveBlockUp(AnnotationBaseBlock block)
	    {
		    AnnotationsBlocksAPI.MoveBlockUp(block);
		    UIToolkitInterface.RefreshAnnotationBlocksInInspector(block.Annotation);
	    }
    }
}
