/*
 * Builds the scene objects for sketch blocks and their polylines and converts polylines to and
 * from a WelveNix mesh. The static constructor hides the shared pen and loads the polyline prefab.
 * SpawnSketch places a sketch object on the annotated content. SpawnPolyline then creates each
 * polyline object under that sketch, binds a PolylineHelper, and registers the tube for
 * highlighting and zoom; Erase undoes that for one polyline. Export packs every polyline into one
 * vertex list tagged with polyline ids, and import splits the vertices back out by those ids.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Annotations.Sketching.GameObjects;
using UnityEngine;

namespace MelveNex.Modules.Annotations.Sketching
{
    public static class SketchingModule
    {
        public static GameObject PenGameObject => SketchPenHelper.Instance.gameObject;
        private static Core.Data.Settings.ColorTheme ColorTheme => Core.GlobalAppState.GlobalSettingsState.AppliedInstance.VisualTheme.ColorTheme.Value;
        
        private static readonly GameObject PolylinePrefab;
        
        static SketchingModule()
        {
            // Reads SketchPenHelper.Instance, so the pen is looked up the first time this class is
            // used.
            PenGameObject.SetActive(false);
            PolylinePrefab = MelveNexLoader.Addressable<GameObject>
                ("Assets/MelveNex/Modules/Annotations/Sketching/GameObjects/Polyline.prefab");
        }
        
        public static void SpawnSketch(AnnotationSketchBlock sketch)
        {
            // Instantiate the prefab and set the parent to the annotated content.
            var annotationGameObject = sketch.Annotation.AnnotatedContent.GameObject;
            sketch.GameObject = Object.Instantiate(AnnotationBlocksSpawning.SketchPrefab, annotationGameObject.transform);
            
            sketch.GameObject.name = $"SketchBlock-{sketch.Name}";
            sketch.WorldInteractable = sketch.GameObject.GetComponent<Core.Data.MelveNexWorldInteractableData>();
            
            // With the local transform reset, sketch coordinates equal the annotated content's
            // local coordinates.
            sketch.GameObject.transform.localPosition = Vector3.zero;
            sketch.GameObject.transform.localRotation = Quaternion.identity;
            sketch.GameObject.transform.localScale = Vector3.one;
            
            // The pen colour is the opposite of the theme: a light theme gives a black pen,
            // otherwise white.
            sketch.PenColor = ColorTheme == Core.Data.Settings.ColorTheme.Light? Color.black : Color.white;
            
            Debug.Log("Spawned sketch " + sketch.Name + "as child of content " + sketch.Annotation.AnnotatedContent.Name);
        }

        public static Vector3 WorldToSketchPosition(Vector3 worldPosition, AnnotationSketchBlock sketch)
            => sketch.GameObject.transform.InverseTransformPoint(worldPosition);

        public static void SpawnPolyline(SketchPolyline polyline, AnnotationSketchBlock sketch)
        {
            CreatePolylineGameObject(polyline);
            
            // Resetting the local transform after parenting makes the polyline's points
            // sketch-local.
            polyline.GameObject.transform.SetParent(sketch.GameObject.transform);
            polyline.GameObject.transform.localPosition = Vector3.zero;
            polyline.GameObject.transform.localRotation = Quaternion.identity;
            polyline.GameObject.transform.localScale = Vector3.one;
            
            polyline.Sketch = sketch;
            // The flag must be set before the event is raised, because the helper's handler
            // ignores unspawned polylines; raising the event by hand pushes the current points
            // into the renderers.
            polyline.IsSpawned = true;
            polyline.ControlPoints.OnValuesChanged();
            
            // Lets the sketch's interactable highlight the new tube and zoom to it.
            sketch.WorldInteractable.renderersToHighlight.Add(polyline.TubeMeshRenderer);
            sketch.WorldInteractable.zoomTargets.Add(polyline.TubeMeshCollider.gameObject);
            
            return;

            void CreatePolylineGameObject(SketchPolyline polyline)
            {
                polyline.GameObject = Object.Instantiate(PolylinePrefab);
                polyline.GameObject.name = "Polyline " + polyline.Id;
                
                var polylineHelper = polyline.GameObject.GetComponent<PolylineHelper>();
                // Setting Polyline subscribes the helper to the control-point event before the
                // component references below are filled in.
                polylineHelper.Polyline = polyline;
                
                polyline.WorldInteractableData = polylineHelper.tubeRenderer.GetComponent<Core.Data.MelveNexWorldInteractableData>();
                polyline.TubeMeshCollider = polylineHelper.tubeRenderer.GetComponent<MeshCollider>();
                polyline.TubeMeshFilter = polylineHelper.tubeRenderer.GetComponent<MeshFilter>();
                polyline.TubeMeshRenderer = polylineHelper.tubeRenderer.GetComponent<MeshRenderer>();
            }
        }

        public static void Erase(SketchPolyline polyline)
        {
            // Cleared first so the helper's handler ignores later point changes; Object.Destroy is
            // deferred until after the current update loop, while the control points are emptied
            // now.
            polyline.IsSpawned = false;
            
            polyline.WorldInteractableData.selectionEnabled = false;
            Object.Destroy(polyline.GameObject);
            
            polyline.ControlPoints.Clear();
            polyline.Sketch.NotifyBlockValuesChanged();
        }

        public static WelveNixUnstructRawData GetWelveNixUnstructuredFromPolylines(
            AnnotationSketchBlock sketch)
        {
            WelveNixMesh Mesh(IEnumerable<SketchPolyline> polylines)
            {
                var vertices = new List<Vector3>();
                var cells = new List<int>();
                var p = new List<float>(); // Polyline ids

                // Iterate over each polyline and populate the lists
                int vertexIndexOffset = 0;
                foreach (var polyline in polylines)
                {
                    // Polylines are laid end to end: ids 3 (three points) and 7 (two points) give
                    // five vertices, cells [0,1, 1,2, 3,4] and p [3,3,3,7,7]. Only consecutive
                    // points within one polyline are joined, and a single-point polyline adds a
                    // vertex but no cell.
                    var controlPoints = polyline.ControlPoints.ToList();
                    vertices.AddRange(controlPoints);

                    for (var vi = 0; vi < controlPoints.Count; vi++)
                    {
                        p.Add(polyline.Id);
                        // Indicate shape of segment
                        if (vi < controlPoints.Count - 1) // Last vertex does not have a neighbour to the right
                        {
                            cells.Add(vertexIndexOffset);
                            cells.Add(vertexIndexOffset + 1);
                        }

                        vertexIndexOffset++;
                    }
                }

                var verticesArray = vertices.ToArray();
                var cellsArray = cells.ToArray();

                var vertexAttributes = new System.Collections.Generic.SortedDictionary<string, float[]>();
                vertexAttributes.Add("p", p.ToArray());

                return new WelveNixMesh(verticesArray, cellsArray, vertexAttributes: vertexAttributes);
            }

            var mesh = Mesh(sketch.Polylines);

            var header = new WelveNixMeshHeader();
            // All segment indices go in one row, so the example above gives VertexShape [5,3],
            // CellShape [1,6] and VertexAttrShape [5,1].
            header.VertexShape = new int[]{mesh.Vertices.Length,3};
            header.CellShape = new int[]{1,mesh.Cells.Length};
            header.VertexAttrShape = new int[]{mesh.Vertices.Length, 1};
            header.VertexAttrNames = new string[]{"p"};
            
            return new WelveNixUnstructRawData(header, mesh);
        }
        
        public static void SetAllPolylinePointsFromWelveNixMesh(AnnotationSketchBlock sketch, WelveNixMesh mesh)
        {
            foreach (var polyline in sketch.Polylines)
            {
                // Keeps the mesh's vertex order and ignores its cells. The float id is cast to int
                // before comparing, and vertices whose id matches no polyline are dropped. A
                // polyline with no matching vertices ends up empty, and every vertex is scanned
                // once per polyline.
                var pointsInThisPolyline = 
                    mesh.Vertices
                        .Where((_, i) => (int)mesh.VertexAttributes["p"][i] == polyline.Id)
                        .ToList();
                
                polyline.ControlPoints.Clear();
                polyline.ControlPoints.AddRange(pointsInThisPolyline);    
            }
        }
    }
}
