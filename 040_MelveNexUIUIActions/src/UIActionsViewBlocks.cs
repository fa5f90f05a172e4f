/*
 * Zooms the camera to annotation view blocks. The public ZoomTo shows and selects the view before
 * zooming. The silent variants take the view block with a given index from the space selected
 * last, or from the user space's first down-tree space, and zoom without showing or selecting it,
 * with XR rotation forced. A hidden view that was shown for the zoom is faded out by dither over
 * three seconds and then deactivated.
 */
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.API.Selection;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.GUI;
using Humanizer;
using UnityEngine;
using UnityEngine.UIElements;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNexRoutines = MelveNex.Core.MelveNexRoutines;

namespace MelveNex.UI.UIActions
{
    public static class UIActionsViewBlocks
    {
        public static async Task ZoomTo(AnnotationViewBlock view) => 
            await ZoomTo(view, 
                show: true, 
                select: true,
                forceRotateInXR: false);
        
        private static async Task ZoomTo(AnnotationViewBlock view, bool show, bool select, bool forceRotateInXR)
        {
            if (show && !view.Visible) view.ModelGameObject.SetActive(true);
            if (select && !GlobalAppState.GlobalSelector.IsSelected(view)) await SelectionAPI.SelectBlock(view);
            await AnnotationsBlocksActionsAPI.ZoomTo(view, forceRotateInXR);
            // The fade is not awaited, so ZoomTo completes while the view is still fading out.
            if (show && !view.Visible) DitherOutAndDeactivate(view);
        }
        
        private static async Task DitherOutAndDeactivate(AnnotationViewBlock view, int msDuration = 3000)
        {
            try
            {
                // The dither distance goes from its current value to minDistance as t runs from 0
                // to 1; the default of 3000 ms becomes 3 seconds.
                var initialDistance = view.Dither.distance;
                await MelveNexRoutines.Helpers.Async.DoSmoothAction
                (t =>
                    {
                        view.Dither.overrideDistance = Mathf.Lerp(initialDistance, view.Dither.minDistance, t);
                        return Task.CompletedTask;
                    }, 
                    msDuration / 1000f);
            }
            catch (System.Exception e)
            {
                // Errors are logged and not rethrown, because the caller does not await this task.
                Debug.LogException(e);
            }
            finally
            {
                // Setting -1 removes the override; in finally, the view is deactivated even if the
                // fade throws.
                view.Dither.overrideDistance = -1;
                view.ModelGameObject.SetActive(false);
            }
        }
        
        
        public static async Task SilentZoomToFirstView()
        {
            // Falls back to the first space under the user space when no space has been selected.
            MelveNexSpace space = GlobalAppState.GlobalSelector.LastSelectedSpace ?? 
                                 MelveNexHierarchy.UserSpace.DownTreeSpaces.FirstOrDefault();
            if (space is null) return;
            await SilentZoomToFirstView(space);
        }

        public static async Task SilentZoomToView(int viewIndex)
        {
            MelveNexSpace space = GlobalAppState.GlobalSelector.LastSelectedSpace ?? 
                                 MelveNexHierarchy.UserSpace.DownTreeSpaces.FirstOrDefault();
            if (space is null)
            {
                Debug.LogError("Space is null.");
                return;
            }
            await SilentZoomToView(space, viewIndex);
        }
        
        private static async Task SilentZoomToFirstView(MelveNexSpace space) =>
            await SilentZoomToView(space, 0);

        private static async Task SilentZoomToView(MelveNexSpace space, int viewIndex)
        {
            if (space is null)
            {
                Debug.LogError("Space is null.");
                return;
            }
            // Only view blocks are counted, in GetAllBlocks order, so index 0 is the first view
            // block and not the first block.
            var views = space.GetAllBlocks()
                .Where(block => block is AnnotationViewBlock).ToList();
            // An index past the last view returns quietly; for example, with two views, index 2
            // does nothing.
            if (viewIndex > views.Count - 1) return;
            await ZoomTo((AnnotationViewBlock) views[viewIndex], show: false, select: false, forceRotateInXR: true);
        }
    }
}
