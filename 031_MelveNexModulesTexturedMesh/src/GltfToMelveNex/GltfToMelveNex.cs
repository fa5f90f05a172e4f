/*
 * Loads a glTF file from disk with GLTFUtility into a temporary GameObject hierarchy, converts
 * each MeshFilter that has a MeshRenderer into MelveNexStaticMeshData, then destroys the
 * hierarchy. GltfFromDiskToMelveNexMesh drives this. traverseGOandextractMeshes can bake each
 * node's local-to-world transform into a fresh mesh before CreateWelveNixObjectWithTexture reads
 * its vertices, triangles and UVs. Each result is wrapped in a WelveNix textured surface, named,
 * and converted. The async import pair only logs the loaded object's name.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.Data.WelveNix;
using Siccity.GLTFUtility;
using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.Modules.TexturedMesh.GltfToMelveNex
{
    internal static class GltfToMelveNex
    {
        public static List<MelveNexStaticMeshData> GltfFromDiskToMelveNexMesh(ImportGltfParams importGltfParams)
        {
            GameObject gltfLoadedInstance = gltfLoadedInstance = Importer.LoadFromFile(importGltfParams.GltfPath, Format.AUTO);
            Debug.Log("Finished importing " + gltfLoadedInstance.name);

     
            var dataFromGltfparsed = traverseGOandextractMeshes(gltfLoadedInstance, importGltfParams.ApplyTransformToMesh);

            // The hierarchy is needed only while meshes are read; Unity's Destroy takes effect at
            // the end of the frame.
            GameObject.Destroy(gltfLoadedInstance);

            return dataFromGltfparsed;
        }

        static List<MelveNexStaticMeshData> traverseGOandextractMeshes(GameObject go, bool applyTransformToMesh = true)
        {
            var meshesReaded = new List<MelveNexStaticMeshData>();
            MeshFilter[] meshFilters = go.GetComponentsInChildren<MeshFilter>();
            // idx advances only for converted meshes, so names run "gltf0Rock", "gltf1Soil"
            // without gaps even when a filter is skipped.
            int idx = 0; //to name the Mesh and texture
            foreach (MeshFilter meshFilter in meshFilters)
            {
                // Extract vertices and faces from Unity Mesh
                MeshRenderer meshRenderer = meshFilter.gameObject.GetComponent<MeshRenderer>(); ;

                // Filters returned by GetComponentsInChildren are not null; the test that matters
                // is the renderer, and filters without one are skipped.
                if (meshFilter != null && meshRenderer != null)
                {

                    if (applyTransformToMesh)
                    {
                        // Instantiating the shared mesh makes a new Mesh, so the baked positions
                        // go into the copy, which is then set as sharedMesh for the later reads.
                        // Example: a node placed at (0,2,0) with no rotation or scale moves vertex
                        // (1,0,0) to (1,2,0).
                        var mesh = GameObject.Instantiate(meshFilter.sharedMesh);
                        var verticesArray = mesh.vertices;
                        Matrix4x4 localToWorld = meshFilter.transform.localToWorldMatrix;
                        for (int i = 0; i < verticesArray.Length; i++)
                        {
                            verticesArray[i] = localToWorld.MultiplyPoint3x4(verticesArray[i]);
                        }
                        mesh.vertices = verticesArray;
                        meshFilter.sharedMesh = mesh;

                    }

                    // CreateWelveNixObjectWithTexture builds a list with exactly one entry, so
                    // index 0 is that mesh.
                    var objectData = CreateWelveNixObjectWithTexture(meshFilter, meshRenderer)[0];
   
                    // The surface name joins "gltf", the running index and the GameObject name.
                    // The material's main texture is cast to Texture2D.
                    var lETexturedSurface = new WelveNixTexturedSurface(objectData,
                        "gltf"+idx.ToString()+ meshFilter.gameObject.name, (Texture2D)meshRenderer.material.mainTexture);

                    meshesReaded.AddRange(TexturedMeshInterface.WelveNixToMelveNexStaticMesh(lETexturedSurface, false));
                    idx++;
                }
            }
            return meshesReaded;

        }
        private static void ImportGLTFAsync(string filepath)
        {
            Importer.ImportGLTFAsync(filepath, new ImportSettings(), OnFinishAsync);
        }
        private static void OnFinishAsync(GameObject result, AnimationClip[] animations)
        {
            Debug.Log("Finished importing " + result.name);
        }

        /// <summary>
        /// Reads positions, triangle indices and UVs through mf.mesh. The UVs are split into
        /// parallel u and v arrays, stored under the keys "u" and "v", and passed to the
        /// WelveNixMesh.
        /// </summary>
        internal static List<WelveNixUnstructRawData> CreateWelveNixObjectWithTexture(MeshFilter mf, MeshRenderer mr)
        {

            var dataForWelveNix = new List<WelveNixUnstructRawData>();

            Vector3[] vertices = mf.mesh.vertices;
            var uVertices = mf.mesh.uv;
            var normals = mf.mesh.normals;

            var textureName = mr.material.name;
            // We assume every vertex has a unique UV coordinate

            float[] uList = new float[uVertices.Length];
            float[] vList = new float[uVertices.Length];


            // Example: UV (0.25, 0.75) at index i gives uList[i] = 0.25 and vList[i] = 0.75.
            for (int i = 0; i < uVertices.Length; i++)
            {
                uList[i] = uVertices[i].x;
                vList[i] = uVertices[i].y;
            }

            var listUV = new System.Collections.Generic.SortedDictionary<string, float[]>
                {
                     { "u", uList },
                     { "v", vList},
                };
            var uvWelveNix = listUV;

            var leMesh = new WelveNixMesh(vertices, mf.mesh.triangles, null, uvWelveNix, false);


            var dataRaw = new WelveNixUnstructRawData(new WelveNixMeshHeader(), leMesh);
            dataForWelveNix.Add(dataRaw);

            return dataForWelveNix;
        }


    }
}
