/*
 * Holds the static entry points for geomodel editing, working on the geomodel and block last
 * picked in GlobalSelector. Computing serializes the model's GemPy input to JSON and posts it to
 * ComputeUrl. The returned bytes are split into a surface and an octree level, and only the
 * surface is turned into static meshes. Those meshes are handed to the structural features, either
 * replacing an existing Unity mesh or being spawned into the space. FirstFrameSetup hooks up a
 * handler that swaps a feature's material whenever its wireframe mode changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.API.Content.Server.State;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.Data.GeoModeling.Schemas;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.GeoModeling;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.TexturedMesh;
using MelveNex.Modules.TexturedMesh.GameObjects;
using MelveNex.Modules.UIToolkitMelveNex;
using ElvaRix.Modules.REST_API;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.API.Content.Allocation
{
    public static class GeoModelingAPI
    {
        /// <summary>
        /// The address the geomodel input is posted to for computing.
        /// </summary>
        public static string ComputeUrl = "https://compute-api.example/gempy/compute";

        /// <summary>
        /// Each call adds one more subscription, so calling it again makes the material swap run
        /// twice per event.
        /// </summary>
        public static void FirstFrameSetup()
        {
            StructuralElement.OnWireframeSurfaceChanged += ChangeMaterialToGemPySurface;
        }

        public static void PushModelStateToServer()
        {
            // Runs before the push so that the state sent reflects the transforms as they stand at
            // this moment.
            GlobalSelector.LastSelectedGeoModel.GeoModelState.UnityTransformsToSerializableObject();
            PushStateAPI.PushStateToServerAndAllClients(GlobalSelector.LastSelectedGeoModel.GeoModelState);
        }
        
        /// <summary>
        /// Only surface points and orientations can be removed. Any other selected block, null
        /// included, hits the default return, so the selection is not cleared.
        /// </summary>
        public static void DeleteSelectedInputPoint()
        {
            var input = GlobalSelector.SelectedBlock;
            switch (input)
            {
                case SurfacePoint surface:
                    GeoModelingInterface.RemoveSurfacePoint(surface);
                    break;
                case Orientation orientation:
                    GeoModelingInterface.RemoveOrientation(orientation);
                    break;
                default:
                    return;
            }
            GlobalSelector.SelectedBlock = null;
        }

        /// <summary>
        /// Starts the overload below for the last selected geomodel without awaiting it, so this
        /// task finishes before the computation does.
        /// </summary>
        public static async Task ComputeGeomodel()
        {
            ComputeGeomodel(GlobalSelector.LastSelectedGeoModel);
        }
        
        /// <summary>
        /// Picks the wireframe or base material from the element and reapplies it through the
        /// TexturedMeshHelper on the mesh's GameObject.
        /// </summary>
        private static void ChangeMaterialToGemPySurface(StructuralElement structuralElement, bool isWireframe)
        {
            MelveNexStaticMeshData staticMeshData = structuralElement.StaticMeshData;
            staticMeshData.Material = isWireframe ? structuralElement.WireframeMaterial : structuralElement.GeoModelingBaseMaterial;
            TexturedMeshInterface.UpdateMaterial(staticMeshData, staticMeshData.GameObject.GetComponent<TexturedMeshHelper>());
        }

        public static async Task ComputeGeomodel(MelveNexGeoModel melveNexGeoModel)
        {
            // The transforms are copied into the input schema before serialization, so the JSON
            // carries the current positions.
            GemPyInputSchema myClass = melveNexGeoModel.GemPyInputSchema;
            myClass.UnityTransformsToSerializableObject();
        
            var space = melveNexGeoModel.Space;
            string jsonObject = JsonConvert.SerializeObject(myClass);
            // In the Windows editor only, the request body is also saved through JsonParser under
            // the label "Server Call".
            if (Application.isEditor && Application.platform == RuntimePlatform.WindowsEditor)
            {
                JsonParser.SaveData(jsonObject, "Server Call");
            }
            
            byte[] modelData;
            (WelveNixUnstructRawData surface, WelveNixUnstructRawData octreeLevel) _renderedData;
            // A failed request drops the exception and returns, so no mesh is touched.
            try
            {
                modelData = await RestClient.GetBytes(ComputeUrl, jsonObject);
            }
            catch (Exception)
            {
                return;
            }
            // The response holds two objects, a surface and an octree level, and only the surface
            // is converted below.
            _renderedData = RestClient.ParseMultipleWelveNixObjects(modelData);
            WelveNixTexturedSurface liquidSurface = new WelveNixTexturedSurface(_renderedData.surface, "mesh", null);

            List<MelveNexStaticMeshData> meshes = TexturedMeshInterface.WelveNixToMelveNexStaticMesh(liquidSurface, false);

            // Meshes are matched to features in reverse. With 3 meshes, feature 0 gets mesh 2,
            // feature 1 gets mesh 1 and feature 2 gets mesh 0.
            for (var i = 0; i < meshes.Count; i++)
            {
                var index = meshes.Count - 1 - i;
                var mesh = meshes[index];
                // A feature that already has mesh data keeps its MeshFilter and only swaps in the
                // new Unity mesh, with normals recomputed. Otherwise the new mesh becomes its
                // data, gets the wireframe material, is added to the space and is spawned.
                if (melveNexGeoModel.StructuralFrame.StructuralFeatures[i].StaticMeshData != null)
                {
                    var meshFilter = melveNexGeoModel.StructuralFrame.StructuralFeatures[i].StaticMeshData.MeshFilter;
                    meshFilter.sharedMesh = mesh.UnityMesh;
                    meshFilter.sharedMesh.RecalculateNormals();
                    continue;
                }
                melveNexGeoModel.StructuralFrame.StructuralFeatures[i].StaticMeshData = mesh;
                mesh.Material = melveNexGeoModel.StructuralFrame.StructuralFeatures[i].WireframeMaterial;
                space.Contents.Add(mesh);
                await TexturedMeshInterface.SpawnStaticMeshAsync(mesh, space, false, false);
                // The collider of a newly spawned surface is switched off once spawning has
                // finished.
                mesh.MeshCollider.enabled = false;
            }
            // The Surfaces list (once the explorer shows the space) is rebound to the meshes, the new surfaces among them.
            if (meshes.Exists(mesh => mesh.ExplorerListView != null)) UIToolkitInterface.RefreshExplorerProjectContentListView(space, MelveNexContentType.StaticMesh);

            // Features beyond the mesh count lose their shared mesh. With 5 features and 3 meshes,
            // features 3 and 4 are cleared, so no surface is drawn for them.
            for (int i = meshes.Count; i < melveNexGeoModel.StructuralFrame.StructuralFeatures.Count; i++)
            {
                var structuralFeature = melveNexGeoModel.StructuralFrame.StructuralFeatures[i];
                if(structuralFeature.StaticMeshData == null)
                    continue;
                structuralFeature.StaticMeshData.MeshFilter.sharedMesh = null;
            }
        }
        
        private enum GeoModelOutputType
        {
            Meshes,
            OctreeLevel
        }
    }
}
