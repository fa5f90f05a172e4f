/*
 * Converts a parsed OBJ object builder into a list of WelveNix unstructured raw data, one entry
 * per material group when texture coordinates are used, or a single entry otherwise. Both paths
 * copy the builder's vertices, reorient them in place through
 * ObjToMelveNexUtils.ApplyStaticTransforms, and then wrap the vertices and index lists in
 * WelveNixMesh objects with a fresh header each.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.Data.WelveNix;
using UnityEngine;
using Dummiesman;

namespace MelveNex.Modules.TexturedMesh.ObjToMelveNex
{
    internal static class CreateMelveNexFromParsedObj
    {
        internal static List<WelveNixUnstructRawData> CreateWelveNixObjectWithTexture(OBJObjectBuilder objObjectBuilder, ImportObjParams importObjParams)
        {
            List<WelveNixUnstructRawData> rawDatas = new List<WelveNixUnstructRawData>();

            var vertices = objObjectBuilder._vertices.ToArray(); // Not null, because already checked := tested in OBJLoader.BuildGameObject
            var texCoords = objObjectBuilder._uvs.ToArray(); // Not null, because already checked := tested in OBJLoader.BuildGameObject
            var normals = objObjectBuilder._normals.ToArray();

            // The transform rewrites the array in place, so it must run before any mesh is built
            // from it; every material mesh below shares this same transformed array.
            ObjToMelveNexUtils.ApplyStaticTransforms(vertices, importObjParams.UpDirection, importObjParams.FlipX);

            var materialKeys = objObjectBuilder._materialIndices.Keys;
            var itemsMeshesl = materialKeys.Count;
            // Copying the keys into a list allows indexed access; the mesh order follows the key
            // enumeration order of _materialIndices.
            var matKeysMeshes = new List<string>(materialKeys);

            for (var j = 0; j < itemsMeshesl; j++)
            {
                var m = matKeysMeshes[j];
                // Only the connectivity differs per material, so each mesh holds the full vertex
                // and UV set but only its own material's faces.
                var connectivity = (objObjectBuilder._materialIndices[m]).ToArray(); // The order is given by Splitting the lines at whitespaces and iterating through them

                // The u and v arrays are filled the same way on every iteration, so every material
                // mesh gets identical per-vertex texture data.
                var uArray = new float[texCoords.Length];
                var vArray = new float[texCoords.Length];

                for (var i = 0; i < texCoords.Length; i++)
                {
                    uArray[i] = texCoords[i].x;
                    vArray[i] = texCoords[i].y;
                }


                // Texture coordinates travel as named per-vertex data arrays keyed "u" and "v",
                // indexed like the vertex array.
                var allVertDatasTexture = new SortedDictionary<string, float[]>
                {
                    { "u", uArray},
                    { "v", vArray},
                };

                var welveNixMesh = new WelveNixMesh(vertices, connectivity, null, allVertDatasTexture, false);

                var melveNexUnstructRawData = new WelveNixUnstructRawData(new WelveNixMeshHeader(), welveNixMesh);
                rawDatas.Add(melveNexUnstructRawData);
            }

            return rawDatas;
        }

        internal static List<WelveNixUnstructRawData> CreateWelveNixObjectWithoutTexture(OBJObjectBuilder objObjectBuilder, ImportObjParams importObjParams)
        {

            var vertices = objObjectBuilder._vertices.ToArray(); // Not null, because already checked := tested in OBJLoader.BuildGameObject 
            ObjToMelveNexUtils.ApplyStaticTransforms(vertices, importObjParams.UpDirection, importObjParams.FlipX);

            if (objObjectBuilder._currentIndexList != null)
            {
                Debug.LogWarning("No material found from the OBJ file. ");
            }

            // Every index from the current index list goes into one mesh, so the result always
            // holds exactly one entry.
            var connectivity = objObjectBuilder._currentIndexList.ToArray();
            var welveNixMesh = new WelveNixMesh(vertices, connectivity, null, null, false);
            var melveNexUnstructRawData = new WelveNixUnstructRawData(new WelveNixMeshHeader(), welveNixMesh);

            var rawDatas = new List<WelveNixUnstructRawData> { melveNexUnstructRawData };
            return rawDatas;
        }
    }
}
