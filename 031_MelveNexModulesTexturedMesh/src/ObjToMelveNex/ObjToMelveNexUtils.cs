/*
 * Helpers for the OBJ import. They pick a fallback object key, load texture files from disk into
 * keyed Texture2D objects, and reorient imported vertices for the chosen up axis and X mirroring.
 * ApplyStaticTransforms changes the caller's vertex array in place, which the mesh builders rely
 * on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.GlobalAppState;
using UnityEngine;

namespace MelveNex.Modules.TexturedMesh.ObjToMelveNex
{
    internal static class ObjToMelveNexUtils
    {

        /// <summary>
        /// The filter object may not have vertices.
        /// Return something like the first Object with vertices.
        /// </summary>
        /// <param name="builders">The OBJObjectBuilders as given in LoadOBJInto(string filepath)</param>
        /// <param name="objectKey">The key the user actually was interested in.</param>
        /// <returns></returns>
        internal static string BetterCandidateForObjectKey(Dictionary<string, Dummiesman.OBJObjectBuilder> builders, string objectKey)
        {
            // The incoming objectKey value is ignored and replaced by the first builder key whose
            // object has at least one vertex; First throws InvalidOperationException when no
            // builder has vertices.
            objectKey = builders.Keys.First(key => builders[key]._vertices.Count > 0);
            // A "default" pick gets its own warning and user message; any other key is reported to
            // the user as the replacement.
            if (objectKey == "default")
            {
                Debug.LogWarning("No object found in obj file");

                UserLog.AddMessage("No object found with vertices in obj file");
            }
            else
            {
                UserLog.AddMessage("No object found with Object key given file, using " + objectKey + " instead");
            }

            return objectKey;
        }

        /// <summary>
        /// Reads the textures at the given paths; paths that are null or not found are skipped.
        /// </summary>
        /// <param name="texturePath">May contains null values, which indicates nothing was set at this position.</param>
        /// <returns></returns>
        public static Dictionary<string, Texture2D> ReadTexturesManually(List<string> texturePath)
        {
            var textures = new Dictionary<string, Texture2D>();
            var i = 0;
            foreach (var path in texturePath)
            {
                if (path != null)
                {
                    if (File.Exists(path))
                    {
                        byte[] fileData = File.ReadAllBytes(path);
                        // The 1x1 size is only a placeholder, because LoadImage replaces the
                        // texture's size and pixels with the decoded image.
                        var tex = new Texture2D(1, 1);
                        if (!tex.LoadImage(fileData))
                        {
                            UserLog.AddMessage("Texture not loaded! Maximum Dimension must be below 16384px.");
                        }



                        // The counter only advances for files that exist, so keys stay gapless but
                        // need not match input positions: for [null, "a.png", missing, "b.png"]
                        // the results are texture0 for a.png and texture1 for b.png.
                        var generatedKey = $"texture{i}";
                        // The texture is stored even when LoadImage failed, so a key can point to
                        // the unloaded placeholder.
                        textures[generatedKey] = tex;
                        i++;
                    }
                    else
                    {
                        Debug.LogWarning("Given path not found: " + path);
                    }
                }
            }
            return textures;
        }

        internal static void ApplyStaticTransforms(Vector3[] vertex, ImportObjParams.UpDirectionEnum upDirection, bool flipX)
        {
            // Matrix4x4 takes columns, so the Z matrix maps (x, y, z) to (x, z, y), swapping the Y
            // and Z axes, and flipX also negates X: (1, 2, 3) becomes (1, 3, 2), or (-1, 3, 2)
            // when mirrored.
            Matrix4x4 matrix4X4 = upDirection switch
            {
                ImportObjParams.UpDirectionEnum.Y => flipX ?
                    new Matrix4x4(new Vector4(-1, 0, 0, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 0, 0, 1))
                    : Matrix4x4.identity,
                ImportObjParams.UpDirectionEnum.Z => flipX ?
                    new Matrix4x4(new Vector4(-1, 0, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 0, 1))
                    : new Matrix4x4(new Vector4(1, 0, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 0, 1)),
                _ => Matrix4x4.identity,
            };

            // With no reorientation and no mirroring, the vertices are returned untouched, which
            // avoids a pointless pass over the array.
            if (matrix4X4 == Matrix4x4.identity)
            {
                return;
            }

            for (var i = 0; i < vertex.Length; i++)
            {
                vertex[i] = matrix4X4.MultiplyPoint3x4(vertex[i]);

            }
        }
    }
}
