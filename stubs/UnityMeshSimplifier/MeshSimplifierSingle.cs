// Stand-in for Whinarn's UnityMeshSimplifier data types as bundled under
// UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle (Internal:
// Vertex, Triangle, Ref, BorderVertex(Comparer); Math: Vector3d, SymmetricMatrix, MathHelper;
// Utility: ResizableArray<T>, UVChannels<T>): the plain data structures and the maths the
// simplifier jobs use (quadric error matrices, double-precision vectors, growable arrays).
using System;
using System.Collections.Generic;
using UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Math;

namespace UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle
{
    public static class Internal
    {
        public struct Vertex
        {
            public int index;
            public Vector3d p;
            public int tstart;
            public int tcount;
            public SymmetricMatrix q;
            public bool borderEdge;
            public bool uvSeamEdge;
            public bool uvFoldoverEdge;

            public Vertex(int index, Vector3d p)
            {
                this.index = index;
                this.p = p;
                tstart = 0;
                tcount = 0;
                q = new SymmetricMatrix();
                borderEdge = true;
                uvSeamEdge = false;
                uvFoldoverEdge = false;
            }
        }

        public struct Triangle
        {
            public int index;
            public int v0;
            public int v1;
            public int v2;
            public int subMeshIndex;
            public int va0;
            public int va1;
            public int va2;
            public double err0;
            public double err1;
            public double err2;
            public double err3;
            public bool deleted;
            public bool dirty;
            public Vector3d n;

            public Triangle(int index, int v0, int v1, int v2, int subMeshIndex)
            {
                this.index = index;
                this.v0 = v0;
                this.v1 = v1;
                this.v2 = v2;
                this.subMeshIndex = subMeshIndex;
                va0 = v0;
                va1 = v1;
                va2 = v2;
                err0 = err1 = err2 = err3 = 0;
                deleted = dirty = false;
                n = new Vector3d();
            }

            public int this[int index]
            {
                get => index == 0 ? v0 : index == 1 ? v1 : v2;
                set
                {
                    switch (index)
                    {
                        case 0: v0 = value; break;
                        case 1: v1 = value; break;
                        default: v2 = value; break;
                    }
                }
            }
        }

        public struct Ref
        {
            public int tid;
            public int tvertex;

            public void Set(int tid, int tvertex)
            {
                this.tid = tid;
                this.tvertex = tvertex;
            }
        }

        public struct BorderVertex
        {
            public int index;
            public int hash;

            public BorderVertex(int index, int hash)
            {
                this.index = index;
                this.hash = hash;
            }
        }

        public class BorderVertexComparer : IComparer<BorderVertex>
        {
            public static readonly BorderVertexComparer instance = new BorderVertexComparer();

            public int Compare(BorderVertex x, BorderVertex y) => x.hash.CompareTo(y.hash);
        }
    }
}

namespace UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Math
{
    public struct Vector3d
    {
        public double x;
        public double y;
        public double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double Magnitude => System.Math.Sqrt(x * x + y * y + z * z);

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3d operator *(Vector3d a, double d) => new Vector3d(a.x * d, a.y * d, a.z * d);
        public static Vector3d operator /(Vector3d a, double d) => new Vector3d(a.x / d, a.y / d, a.z / d);

        public void Normalize()
        {
            double m = Magnitude;
            if (m > double.Epsilon)
            {
                x /= m;
                y /= m;
                z /= m;
            }
            else
            {
                x = y = z = 0;
            }
        }

