using UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Math;
using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Internal;

namespace Plugins.leHighPerformanceMeshSimplifier
{
    /// <summary>
    /// Quadric error maths shared by the simplifier jobs.
    /// </summary>
    internal static class MSHPUtils
    {
        /// <summary>
        /// Below this the 3x3 part of the summed quadric counts as singular (a flat or straight
        /// neighbourhood) and the best of the end points and the midpoint is taken instead.
        /// </summary>
        private const double DeterminantEpsilon = 1e-12;

        /// <summary>
        /// Error of collapsing the edge v0-v1 into one vertex, and where that vertex goes. The
        /// position minimises the summed quadric of both ends; a border edge keeps one of its own
        /// points (or their midpoint) so the outline does not move. With
        /// preserveSurfaceCurvature the squared edge length is added, so long edges, which bend
        /// the surface most when collapsed, go last.
        /// </summary>
        internal static (double error, Vector3d position) CalculateErrorOptimal(Vertex v0, Vertex v1, bool preserveSurfaceCurvature)
        {
            SymmetricMatrix q = v0.q + v1.q;
            bool borderEdge = v0.borderEdge && v1.borderEdge;

            double curvatureError = 0;
            if (preserveSurfaceCurvature)
            {
                Vector3d edge = v1.p - v0.p;
                curvatureError = Vector3d.Dot(ref edge, ref edge);
            }

            // A p = -b, with A the upper-left 3x3 of the quadric and b its last column.
            double det = Determinant(q.m0, q.m1, q.m2, q.m1, q.m4, q.m5, q.m2, q.m5, q.m7);
            if (!borderEdge && System.Math.Abs(det) > DeterminantEpsilon)
            {
                double x = Determinant(-q.m3, q.m1, q.m2, -q.m6, q.m4, q.m5, -q.m8, q.m5, q.m7) / det;
                double y = Determinant(q.m0, -q.m3, q.m2, q.m1, -q.m6, q.m5, q.m2, -q.m8, q.m7) / det;
                double z = Determinant(q.m0, q.m1, -q.m3, q.m1, q.m4, -q.m6, q.m2, q.m5, -q.m8) / det;
                var optimal = new Vector3d(x, y, z);
                return (VertexError(q, optimal) + curvatureError, optimal);
            }

            Vector3d p1 = v0.p;
            Vector3d p2 = v1.p;
            Vector3d p3 = (p1 + p2) * 0.5;
            double error1 = VertexError(q, p1);
            double error2 = VertexError(q, p2);
            double error3 = VertexError(q, p3);

            if (error1 <= error2 && error1 <= error3)
            {
                return (error1 + curvatureError, p1);
            }

            if (error2 <= error3)
            {
                return (error2 + curvatureError, p2);
            }

            return (error3 + curvatureError, p3);
        }

        /// <summary>
        /// Sum of squared distances from p to the planes gathered in q, i.e. [p 1] q [p 1]^T.
        /// </summary>
        internal static double VertexError(SymmetricMatrix q, Vector3d p)
        {
            double x = p.x;
            double y = p.y;
            double z = p.z;
            return q.m0 * x * x + 2 * q.m1 * x * y + 2 * q.m2 * x * z + 2 * q.m3 * x
                   + q.m4 * y * y + 2 * q.m5 * y * z + 2 * q.m6 * y
                   + q.m7 * z * z + 2 * q.m8 * z
                   + q.m9;
        }

        private static double Determinant(double a11, double a12, double a13, double a21, double a22, double a23, double a31, double a32, double a33)
        {
            return a11 * (a22 * a33 - a23 * a32)
                   - a12 * (a21 * a33 - a23 * a31)
                   + a13 * (a21 * a32 - a22 * a31);
        }
    }
}
