/*
 * Reacts to changes on annotation blocks and geomodel input points by pushing them to the shared
 * sync queue and updating their Unity objects. Each block overload first runs
 * ApplyBaseBlockChanges, which flags the block dirty and enqueues it with
 * StateANDBlocksPusherManager, and then applies the visual effect for that block type.
 * SurfacePoint and Orientation are handled differently: they serialize the linked geomodel's
 * transforms, record an Update in the model state's buffer and raise GeoModelState.OnStateChanged.
 * Through the subscriptions made in OnValueChangeCallbacks, that event then runs
 * StateApplier.ApplyState, so those changes are queued and applied through the state path.
 */
using System;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.API.Content.Server.State;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using WelveNia.Container.Advanced;
using Plugins.elleLin.API;
using RLD;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MelveNex.API.AppStateChangeCallbacks
{
    public static class BlocksApplier
    {
        /// <summary>
        /// Every block overload calls this first, and it is also subscribed directly to
        /// BaseBlock.OnBaseBlockChanged. IsDirty is set before the block is enqueued, so the pusher
        /// sees a block already marked as changed.
        /// </summary>
        internal static void ApplyBaseBlockChanges(BaseBlock baseBlock)
        {
            baseBlock.IsDirty = true;
            StateANDBlocksPusherManager.AddToQueue(baseBlock);
        }

        internal static void ApplyBlockChanges(AnnotationClipBlock clipBlock)
        {
            ApplyBaseBlockChanges(clipBlock);

            // Enabled and visible are set by separate calls, so a clip block can keep clipping
            // while its primitive is hidden.
            ClippingPrimitivesAPI.SetClippingEnabled(clipBlock, clipBlock.IsEnabled);

            ClippingPrimitivesAPI.SetClippingVisible(clipBlock, clipBlock.IsVisible);
        }

        internal static void ApplyBlockChanges(AnnotationCalloutBlock calloutBlock)
        {
            void ApplyPointSize()
            {
                // Sizes are scaled by 0.01 into a uniform scale: a PointSize of 5 gives a
                // localScale of (0.05, 0.05, 0.05).
                calloutBlock.Point.transform.localScale = .01f * calloutBlock.PointSize * Vector3.one;
            }

            void ApplyPointShape()
            {
                var pointMeshFilter = calloutBlock.Point.GetComponent<MeshFilter>();

                Mesh selectedMesh;

                switch (calloutBlock.BlockPointShape)
                {
                    case CalloutBlockPointShape.Sphere:
                        // A temporary primitive is created only to borrow its mesh and is then
                        // destroyed. MeshFilter.mesh returns an instanced copy, so the mesh stays
                        // usable after the object is gone.
                        var sphereGameObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        selectedMesh = sphereGameObject.GetComponent<MeshFilter>().mesh;
                        Object.Destroy(sphereGameObject);
                        break;
                    case CalloutBlockPointShape.Cube:
                        var cubeGameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        selectedMesh = cubeGameObject.GetComponent<MeshFilter>().mesh;
                        Object.Destroy(cubeGameObject);
                        break;
                    case CalloutBlockPointShape.Pyramid:
                        // The pyramid is built procedurally at the origin, with arguments 1, 1, 1
                        // and white.
                        selectedMesh = PyramidMesh.CreatePyramid(Vector3.zero, 1, 1, 1, Color.white);
                        break;
                    default:
                        // An unknown shape value throws here. Because shape is applied last, the
                        // queueing and the size changes have already happened by then.
                        throw new ArgumentOutOfRangeException(nameof(calloutBlock.BlockPointShape),
                            calloutBlock.BlockPointShape, null);
                }

                pointMeshFilter.sharedMesh = selectedMesh;
            }

            void ApplyLabelSize()
            {
                calloutBlock.Label.transform.localScale = .01f * calloutBlock.LabelSize * Vector3.one;
            }

            // Order matters: the block is queued before any visual step, so a throw in
            // ApplyPointShape does not keep the change from being pushed.
            ApplyBaseBlockChanges(calloutBlock);
            ApplyLabelSize();
            ApplyPointSize();
            ApplyPointShape();
        }

        public static void ApplyBlockChanges(AnnotationNoteBlock noteBlock)
        {
            ApplyBaseBlockChanges(noteBlock);
        }

        public static async void ApplyBlockChanges(AnnotationViewBlock viewBlock)
        {
            ApplyBaseBlockChanges(viewBlock);

            // Visibility turns the whole model GameObject on or off rather than a single renderer.
            viewBlock.ModelGameObject.SetActive(viewBlock.Visible);

            // The thumbnail is downloaded only when there is an id and the block is syncing to the
            // server. The method is async void, so the event raiser does not wait, and the popup
            // below appears only after the download finishes.
            if (viewBlock.ThumbnailId != null && viewBlock.SyncingToServer)
            {
                await AnnotationsBlocksActionsAPI.DownloadAndSetViewThumbnail(viewBlock);
            }


            // Accepting the popup ("Join") runs ZoomTo on this view. No action is passed for
            // Cancel. The window instance is discarded and not kept.
            if (viewBlock.ToBeSummoned)
                _ = new PopupFloatingWindow($"Summoned to view", $"You have been summoned to view {viewBlock.Name}. Do you want to join?",
                    acceptLabel: "Join", cancelLabel: "Cancel",
                    () => AnnotationsBlocksActionsAPI.ZoomTo(viewBlock));
        }

        public static void ApplyBlockChanges(AnnotationSketchBlock block)
        {
            ApplyBaseBlockChanges(block);
            // The GameObject name mirrors the block name, and its active flag mirrors IsActive.
            block.GameObject.name = block.Name;
            block.GameObject.SetActive(block.IsActive);
        }
        public static void ApplyBlockChanges(SurfacePoint surfacePoint)
        {
            var geomodel = surfacePoint.LinkedGeoModel;
            
            // Live Unity transforms are copied into the serializable state first, so the state
            // raised below already holds the moved point.
            geomodel.GeoModelState.UnityTransformsToSerializableObject();
            // The position is formatted with two decimals, for example "(1.20, 0.50, -3.00)". It
            // is recorded as a GeoModel change under the model's content id and name.
            var update = Update.CreateUpdateForState(UpdatesContentType.GeoModel, ActionType.Change,
                geomodel.MelveNexContentId, "SurfacePoint moved. " +
                                           $"Position:",
                surfacePoint.InputPoint.gempyLocalPositionGameObject.transform.position.ToString("F2"), null,
                geomodel.Name);

            geomodel.GeoModelState.TrySetUpdateBuffer(update);
            
            
            // Raising the event runs StateApplier.ApplyState for this GeoModelState, which queues
            // the state and recomputes the model when AutoUpdate is set.
            GeoModelState.OnStateChanged?.Invoke(geomodel.GeoModelState); 
        }

        public static async void ApplyBlockChanges(Orientation orientation)
        {
            var geomodel = orientation.LinkedGeoModel;
            
            geomodel.GeoModelState.UnityTransformsToSerializableObject();
            // The rotation quaternion is formatted the same way, giving four components with two
            // decimals each.
            var update = Update.CreateUpdateForState(UpdatesContentType.GeoModel, ActionType.Change,
                geomodel.MelveNexContentId, "Orientation changed. " +
                                           $"Rotation:",
                orientation.InputPoint.gempyLocalPositionGameObject.transform.rotation.ToString("F2"), null,
                geomodel.Name);

            geomodel.GeoModelState.TrySetUpdateBuffer(update);
            
            
            GeoModelState.OnStateChanged?.Invoke(geomodel.GeoModelState); 
        }
    }
}