        public static double Dot(ref Vector3d a, ref Vector3d b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static void Cross(ref Vector3d a, ref Vector3d b, out Vector3d result)
        {
            result = new Vector3d(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }

    /// <summary>Symmetric 4x4 quadric stored as its 10 distinct entries.</summary>
    public struct SymmetricMatrix
    {
        public double m0, m1, m2, m3, m4, m5, m6, m7, m8, m9;

        public SymmetricMatrix(double m0, double m1, double m2, double m3, double m4, double m5, double m6, double m7, double m8, double m9)
        {
            this.m0 = m0; this.m1 = m1; this.m2 = m2; this.m3 = m3; this.m4 = m4;
            this.m5 = m5; this.m6 = m6; this.m7 = m7; this.m8 = m8; this.m9 = m9;
        }

        /// <summary>The quadric of the plane ax + by + cz + d = 0.</summary>
        public SymmetricMatrix(double a, double b, double c, double d)
        {
            m0 = a * a; m1 = a * b; m2 = a * c; m3 = a * d;
            m4 = b * b; m5 = b * c; m6 = b * d;
            m7 = c * c; m8 = c * d;
            m9 = d * d;
        }

        public double this[int index] => index switch
        {
            0 => m0, 1 => m1, 2 => m2, 3 => m3, 4 => m4,
            5 => m5, 6 => m6, 7 => m7, 8 => m8, 9 => m9,
            _ => throw new IndexOutOfRangeException()
        };

        public static SymmetricMatrix operator +(SymmetricMatrix a, SymmetricMatrix b) =>
            new SymmetricMatrix(a.m0 + b.m0, a.m1 + b.m1, a.m2 + b.m2, a.m3 + b.m3, a.m4 + b.m4,
                a.m5 + b.m5, a.m6 + b.m6, a.m7 + b.m7, a.m8 + b.m8, a.m9 + b.m9);

        /// <summary>Determinant of the 3x3 minor made of the given entries.</summary>
        public double Determinant(int a11, int a12, int a13, int a21, int a22, int a23, int a31, int a32, int a33)
        {
            return this[a11] * this[a22] * this[a33] + this[a13] * this[a21] * this[a32] + this[a12] * this[a23] * this[a31]
                   - this[a13] * this[a22] * this[a31] - this[a11] * this[a23] * this[a32] - this[a12] * this[a21] * this[a33];
        }

        public double Determinant1() => Determinant(0, 1, 2, 1, 4, 5, 2, 5, 7);
        public double Determinant2() => -Determinant(1, 2, 3, 4, 5, 6, 5, 7, 8);
        public double Determinant3() => Determinant(0, 2, 3, 1, 5, 6, 2, 7, 8);
        public double Determinant4() => -Determinant(0, 1, 3, 1, 4, 6, 2, 5, 8);
    }

    public static class MathHelper
    {
        public static double Min(double a, double b, double c) => System.Math.Min(System.Math.Min(a, b), c);

        public static double Clamp(double value, double min, double max) => value < min ? min : value > max ? max : value;
    }
}

namespace UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Utility
{
    /// <summary>An array that grows; Data is the backing array (possibly longer than Length).</summary>
    public class ResizableArray<T>
    {
        T[] _items;

        public int Length { get; private set; }
        public T[] Data => _items;

        public ResizableArray(int capacity = 0, int length = 0)
        {
            _items = new T[System.Math.Max(capacity, length)];
            Length = length;
        }

        public ResizableArray(T[] initialArray)
        {
            _items = (T[])initialArray.Clone();
            Length = initialArray.Length;
        }

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public void Resize(int length, bool trimExcess = false, bool clearMemory = false)
        {
            // Negative lengths are clamped to zero in this stub, while UnityMeshSimplifier's
            // ResizableArray throws ArgumentOutOfRangeException for them.
            if (length < 0)
                length = 0;
            if (length > _items.Length || (trimExcess && length != _items.Length))
                Array.Resize(ref _items, trimExcess ? length : System.Math.Max(length, _items.Length * 2));
            if (clearMemory && length < Length)
                Array.Clear(_items, length, Length - length);
            Length = length;
        }

        public void Add(T item)
        {
            if (Length >= _items.Length)
                Array.Resize(ref _items, System.Math.Max(4, _items.Length * 2));
            _items[Length++] = item;
        }

        public T[] ToArray()
        {
            var result = new T[Length];
            Array.Copy(_items, result, Length);
            return result;
        }
    }

    /// <summary>Per-vertex UVs for each UV channel (null where a channel is unused).</summary>
    public class UVChannels<TVec>
    {
        public const int ChannelCount = 8;

        readonly ResizableArray<TVec>[] _channels = new ResizableArray<TVec>[ChannelCount];

        public ResizableArray<TVec>[] Data => _channels;

        public ResizableArray<TVec> this[int index]
        {
            get => _channels[index];
            set => _channels[index] = value;
        }

        public void Resize(int capacity, bool trimExcess = false)
        {
            foreach (ResizableArray<TVec> channel in _channels)
                channel?.Resize(capacity, trimExcess);
        }
    }
}
