/*
 * Reduces a sampled 3D path to fewer points. The first and last points are always kept. A section
 * is split at its farthest interior point whenever that point lies more than epsilon from the
 * segment joining the section's ends, and each half is then processed the same way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.Modules.Annotations.Sketching
{
    public static class PathSimplification
    {
        /// <summary>
        /// Simplifies the path using the Ramer-Douglas-Peucker algorithm.
        /// </summary>
        public static List<Vector3> RamerDouglasPeucker(List<Vector3> points, float epsilon)
        {
            // In these cases the same list instance is returned, not a copy.
            if (points == null || points.Count < 3 || epsilon <= 0f)
            {
                // Nothing to simplify
                return points;
            }

            int firstIndex = 0;
            int lastIndex = points.Count - 1;
            var indicesToKeep = new List<int> { firstIndex, lastIndex };

            SimplifySection(points, firstIndex, lastIndex, epsilon, indicesToKeep);
            
            // Recursion adds indices out of path order, so sorting restores it; each interior
            // index is added at most once because neighbouring sections share only their end
            // indices.
            indicesToKeep.Sort();
            var simplifiedPoints = new List<Vector3>();
            foreach (int index in indicesToKeep)
            {
                simplifiedPoints.Add(points[index]);
            }
            return simplifiedPoints;
        }

        private static void SimplifySection(
            List<Vector3> points, int first, int last, float epsilon, List<int> indicesToKeep)
        {
            float maxDistance = 0f;
            int indexFarthest = -1;

            for (int i = first + 1; i < last; i++)
            {
                float distance = PointLineDistance(points[i], points[first], points[last]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = i;
                }
            }

            // The test is strictly greater, so a point exactly epsilon away is dropped; with no
            // interior points maxDistance stays 0 and the section ends here.
            if (maxDistance > epsilon)
            {
                indicesToKeep.Add(indexFarthest);
                // Recursively simplify left part
                SimplifySection(points, first, indexFarthest, epsilon, indicesToKeep);
                // Recursively simplify right part
                SimplifySection(points, indexFarthest, last, epsilon, indicesToKeep);
            }
        }

        private static float PointLineDistance(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
        {
            // 3D distance from point to a line segment
            Vector3 line = lineEnd - lineStart;
            float sqrLineLength = line.sqrMagnitude;
            if (sqrLineLength == 0f)
            {
                return Vector3.Distance(point, lineStart);
            }
            // t is the position of the projection along the segment, clamped to its ends. For a
            // segment from (0,0,0) to (2,0,0), the point (1,1,0) gives t 0.5 and a distance of 1,
            // while (3,1,0) clamps to t 1 and gives about 1.414.
            float t = Vector3.Dot(point - lineStart, line) / sqrLineLength;
            t = Mathf.Clamp01(t);
            Vector3 projection = lineStart + t * line;
            return Vector3.Distance(point, projection);
        }
    }
}
