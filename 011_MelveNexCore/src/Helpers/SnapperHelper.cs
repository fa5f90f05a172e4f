/*
 * Finds the point of a mesh, well or volume nearest to a GameObject's position and returns that
 * point with its index. The mesh and well overloads pass their point arrays to
 * FindClosestPointInArray, which by default moves each point through the attractor's transform
 * before measuring. The volume overload snaps each axis on its own against axis coordinate arrays,
 * without that transform, and folds the three per-axis indices into one flattened index.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using UnityEngine;

namespace MelveNex.Core.Helpers
{
    public static class SnapperHelper
    {

        public static (Vector3 position, int usedIndex) FindClosestDataPoint(GameObject attractedGO, MelveNexStaticMeshData attractor)
        {
            // Mesh vertices are in the attractor's local space; TransformPoint in the search lets
            // them be compared with the world position of the attracted object.
            var attractorMeshVertices = attractor.UnityMesh.vertices;
            var attractingGameObject = attractor.GameObject;
            return FindClosestPointInArray(attractedGO.transform.position, attractorMeshVertices, attractingGameObject);
        }

        public static (Vector3 position, int usedIndex) FindClosestDataPoint(GameObject attractedGO, MelveNexWell attractor)
        {
            var attractorMeshVertices = attractor.WellPointsWorld;
            var attractingGameObject = attractor.GameObject;
            return FindClosestPointInArray(attractedGO.transform.position, attractorMeshVertices, attractingGameObject);
        }
        
        public static (Vector3 position, int usedIndex) FindClosestDataPoint(GameObject attractedGO, MelveNexVolume attractor)
        {
            // Called before the axis arrays are read below.
            attractor.UpdateAxisCoordinates();
            
            var attractingGameObject = attractor.GameObject;
            var attractedPoint = attractedGO.transform.position;
            

            /////////////////////////////// Get the Closest Point from the X Axis

            var attractedPointInX = new Vector3(attractedPoint.x, 0, 0);
            // The target is reduced to its x component, so each entry of AxisXCoord is measured
            // against (x, 0, 0).
            var attractorMeshVerticesInX = attractor.AxisXCoord;
            var closestPointInX = FindClosestPointInArray(
                attractedPointInX, 
                attractorMeshVerticesInX, 
                attractingGameObject, 
                applyHierarchyTransforms: false);
           
            var xPosition = closestPointInX.position;
            var xSlice = closestPointInX.usedIndex;
            
            /////////////////////////////// Get the Closest Point from the Y Axis
            var attractedPointInY = new Vector3(0, attractedPoint.y, 0);
            var attractorMeshVerticesInY = attractor.AxisYCoord;
            var closestPointInY = FindClosestPointInArray(
                attractedPointInY, 
                attractorMeshVerticesInY, 
                attractingGameObject, 
                applyHierarchyTransforms: false);
           
            var yPosition = closestPointInY.position;
            var ySlice = closestPointInY.usedIndex;
            
            /////////////////////////////// Get the Closest Point from the Z Axis
            var attractedPointInZ = new Vector3(0, 0, attractedPoint.z);
            var attractorMeshVerticesInZ = attractor.AxisZCoord;
            var closestPointInZ = FindClosestPointInArray(
                attractedPointInZ, 
                attractorMeshVerticesInZ, 
                attractingGameObject, 
                applyHierarchyTransforms: false);
           
            var zPosition = closestPointInZ.position;
            var zSlice = closestPointInZ.usedIndex;
            
            // The three matched entries are added component by component to form the snapped
            // position.
            var returnedSnappedPosition = xPosition + yPosition + zPosition;

            int nX = attractor.DataShape[0];
            int nY = attractor.DataShape[1];

            // Index into a flattened grid with x varying fastest: nX 4, nY 3 and slices 1, 2, 1
            // give 1 + 2 * 4 + 1 * 12 = 21.
            var returnedSliceIndex = xSlice +  ySlice * nX + zSlice * nX * nY;

            return (returnedSnappedPosition, returnedSliceIndex);
        }

        
        /// <summary>
        /// Linear scan over every point; the strict comparison keeps the first of equally close
        /// points, and an empty array yields the zero vector with index 0.
        /// </summary>
        private static (Vector3 position, int usedIndex) FindClosestPointInArray(
            Vector3 attractedPoint, 
            Vector3[] vertices,
            GameObject attractorGameObject,
            bool applyHierarchyTransforms = true)
        {
            var minPosition = new Vector3();
            float minDistance = float.MaxValue;
            int usedIndex = 0;
            
            for (int i = 0; i < vertices.Length; i++)
            {
                var candidatePosition = applyHierarchyTransforms 
                    ? attractorGameObject.transform.TransformPoint(vertices[i]) 
                    : vertices[i];

                float distance = Vector3.Distance(attractedPoint, candidatePosition);

                // Written as a negated check, so a NaN distance, which fails every comparison, is
                // skipped.
                if (!(distance < minDistance)) continue;

                minDistance = distance;
                usedIndex = i;
                minPosition = candidatePosition;
            }

            return (minPosition, usedIndex);
        }
    }
}
