/*
 * Holds the tutorial space id and small helpers keyed on it for the introductory tutorial's steps.
 * The properties forward to selection, loading and hierarchy lookups and are re-evaluated on every
 * read. The move helper first zooms silently to the first view, then, depending on the platform,
 * moves either the camera or the space so the two end up far apart.
 */
using System.Threading.Tasks;
using UnityEngine;
using MelveNex.AppState;
using MelveNex.API.App.Routines;
using MelveNex.API.Selection;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Routines;
using MelveNex.Modules.Guides;
using MelveNex.Modules.GuestViewer;
using MelveNex.Modules.HighlightPlus;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.UI.UIActions;

namespace MelveNex.UI.Guides.Tutorials.T0
{
    public static class Tutorial0Common
    {
        internal const string SpaceId = "493cb8f3-0fcd-4b9a-8f4d-02b60921d025";
        internal static bool OnlySpaceMetaIsSelected => GlobalSelector.OnlySpaceMetaIsSelected(SpaceId);
        internal static bool SpaceIsSelected => GlobalSelector.SpaceIsSelected(SpaceId);
        internal static bool SpaceIsLoaded => UIGuidesCommon.SpaceIsLoaded(SpaceId);
        internal static MelveNexSpace Space => MelveNexHierarchy.LocalSpace(SpaceId);

        internal static async Task ReloadSpace()
        {
            await UIGuidesCommon.ReloadSpace(Tutorial0Common.SpaceId, forceReloadData: true);
        }

        internal static async Task SelectSpace()
        {
            await UIGuidesCommon.SelectSpace(SpaceId);
        }

        internal static async Task MoveSpaceOrCameraSoTheyAreFarApart()
        {
            await UIActionsViewBlocks.SilentZoomToFirstView();

            switch (AppConfig.Platform)
            {
                case Platform.Unknown:
                    // An unknown platform throws here, and any value not listed throws through the
                    // default branch.
                    throw new System.ArgumentOutOfRangeException();
                case Platform.Desktop:
                    // Desktop moves the camera back by 10 and leaves the space in place.
                    await CameraActions.DesktopMoveCameraBack(10);
                    break;
                case Platform.VirtualReality:
                case Platform.Mobile:
                    // VR and mobile move the space instead, pushing it along the camera-to-space
                    // line to eleven times its distance; e.g. camera at (0,0,0) and space at
                    // (0,0,5) give (0,0,5)+10*(0,0,5)=(0,0,55). Rotation and scale are passed
                    // unchanged.
                    Transform transform = Space.Transform;
                    Vector3 spacePos = transform.position;
                    Vector3 cameraToSpace = spacePos - MelveNexScene.MainCamera.transform.position;
                    Vector3 newSpacePostion = spacePos + 10 * cameraToSpace;

                    await GameObjectsUtilities.SmoothlyMutateTransform(transform, newSpacePostion, transform.rotation, transform.localScale);
                    break;
                case Platform.Web:
                    // Web leaves both camera and space where the zoom put them.
                    break;
                default:
                    throw new System.NotImplementedException();
            }

            await Task.CompletedTask;
        }
    }
}
