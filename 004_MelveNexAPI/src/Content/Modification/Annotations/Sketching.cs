using System.Threading.Tasks;
using MelveNex.API.Content.Allocation.Annotations;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.Data.UploadingSchemas;
using MelveNex.Modules.Annotations.Sketching;
using MelveNex.Modules.WelveNixClient;
using Plugins.elleLin.API;
using UnityEngine;

namespace MelveNex.API.Content.Modification.Annotations
{
    /// <summary>
    /// Sketching tools and utility functions for use in annotations
    /// </summary>
    public static class Sketching
    {
        /// <summary>
        /// Gets game object responsible for drawing lines
        /// </summary>
        public static GameObject PenGameObject => SketchingModule.PenGameObject;

        /// <summary>
        /// The input the pen takes its points from; the inspector's switch starts on the cursor.
        /// </summary>
        public static SketchingPointSource PointSource { get; private set; } = SketchingPointSource.Cursor;

        public static void SetPointSource(SketchingPointSource pointSource) => PointSource = pointSource;

        public static void TogglePointSource() => SetPointSource(PointSource == SketchingPointSource.Cursor
            ? SketchingPointSource.Controller
            : SketchingPointSource.Cursor);

        /// <summary>
        /// Erases every stroke of the sketch, as the eraser does one stroke; the strokes stay in the
        /// list without points. Then pushes the empty sketch and/or tells the other players.
        /// </summary>
        public static async Task ClearSketch(AnnotationSketchBlock sketch, bool serverSync, bool multiplayerSync)
        {
            if (sketch == null)
            {
                return;
            }

            foreach (SketchPolyline polyline in sketch.Polylines)
            {
                if (polyline.IsSpawned)
                {
                    SketchingModule.Erase(polyline);
                }
                else
                {
                    polyline.ControlPoints.Clear();
                }
            }
            sketch.NotifyBlockValuesChanged();

            if (multiplayerSync && sketch.GameObject != null &&
                sketch.GameObject.GetComponent<SketchWatcherComponent>() is { } watcher)
            {
                watcher.TriggerClearSketchOnEveryone();
            }

            if (serverSync)
            {
                await PushPolylines(sketch);
            }
        }

        /// <summary>
        /// Use if there are multiple pointers (like in XR Simulator), this returns the position for the pen point source
        /// </summary>
        /// <returns></returns>
        public static Vector3 GetWorldPositionOfPointSource()
        {
            // With several pointers, gives the position of the source the pen draws from.
            return TrackingAPI.GetWorldPositionOfSketchingPointSource();
        }

        /// <summary>
        /// Converts a world position to a position on the sketch
        /// </summary>
        /// <param name="worldPosition"></param>
        /// <param name="sketch"></param>
        /// <returns></returns>
        public static Vector3 WorldToSketchPosition(
            Vector3 worldPosition, AnnotationSketchBlock sketch)
        {
            return SketchingModule.WorldToSketchPosition(worldPosition, sketch);
        }

        /// <summary>
        /// Creates a sketch polyline using sketch data (must be a part of a sketch)
        /// </summary>
        /// <param name="sketch"></param>
        /// <returns></returns>
        public static SketchPolyline CreatePolyline(AnnotationSketchBlock sketch)
        {
            // The new index is the current polyline count, and pen width is divided by the
            // sketch's x scale so lines look the same size at any scale. For example, pen size
            // 0.02 at scale 2 gives 0.01.
            var newClientPolyline = new SketchPolyline(
                sketch.Polylines.Count,
                sketch.PenSize / sketch.GameObject.transform.lossyScale.x,
                sketch.PenColor);
            // Spawned before it is added to the list, so it already exists when the list is read.
            SketchingModule.SpawnPolyline(newClientPolyline, sketch);
            sketch.Polylines.Add(newClientPolyline);
            Debug.Log("Created polyline with Guid" + newClientPolyline.Id);
            return newClientPolyline;
        }

        /// <summary>
        /// Simplifies a series of points using the RDP algorithm, epsilon determines the intensity of it
        /// </summary>
        /// <param name="points"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<Vector3> SimplifyPath(System.Collections.Generic.List<Vector3> points, float epsilon)
        {
            // Larger epsilon drops more points; a point is kept only if it lies further than
            // epsilon from the simplified line.
            return PathSimplification.RamerDouglasPeucker(points, epsilon);
        }

        /// <summary>
        /// Pushes sketch to the server using the BlobFileName of the sketch
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        internal static async Task PushPolylines(AnnotationSketchBlock block)
        {
            try
            {
                // The polylines are packed into a single unstructured mesh stored at the block's
                // blob path.
                var le = SketchingModule.GetWelveNixUnstructuredFromPolylines(block);
                await WelveNixClientInterface.PushWelveNixUnstructFilesToBlob(le, block.MeshBlobPathWithoutExtension,
                    new UploadLEParams(block.SpaceId));
            }
            catch (System.Exception e)
            {
                // Push failures are only logged, so awaiting callers always see success.
                Debug.LogException(e);
            }
        }
        
        internal static async Task PullAndSpawnAllPolylines(AnnotationSketchBlock sketchBlock)
        {
            var welveNix = await WelveNixClientInterface.GetUnstructuredMesh(
                sketchBlock.SpaceId, sketchBlock.MeshBlobPathWithoutExtension
            );
            SketchingModule.SetAllPolylinePointsFromWelveNixMesh(sketchBlock, welveNix.Mesh);
            // Only unspawned polylines are spawned, so pulling again does not duplicate lines
            // already shown.
            var polylinesToSpawn = sketchBlock.Polylines.FindAll(polyline => !polyline.IsSpawned);
            foreach (SketchPolyline sketchPolyline in polylinesToSpawn)
            {
                // Polylines without points are skipped and stay unspawned.
                if (sketchPolyline.ControlPoints.Count == 0)
                {
                    continue;
                }
                SketchingModule.SpawnPolyline(sketchPolyline, sketchBlock);
            }
        }
    }
}
