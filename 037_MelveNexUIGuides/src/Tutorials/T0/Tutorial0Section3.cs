/*
 * Builds the "Using Tool Blocks" tutorial section: a chain of guide steps through the note,
 * callout, sketch, clipping and view blocks of the loaded space, ending with unloading that space.
 * The section's start delegate reloads the space and registers a space-loaded state check, which
 * the last step removes before the user unloads. Steps reach blocks through the `Blocks` and
 * `First*Block` properties, which are evaluated inside each lambda, so they resolve against
 * whatever space `Tutorial0Common` holds when the lambda runs. Two static fields carry state
 * between steps: the block count taken before a view block is added, and the new view block taken
 * from the global selector, which later steps expand, scroll to and zoom with.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.UI.UIActions;
using WelveNia.InputControls.Buttons;
using UnityEngine;
using UnityEngine.UIElements;
using System.Linq;
using MelveNex.Modules.GuestViewer;

namespace MelveNex.UI.Guides.Tutorials.T0
{
    public static class Tutorial0Section3
    {
        /// <summary>
        /// Assigned only in the static constructor, so the first read of `Section` builds every
        /// step below.
        /// </summary>
        internal static readonly GuideSection Section;

        static Tutorial0Section3()
        {
            // The section's async delegate reloads the space before anything else, then registers
            // the `SpaceLoaded` check whose condition reads `Tutorial0Common.SpaceIsLoaded`.
            Section = new GuideSection("Using Tool Blocks", "", async () =>
            {
                await Tutorial0Common.ReloadSpace();
                // Registered only after the reload has been awaited, so the check is not in force
                // while the space is still being reloaded.
                GuidesInterface.SetStateCheck(GuideAppStateCheck.SpaceLoaded, () => Tutorial0Common.SpaceIsLoaded);
            });

            {
                // Setup runs three awaited calls in order: collapse the GUI, select the space,
                // then zoom to its first view. The step's condition holds once the blocks quickbar
                // panel is visible, after the returned quickbar button has opened it.
                Section.Add(new GuideStep("Blocks: Annotation and Inspection Tools", null, null, async () =>
                {
                    await UIToolkitInterface.CollapseGUI();
                    await Tutorial0Common.SelectSpace();
                    await UIActionsViewBlocks.SilentZoomToFirstView();
                },
                () => UIToolkitInterface.QuickBarButton(UIToolkitElements.BlocksQuickbarPanel),
                null, null,() => UIToolkitElements.BlocksQuickbarPanel.IsVisible(),null,
                "Blocks: Annotation and Inspection Tools",
            "Various tools for annotating and inspecting content can be implemented and applied to selected content via so-called 'blocks'.",
                null, "Open the quickbar blocks section."));

                // Purely informational step: it has no setup delegate and no condition lambda,
                // only the blocks panel and its texts.
                Section.Add(new GuideStep("The Blocks Section", null, null, null,
                () => UIToolkitElements.BlocksQuickbarPanel,
                null, null, null, null, "The Blocks Section",
                "Annotation and tool blocks are listed and created here. Note that some blocks have already been added to this space.",
                null, null));

                // Uses the first note block found by type. The condition holds once its panel is
                // expanded, and the next step negates the same test, so the user expands and then
                // collapses one block.
                Section.Add(new GuideStep("Note Blocks", null, null, null,
                    () => FirstNoteBlock.Control.ExpansionPanel.ExpansionPanelToggle,
                    null, null, () => FirstNoteBlock.Control.ExpansionPanel.IsExpanded,
                    () => UIToolkitElements.BlocksQuickbarPanel,
                    "Note Blocks",
                    "A note block serves to leave textual annotations and comments related to the selected content.",
                    null, "Expand the note block to continue."));

                // Same toggle as the previous step with the condition inverted, so it completes
                // only after the note block is collapsed again.
                Section.Add(new GuideStep("Editing Blocks", null, null, null,
                    () => FirstNoteBlock.Control.ExpansionPanel.ExpansionPanelToggle,
                    null, null, () => !FirstNoteBlock.Control.ExpansionPanel.IsExpanded,
                    () => UIToolkitElements.BlocksQuickbarPanel, "Editing Blocks",
                    "The note title and text can be edit by activating the respective mode.",
                    "Other types of blocks will display other functions when expanded. The top right buttons provides the option to delete a block, as well as to move it up or down in the stack of blocks (change the order of blocks).",
                    "Collapse the note block to continue."));

                // Setup returns early when the callout block is already expanded, so its toggle is
                // activated only to expand it. The condition reads the render toggle's value and
                // turns true once the callout is switched on.
                Section.Add(new GuideStep("Callout Blocks", null, null,
                    async () =>
                    {
                        if (FirstCalloutBlock.Control.ExpansionPanel.IsExpanded)
                            return;
                        await InputSimulation.Activate(FirstCalloutBlock.Control.ExpansionPanel.ExpansionPanelToggle);
                    },
                    () => FirstCalloutBlock.Control.renderToggle,
                    null, null, () => FirstCalloutBlock.Control.renderToggle.Toggle.value,
                    () => FirstCalloutBlock.Control, "Callout Blocks",
                    "Callout blocks are useful to mark points of interest and placing labels. This callout is currently hidden but can be activated in the expanded block.",
                    "Callouts have customizable 3D representations in the workspace. They appear as point markers with accompanying labels in the 3D view, connected by a line. Both the marker and label can be resized and repositioned independently. The marker point can adopt different shapes, and the entire callout display can be toggled on or off as needed.",
                    "Activate the callout to continue."));

                // Title and texts are null, so only the instruction is given. The step completes
                // when the callout block is collapsed, returning it to its folded state before the
                // sketch step.
                Section.Add(new GuideStep("More Blocks", null, null, null,
                    () => FirstCalloutBlock.Control.ExpansionPanel.ExpansionPanelToggle,
                    null, null, () => !FirstCalloutBlock.Control.ExpansionPanel.IsExpanded,
                    () => FirstCalloutBlock.Control,
                    null, null, null, "Collapse the callout block to continue."));

                // Follows the callout pattern: expand only if collapsed, then wait for the
                // `ShowToggle` value to become true.
                Section.Add(new GuideStep("Sketch Blocks", null, null,
                    async () =>
                    {
                        if (FirstSketchBlock.Control.ExpansionPanel.IsExpanded)
                            return;
                        await InputSimulation.Activate(FirstSketchBlock.Control.ExpansionPanel.ExpansionPanelToggle);
                    },
                    () => FirstSketchBlock.Control.ShowToggle, null, null,
                    () => FirstSketchBlock.Control.ShowToggle.Toggle.value,
                    () => FirstSketchBlock.Control, "Sketch Blocks",
                    "Sketch blocks allow you to draw freely in 3D or on content such as meshes." +
                    "This sketch is currently hidden but can be activated in the expanded block.",
                    "When you expand the sketch block, you'll find a range of settings for customization. You can adjust the pen type, color, and stroke size. Other features include an eraser, undo and redo options, and the ability to toggle whether strokes are cast onto meshes. You can also set the distance of the pen from the user camera (desktop) or controller (XR headsets). Sketches can be hidden if needed.",
                    "Activate the sketch to continue."));

                // Completes once the sketch block's panel is no longer expanded.
                Section.Add(new GuideStep("More Blocks", null, null, null,
                    () => FirstSketchBlock.Control.ExpansionPanel.ExpansionPanelToggle,
                    null, null, () => !FirstSketchBlock.Control.ExpansionPanel.IsExpanded,
                    () => FirstSketchBlock.Control,
                    null, null, null, "Collapse the sketch block to continue."));

                // Follows the same pattern for the first clip block; the condition waits for the
                // `ClipEnable` toggle's value to become true.
                Section.Add(new GuideStep("Clipping Blocks", null, null,
                    async () =>
                    {
                        if (FirstClipBlock.Control.ExpansionPanel.IsExpanded)
                            return;
                        await InputSimulation.Activate(FirstClipBlock.Control.ExpansionPanel.ExpansionPanelToggle);
                    },
                    () => FirstClipBlock.Control.ClipEnable, null, null,
                    () => FirstClipBlock.Control.ClipEnable.Toggle.value,
                    () => FirstClipBlock.Control, "Clipping Blocks",
                    "Clipping blocks allow you to use a plane to cut through 3D content, revealing cross-sections. The plane is currently disabled and hidden but can be activated in the expanded block.",
                    "Clipping planes are useful for dissecting 3D geological models, for instance. When you create a clipping block, a clipping plane appears in the 3D workspace. You can transform it like any other 3D content, adjusting its position and orientation.",
                    "Activate the clipping plane to continue."));

                // Completes once the clip block's panel is no longer expanded.
                Section.Add(new GuideStep("More Blocks", null, null, null,
                    () => FirstClipBlock.Control.ExpansionPanel.ExpansionPanelToggle,
                    null, null, () => !FirstClipBlock.Control.ExpansionPanel.IsExpanded,
                    () => FirstClipBlock.Control,
                    null, null, null, "Collapse the clipping block to continue."));

                // No condition lambda is passed, so nothing here reads app state; the view
                // adjustment is asked for only in the text.
                Section.Add(new GuideStep("View Blocks", null, null, null,
                    null, null, null, null,
                    () => UIToolkitElements.BlocksQuickbarPanel, "View Blocks",
                    "Now that we have some annotations and a clipping plane visualized together with the space, it would be great to capture the whole picture." +
                    " This is where view blocks come into play. <b>First, adjust your view in the workspace until you're satisfied with the perspective.</b>",
                    "Keep in mind that you can navigate the 3D workspace using the mouse and keyboard on desktop, or by moving the position of your device or yourself in AR or XR respectively. You can also use 'Go To' to focus on specific block representations within the workspace.", null));

                // Both buttons are read once, at construction, into locals that the later lambdas
                // capture. The block properties, by contrast, are re-read on every lambda call.
                IconButtonWithLabel newBlockButton = UIToolkitElements.AnnotationInspectorAddBlockButton;
                IconButtonWithLabel newViewBlockButton = UIToolkitElements.AnnotationInspectorAddViewBlockButton;

                // The condition turns true once the view-block option is visible, which follows
                // activating the generic add-block button returned above.
                Section.Add(new GuideStep("Capturing a View", null, null, null,
                    () => newBlockButton,
                    null, null, () => newViewBlockButton.IsVisible(),
                    () => FirstClipBlock.Control, "Capturing a View",
                    "To capture a view, simply add a new view block when you're satisfied with your current perspective.", null,
                    "Activate new block creation to continue."));

                // Setup snapshots the block count and the condition compares the live count
                // against it. For example, with 4 blocks when the step starts, the condition turns
                // true once `Blocks.Count()` returns 5 or more.
                Section.Add(new GuideStep("Capturing a View", null, null,
                    async () =>
                    {
                        _initialBlockCount = Blocks.Count();
                        // Awaits an already completed task only so that the async lambda contains
                        // an await.
                        await Task.CompletedTask;
                    },
                    () => newViewBlockButton, null, null, () => Blocks.Count() > _initialBlockCount,
                    () => FirstClipBlock.Control, "Capturing a View", null, null, "Add a new view block to continue."));

                // Setup waits for the selector to hold a view block, stores it, expands it, then
                // scrolls the blocks list to its bottom. Later steps read the stored block through
                // `_newViewBlock`.
                Section.Add(new GuideStep("Using Views", null, null,
                    async () =>
                    {
                        // Polls until `GlobalSelector.LastSelectedViewBlock` is non-null.
                        // `_newViewBlock` is assigned only after this wait returns.
                        await Async.WaitUntilTrue(() => GlobalSelector.LastSelectedViewBlock != null);
                        _newViewBlock = GlobalSelector.LastSelectedViewBlock;
                        await ExpandViewBlockFunction();
                        var scrollView = UIToolkitElements.AnnotationInspectorBlocksScrollView;
                        // The offset equals content height minus viewport height, the largest
                        // vertical scroll, and x is kept as is. For example, content 900 and
                        // viewport 400 give an offset of 500, which shows the last 400 units of
                        // the list.
                        scrollView.scrollOffset = new Vector2(scrollView.scrollOffset.x,
                            scrollView.contentContainer.resolvedStyle.height - scrollView.resolvedStyle.height);
                    },
                    () => _newViewBlock?.Control, null, null, null, null,
                    "Using Views", "Once you've captured a view, you can revisit it at any time or create a link to share it with others.",
                    "To return to a saved view, select it, then click the 'Zoom To' button. This will align your user camera with the captured view's position and orientation." +
                    " When expanded, the view block displays a screenshot of the captured view. Use the 'Show' toggle to display a 3D representation of the captured view in the workspace, marked by a camera icon." +
                    " To share the view, use the link or QR code found at the bottom of the view block. Keep in mind that this will share the entire space associated with the view. In a real-time collaborative session, you can direct others to the specific view with the 'Summon' button.",
                    null));

                // The Zoom button is registered as the required click before the space or camera
                // is moved apart. The condition `RequiredButtonClicked` then waits for that click,
                // and the zoom has distance to cover.
                Section.Add(new GuideStep("Returning to a View", null, null,
                    async () =>
                    {
                        GuidesInterface.RequireClick(_newViewBlock.Control.ZoomButton);
                        await Tutorial0Common.MoveSpaceOrCameraSoTheyAreFarApart();
                    },
                    () => _newViewBlock.Control.ZoomButton, null, null,
                    () => GuidesInterface.RequiredButtonClicked, null, "Returning to a View", "To return to a view, click the 'Zoom To' button.",
                    null, "Use the 'Zoom To View' function to continue."));

                // Completes once the Unload Space button is visible, that is after the unload
                // quickbar panel has been expanded.
                Section.Add(new GuideStep("Unloading a Space", null, null, null,
                    () => UIToolkitInterface.QuickBarButton(UIToolkitElements.UnloadSpaceQuickbarPanel),
                    null, null, () => UIToolkitElements.UnloadSpace.IsVisible(), null,
                    "Unloading a Space", "When you're done working on the data in a space, you can unload the space from your local workspace. ",
                    "Keep in mind that this only removes the space from your local workspace. It does not affect the remote version of the space. If you're working online, any changes will have been synchronized with the remote version. You can always reload the space later and continue where you left off.",
                    "Expand the unloading quickbar panel to continue."));

                // Setup removes the `SpaceLoaded` check registered by the section's start
                // delegate. That check reads `SpaceIsLoaded`, which this step's own condition
                // waits to become false.
                Section.Add(new GuideStep("Unloading a Space", null, null,
                    async () =>
                    {
                        GuidesInterface.RemoveStateCheck(GuideAppStateCheck.SpaceLoaded);
                        await Task.CompletedTask;
                    },
                    () => UIToolkitElements.UnloadSpace,
                    null, null, () => !Tutorial0Common.SpaceIsLoaded, () => UIToolkitElements.UnloadSpaceQuickbarPanel,
                    "Unloading a Space", null, null, "Activate the 'Unload Space' button to continue."));
            }
        }

        /// <summary>
        /// Loops until the panel reports expanded, waiting 5 frames before and after each toggle
        /// activation. If an activation has not taken effect, the next pass activates again; the
        /// method does not return while the panel stays collapsed.
        /// </summary>
        private static async Task ExpandViewBlockFunction()
        {
            while (!_newViewBlock.Control.ExpansionPanel.IsExpanded)
            {
                await Async.WaitForFrames(5);
                await InputSimulation.Activate(_newViewBlock.Control.ExpansionPanel.ExpansionPanelToggle);
                await Async.WaitForFrames(5);
            }
        }

        // Helper properties and fields
        private static int _initialBlockCount;
        /// <summary>
        /// Assigned in the "Using Views" step. Later steps read `.Control` on it without a null
        /// check, so they rely on that step having run first.
        /// </summary>
        private static AnnotationViewBlock _newViewBlock;

        /// <summary>
        /// Yields null when `Tutorial0Common.Space` is null, and is re-evaluated on every access,
        /// so it always reflects the current space.
        /// </summary>
        private static IEnumerable<AnnotationBaseBlock> Blocks =>
            Tutorial0Common.Space?.LinkedAnnotation.Blocks;

        /// <summary>
        /// Each `First*Block` property scans `Blocks` for the first block of its type. `First`
        /// throws when no block matches, so these steps expect the space to already hold a note, a
        /// callout, a sketch and a clip block.
        /// </summary>
        private static AnnotationNoteBlock FirstNoteBlock =>
            Blocks.First(b => b is AnnotationNoteBlock) as AnnotationNoteBlock;

        private static AnnotationCalloutBlock FirstCalloutBlock =>
            Blocks.First(b => b is AnnotationCalloutBlock) as AnnotationCalloutBlock;

        private static AnnotationSketchBlock FirstSketchBlock =>
            Blocks.First(b => b is AnnotationSketchBlock) as AnnotationSketchBlock;

        private static AnnotationClipBlock FirstClipBlock =>
            Blocks.First(b => b is AnnotationClipBlock) as AnnotationClipBlock;
    }
}
