/*
 * Builds a flat grid mesh spanning 0 to 1 on x and y, and provides vertex-array helpers that move,
 * scale and measure axis-aligned bounds. Shift and Stretch return new arrays and leave their input
 * unchanged. The center and size helpers all derive from the six min and max functions, which scan
 * the whole array on every call.
 */
using System.Linq;
using UnityEngine;

namespace MelveNex.Core.Helpers
{
    public static class MeshUtilities
    {
        /// <summary>
        /// Both segment counts must be at least 1, since each divides 1f to get the grid spacing.
        /// </summary>
        public static Mesh CreateUnitMesh(int horizontalSegments, int verticalSegments = 1)
        {
            Mesh mesh = new Mesh();

            // A grid with a fixed size that has horizontalSegments * verticalSegments spaces 
            var vertices = new Vector3[(horizontalSegments+1) * (verticalSegments+1)];
            // Holds triangle indices, six per cell, later assigned to mesh.triangles.
            var uvs = new int[horizontalSegments * verticalSegments * 6];

            var unitHeight = 1f / horizontalSegments;
            var unitWidth = 1f / verticalSegments;

            // Assign values to the vertices which are set on the edges of each space.
            for (var i = 0; i <= verticalSegments; i++)
            {
                for (var j = 0; j <= horizontalSegments; j++)
                {
 
                    // Rows run along y and columns along x; with horizontalSegments 2 and
                    // verticalSegments 1, vertices 0, 1, 2 lie on y = 0 at x 0, 0.5, 1, and
                    // vertices 3, 4, 5 lie on y = 1.
                    int currentIndex = j + i * (horizontalSegments+1);

                    vertices[currentIndex] = new Vector3((float)j * unitHeight, (float)i * unitWidth, 0);

                }
            }

            // For each cell, create two triangles between its four corner vertices.
            for (var i = 0; i < verticalSegments; i++)
            {
                for (var j = 0; j < horizontalSegments; j++)
                {
                    int currentIndex = j + i * horizontalSegments;

                    // For the first cell of that 2 by 1 grid the indices are 0, 3, 1 and 1, 3, 4:
                    // two triangles wound the same way that share the diagonal from vertex 3 to
                    // vertex 1.
                    uvs[currentIndex * 6 + 0] = j + i * (horizontalSegments + 1);
                    uvs[currentIndex * 6 + 1] = j + (i + 1) * (horizontalSegments + 1);
                    uvs[currentIndex * 6 + 2] = j + 1 + i * (horizontalSegments + 1);
                    uvs[currentIndex * 6 + 3] = j + 1 + i * (horizontalSegments + 1);
                    uvs[currentIndex * 6 + 4] = j + (i + 1) * (horizontalSegments + 1);
                    uvs[currentIndex * 6 + 5] = j + 1 + (i + 1) * (horizontalSegments + 1);
                }
            }

            mesh.vertices = vertices;
            mesh.triangles = uvs;
            return mesh;
        }
        
        /// <summary>
        /// Adds the same offset to every vertex, so a shift of (1,0,0) moves (2,3,4) to (3,3,4).
        /// </summary>
        public static Vector3[] Shift(in Vector3[] vertices, in Vector3 shift)
        {
            var returnedVertices = new Vector3[vertices.Length];

            for (int i = 0; i < vertices.Length; i++)
            {
                returnedVertices[i] = vertices[i] + shift; 
            }

            return returnedVertices; 
        }
        
        public static Vector3[] Stretch(in Vector3[] vertices, in float width, in float height, in float depth)
        {
            var returnedVertices = new Vector3[vertices.Length];

            for (int i = 0; i < vertices.Length; i++)
            {
                // Each axis is multiplied separately, so Stretch with 2, 1, 1 doubles only x.
                returnedVertices[i].x = vertices[i].x * width;
                returnedVertices[i].y = vertices[i].y * height;
                returnedVertices[i].z = vertices[i].z * depth; 
            }
            
            return returnedVertices;
        }

        /// <summary>
        /// Returns the z of the first vertex lying at both the smallest x and the smallest y,
        /// within Mathf.Epsilon; if no vertex does, as with (0,1,2) and (1,0,3), FirstOrDefault
        /// gives 0.
        /// </summary>
        public static float ZAtMinXY(Vector3[] vertices) => 
            vertices.Where(vertex => Mathf.Abs(vertex.x - XMin(vertices)) <= Mathf.Epsilon).
                    Where(vertex => Mathf.Abs(vertex.y - YMin(vertices)) <= Mathf.Epsilon).
                            Select(vertex => vertex.z).FirstOrDefault();
            
        
        /// <summary>
        /// Midpoint of the bounding range, not the average of the vertices: x values 0, 0 and 4
        /// give 2.
        /// </summary>
        public static float XCenter(Vector3[] vertices) => (XMin(vertices) + XMax(vertices)) / 2f;
        
        public static float YCenter(Vector3[] vertices) => (YMin(vertices) + YMax(vertices)) / 2f;
        
        public static float ZCenter(Vector3[] vertices) => (ZMin(vertices) + ZMax(vertices)) / 2f;
            
        public static Vector3 Center(Vector3[] vertices) =>
            new Vector3(XCenter(vertices), YCenter(vertices), ZCenter(vertices));
        
        public static Vector3 Size(Vector3[] vertices) =>
            new Vector3(XMax(vertices) - XMin(vertices), YMax(vertices) - YMin(vertices), ZMax(vertices) - ZMin(vertices));
        
        public static float XMin(System.Collections.Generic.IEnumerable<Vector3> vertices) => 
            Mathf.Min(vertices.Select(vertex => vertex.x).ToArray());
        
        public static float YMin(System.Collections.Generic.IEnumerable<Vector3> vertices) => 
            Mathf.Min(vertices.Select(vertex => vertex.y).ToArray());
        
        public static float ZMin(System.Collections.Generic.IEnumerable<Vector3> vertices) => 
            Mathf.Min(vertices.Select(vertex => vertex.z).ToArray());
        
        public static float XMax(System.Collections.Generic.IEnumerable<Vector3> vertices) => 
            Mathf.Max(vertices.Select(vertex => vertex.x).ToArray());
        
        public static float YMax(System.Collections.Generic.IEnumerable<Vector3> vertices) => 
            Mathf.Max(vertices.Select(vertex => vertex.y).ToArray());
        
        public static float ZMax(System.Collections.Generic.IEnumerable<Vector3> vertices) => 
            Mathf.Max(vertices.Select(vertex => vertex.z).ToArray());
    }
    
}
