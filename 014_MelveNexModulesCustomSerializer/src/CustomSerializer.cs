/*
 * Packs control points into a binary stream of three 32-bit floats (x, y, z) per point, with no
 * header or count, and unpacks them again. The reader works out the point count from the stream
 * length.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace MelveNex.Modules.CustomSerializer
{
    public static class CustomSerializer
    {
        public static Stream SerializePolylineControlPointsToStream(Vector3[] controlPoints)
        {
            // Capacity is 12 bytes per point, so 3 points reserve 36 bytes.
            MemoryStream stream = new MemoryStream(12 * controlPoints.Length);
            // Passing true leaves the stream open after the writer is disposed, so it can still be
            // returned.
            using (var bw = new BinaryWriter(stream, Encoding.Default, true))
            {
                foreach (var controlPoint in controlPoints)
                {
                    bw.Write(controlPoint.x);
                    bw.Write(controlPoint.y);
                    bw.Write(controlPoint.z);
                }

                // Rewinding lets the caller read from byte 0 straight away.
                bw.Seek(0, SeekOrigin.Begin);
            }

            return stream;
        }

        public static List<Vector3> DeserializePolylineControlPointsFromStream(Stream polylineDataStream)
        {
            List<Vector3> controlPoints = new List<Vector3>();
            // Integer division drops leftover bytes, so a 40-byte stream gives 3 points.
            var controlPointNumber = polylineDataStream.Length / 12L;
            // Passing false means the caller's stream is closed along with the reader.
            using (var br = new BinaryReader(polylineDataStream, Encoding.Default, false))
            {
                for (var i = 0; i < controlPointNumber; i++)
                {
                    var x = br.ReadSingle();
                    var y = br.ReadSingle();
                    var z = br.ReadSingle();
                    controlPoints.Add(new Vector3(x, y, z));
                }
            }

            return controlPoints;
        }
    }
}
