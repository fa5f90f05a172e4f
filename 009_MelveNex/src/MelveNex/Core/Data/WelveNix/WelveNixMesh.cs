using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelveNex.Core.Data.Modifiers;
using UnityEngine;

namespace MelveNex.Core.Data.WelveNix
{
    /// <summary>
    /// An unstructured WelveNix mesh: vertices, cell indices and named per-vertex and per-cell
    /// float attributes. The .le body stores, as 4-byte values in platform byte order, the
    /// vertices (x, y, z each), the cell indices, then each vertex attribute and each cell
    /// attribute in the order the header names them.
    /// </summary>
    public class WelveNixMesh
    {
        public readonly Vector3[] Vertices;
        public readonly int[] Cells;
        public readonly SortedDictionary<string, float[]> VertexAttributes;
        public readonly SortedDictionary<string, float[]> CellAttributes;

        /// <summary>
        /// Set for meshes whose cells are a run of connected points (well tubes) rather than faces.
        /// </summary>
        public readonly bool IsPolyline;

        /// <summary>
        /// The space scaling the vertices are placed with; null keeps them as they are.
        /// </summary>
        public ScalingParam ScalingParam;

        /// <summary>The vertices in data (real world) coordinates.</summary>
        public Vector3[] VerticesWorld => Vertices;

        /// <summary>The vertices in the scene's scaled frame.</summary>
        public Vector3[] VerticesGame =>
            ScalingParam == null ? Vertices : Vertices.Select(ScalingParam.ScaleAndShift).ToArray();

        public WelveNixMesh(Vector3[] vertices, int[] cells, SortedDictionary<string, float[]> cellAttributes = null,
            SortedDictionary<string, float[]> vertexAttributes = null, bool isPolyline = false)
        {
            Vertices = vertices ?? Array.Empty<Vector3>();
            Cells = cells ?? Array.Empty<int>();
            CellAttributes = cellAttributes ?? new SortedDictionary<string, float[]>();
            VertexAttributes = vertexAttributes ?? new SortedDictionary<string, float[]>();
            IsPolyline = isPolyline;
        }

        /// <summary>
        /// Reads a .le body laid out as the header describes.
        /// </summary>
        public WelveNixMesh(WelveNixMeshHeader header, byte[] bytes)
        {
            if (header == null)
            {
                throw new ArgumentNullException(nameof(header));
            }
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            int vertexCount = Dim(header.VertexShape, 0);
            int cellCount = Dim(header.CellShape, 0) * Math.Max(1, Dim(header.CellShape, 1));
            string[] vertexNames = header.VertexAttrNames ?? Array.Empty<string>();
            string[] cellNames = header.CellAttrNames ?? Array.Empty<string>();
            int cellAttrLength = Dim(header.CellAttrShape, 0);

            long needed = 4L * (vertexCount * 3L + cellCount + (long)vertexNames.Length * vertexCount +
                                (long)cellNames.Length * cellAttrLength);
            if (needed > bytes.Length)
            {
                throw new ArgumentException($"Mesh header shapes need {needed} bytes, the body has {bytes.Length}", nameof(bytes));
            }

            int offset = 0;
            Vertices = new Vector3[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                Vertices[i] = new Vector3(ReadFloat(bytes, ref offset), ReadFloat(bytes, ref offset), ReadFloat(bytes, ref offset));
            }

            Cells = new int[cellCount];
            for (int i = 0; i < cellCount; i++)
            {
                Cells[i] = BitConverter.ToInt32(bytes, offset);
                offset += 4;
            }

            VertexAttributes = new SortedDictionary<string, float[]>();
            foreach (string name in vertexNames)
            {
                VertexAttributes[name] = ReadFloats(bytes, ref offset, vertexCount);
            }

            CellAttributes = new SortedDictionary<string, float[]>();
            foreach (string name in cellNames)
            {
                CellAttributes[name] = ReadFloats(bytes, ref offset, cellAttrLength);
            }
        }

        /// <summary>
        /// Writes the .le body and fills the header's shapes and attribute names to match it, so
        /// the header can be uploaded next to the body.
        /// </summary>
        public byte[] Serialize(WelveNixMeshHeader header)
        {
            string[] vertexNames = VertexAttributes.Keys.ToArray();
            string[] cellNames = CellAttributes.Keys.ToArray();
            int cellAttrLength = cellNames.Length == 0 ? 0 : CellAttributes[cellNames[0]].Length;

            if (header != null)
            {
                header.VertexShape = new[] { Vertices.Length, 3 };
                if (header.CellShape == null || header.CellShape.Length < 2 ||
                    header.CellShape[0] * header.CellShape[1] != Cells.Length)
                {
                    header.CellShape = new[] { 1, Cells.Length };
                }
                header.VertexAttrShape = new[] { Vertices.Length, vertexNames.Length };
                header.VertexAttrNames = vertexNames;
                header.CellAttrShape = new[] { cellAttrLength, cellNames.Length };
                header.CellAttrNames = cellNames;
            }

            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
            foreach (Vector3 v in Vertices)
            {
                writer.Write(v.x);
                writer.Write(v.y);
                writer.Write(v.z);
            }
            foreach (int c in Cells)
            {
                writer.Write(c);
            }
            foreach (string name in vertexNames)
            {
                WriteFloats(writer, VertexAttributes[name], Vertices.Length);
            }
            foreach (string name in cellNames)
            {
                WriteFloats(writer, CellAttributes[name], cellAttrLength);
            }
            writer.Flush();
            return stream.ToArray();
        }

        private static int Dim(int[] shape, int index) => shape != null && shape.Length > index ? Math.Max(0, shape[index]) : 0;

        private static float ReadFloat(byte[] bytes, ref int offset)
        {
            float value = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            return value;
        }

        private static float[] ReadFloats(byte[] bytes, ref int offset, int count)
        {
            var values = new float[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = ReadFloat(bytes, ref offset);
            }
            return values;
        }

        /// <summary>
        /// Writes exactly count values, padding a short attribute with NaN.
        /// </summary>
        private static void WriteFloats(BinaryWriter writer, float[] values, int count)
        {
            for (int i = 0; i < count; i++)
            {
                writer.Write(values != null && i < values.Length ? values[i] : float.NaN);
            }
        }
    }
}
