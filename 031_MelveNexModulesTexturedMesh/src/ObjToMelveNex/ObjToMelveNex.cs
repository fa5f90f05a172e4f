/*
 * Builds MelveNexStaticMeshData from an OBJ file using the Dummiesman OBJ loader.
 * ObjFromDiskToMelveNexMesh picks a loader for the platform and parses the file into per-object
 * builders. It then takes one of two paths. With caller-supplied texture paths, it converts one
 * chosen builder with those textures. Otherwise LoopAllBuilders converts every builder that has
 * faces, taking textures from the OBJ's own materials when there are any. Both paths end in
 * MelveNexMeshFromRawData, which wraps raw WelveNix data and a texture dictionary in a textured
 * surface and converts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Dummiesman;
using System.IO;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.Data.WelveNix;


namespace MelveNex.Modules.TexturedMesh.ObjToMelveNex
{
    static partial class ObjToMelveNex
    {
        #region -> ReadObjFromDisk
        public static List<MelveNex.Core.Data.MelveNexContent.GeologicalData.MelveNexStaticMeshData> ObjFromDiskToMelveNexMesh(ImportObjParams importObjParams)
        {
            string pathToObjFile = importObjParams.ObjPath; // Path with the obj file
            List<string> texturePaths = importObjParams.TexturePath; // Potential paths with the opional textures
            string objectKey = importObjParams.ObjectKey;

            OBJLoader objLoader;
            // Only Standalone gives the loader the file's FileInfo and HoloLens uses a bare
            // loader. TabletQuest throws NotImplementedException and any other platform throws
            // ArgumentOutOfRangeException.
            if (AppConfig.Platform == Platform.Standalone)
            {
                objLoader = new OBJLoader
                {
                    _objInfo = new FileInfo(pathToObjFile)
                };
            }
            else if (AppConfig.Platform == Platform.HoloLens)
            {
                objLoader = new OBJLoader();
            }
            else if (AppConfig.Platform == Platform.TabletQuest)
            {
                throw new NotImplementedException("Objs cannot be loaded in mixed reality yet.");
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            var builders = objLoader.ObjectBuilders(pathToObjFile);

            bool numberOgBuilderHigherThanOne = builders.Count > 1;
            bool objectKeyIsDefault = objectKey == "default"; // if this, is the default object, the data was not named inside the obj file
            bool numberOfVerticesInObjDefautlt = builders.TryGetValue("default", out OBJObjectBuilder builder) && builder._vertices.Count == 0; ;
            // True only when there are several builders, the requested key is "default", and a
            // "default" builder exists with zero vertices. In that case the geometry sits under
            // another key, so a better candidate is looked up.
            bool numberOgBuilderHigherThanOneObjectKeyIsDefaultAndObjectBuilderDefautl = numberOgBuilderHigherThanOne & objectKeyIsDefault & numberOfVerticesInObjDefautlt;

            bool objContainsMaterials = objLoader.Materials != null;

            bool manualTexturesAreGiven = texturePaths != null && texturePaths.Count > 0;


            var melveNexStaticMeshData = new List<MelveNex.Core.Data.MelveNexContent.GeologicalData.MelveNexStaticMeshData>();

            if (manualTexturesAreGiven)
            {
                if (numberOgBuilderHigherThanOneObjectKeyIsDefaultAndObjectBuilderDefautl)
                {
                    objectKey = ObjToMelveNexUtils.BetterCandidateForObjectKey(builders, objectKey);
                }

                // The indexer throws KeyNotFoundException if objectKey names no builder.
                var objectBuilder = builders[objectKey];
                // CheckValidObjectBuilder returns true for a builder without faces, so this path
                // returns null rather than an empty list.
                if (CheckValidObjectBuilder(objectBuilder, objectKey)) return null;
                melveNexStaticMeshData = ImportSingleObjectFromObjAndManualTextures(importObjParams, texturePaths, objectBuilder);
            }
            else
            {
                Dictionary<string, Texture2D> allTexturesDict = null;
                if (objContainsMaterials)
                {
                    allTexturesDict = ExtractTexturesFromObjMaterials(objLoader);
                }
                LoopAllBuilders(importObjParams, builders, objContainsMaterials, allTexturesDict, melveNexStaticMeshData);
            }

            return melveNexStaticMeshData;
        }

        /// <summary>
        /// Appends results to melveNexStaticMeshData in the dictionary's enumeration order;
        /// builders without faces are skipped with a log message.
        /// </summary>
        private static void LoopAllBuilders(ImportObjParams importObjParams, Dictionary<string, OBJObjectBuilder> builders,
            bool objContainsMaterials, Dictionary<string, Texture2D> allTexturesDict, List<MelveNex.Core.Data.MelveNexContent.GeologicalData.MelveNexStaticMeshData> melveNexStaticMeshData)
        {
            foreach (var objectBuilderTupleWithKey in builders)
            {
                var objectBuilder = objectBuilderTupleWithKey.Value;
                var objectKey = objectBuilderTupleWithKey.Key;

                if (!CheckValidObjectBuilder(objectBuilder, objectKey)) // this is a valid builder to print
                {
                    List<WelveNixUnstructRawData> leUnstructRawDataCollection;
                    Dictionary<string, Texture2D> localTexture2DDict = new Dictionary<string, Texture2D>();
                    // on this, we obtain a leMeshDefinition per builder
                    if (objContainsMaterials)
                    {
                        foreach (var materialIndicesFromObj in objectBuilder._materialIndices)
                        {
                            // A material key used by the builder but missing from allTexturesDict
                            // makes the indexer throw. Materials whose texture is null are left
                            // out of the local dictionary.
                            var texture2D = allTexturesDict[materialIndicesFromObj.Key];
                            if (texture2D != null)
                            {
                                localTexture2DDict.Add(materialIndicesFromObj.Key, texture2D);
                            }
                        }
                        leUnstructRawDataCollection = CreateMelveNexFromParsedObj.CreateWelveNixObjectWithTexture(objectBuilder, importObjParams);
                    }
                    else
                    {
                        // Without materials, the converter gets a null texture dictionary and raw
                        // data built without UV handling.
                        localTexture2DDict = null;
                        leUnstructRawDataCollection = CreateMelveNexFromParsedObj.CreateWelveNixObjectWithoutTexture(objectBuilder, importObjParams);
                    }

                    // one gameobject per builder in raw data
                    var localMelveNexStaticMeshData = MelveNexMeshFromRawData(leUnstructRawDataCollection, localTexture2DDict, objectKey.Substring(Math.Max(0, objectKey.Length - 10)) + "-" + importObjParams.DataName);
                    melveNexStaticMeshData.AddRange(localMelveNexStaticMeshData);
                }
            }
        }
        #endregion
        
        
        #region -> LoadSingleObjAndTextures
            /// <summary>
            /// Uses the textures read from the given paths and the builder's own _name for naming.
            /// The builder's material count must equal the path count.
            /// </summary>
            private static List<MelveNex.Core.Data.MelveNexContent.GeologicalData.MelveNexStaticMeshData> ImportSingleObjectFromObjAndManualTextures(ImportObjParams importObjParams, List<string> texturePaths, OBJObjectBuilder objectBuilder)
        {
            // Read Textures
            var texturesDict = ObjToMelveNexUtils.ReadTexturesManually(texturePaths);

            // check obj textures indices and given textures list size is the same
            int numberTextureIntoObj = objectBuilder._materialIndices.Count;
            int numberTextures = texturePaths.Count;
            // Example: a builder using 2 materials with 3 texture paths logs the mismatch and
            // returns null.
            if (numberTextureIntoObj != numberTextures)
            {
                UserLog.AddMessage(string.Format("Number of textures in obj ({0}) is not equal to number of textures ({1})", numberTextureIntoObj, numberTextures), null);
                return null;
            }

            // WelveNix Representation
            List<WelveNixUnstructRawData> leUnstructRawDataCollection = CreateMelveNexFromParsedObj.CreateWelveNixObjectWithTexture(objectBuilder, importObjParams);


            string nameToGive;
            string objectKey = objectBuilder._name;

            // With no DataName, the name is only the key's last 10 characters, without the "-"
            // suffix.
            if (String.IsNullOrEmpty(importObjParams.DataName))
            {
                nameToGive = objectKey.Substring(Math.Max(0, objectKey.Length - 10));

            }
            else
            {
                nameToGive = objectKey.Substring(Math.Max(0, objectKey.Length - 10)) + "-" + importObjParams.DataName;
            }

            
            return MelveNexMeshFromRawData(leUnstructRawDataCollection, texturesDict, nameToGive); 
        }

        /// <summary>
        /// The first raw item is passed as the primary entry alongside the whole collection;
        /// FirstOrDefault yields null for an empty list. Path.GetFileNameWithoutExtension drops any
        /// directory part and the text after the last dot, so "_section_A-survey.obj" becomes
        /// "_section_A-survey".
        /// </summary>
        private static List<MelveNex.Core.Data.MelveNexContent.GeologicalData.MelveNexStaticMeshData> MelveNexMeshFromRawData(List<WelveNixUnstructRawData> leUnstructRawDataCollection,
            Dictionary<string, Texture2D> textureDict, string dataName)
        {
            var leTextureHeader = new WelveNixTextureHeader();
            
            var lETexturedSurface = new WelveNixTexturedSurface(leUnstructRawDataCollection.FirstOrDefault(), leUnstructRawDataCollection, leTextureHeader,
                textureDict, Path.GetFileNameWithoutExtension(dataName));

            return TexturedMeshInterface.WelveNixToMelveNexStaticMesh(lETexturedSurface, true);
        }

        #endregion
        #region -> ObjParserByName_Triangles
        /// <summary>
        /// Returns true when the builder has no pushed faces, meaning it should be skipped, after
        /// logging to both the Unity console and UserLog.
        /// </summary>
        static bool CheckValidObjectBuilder(OBJObjectBuilder objectBuilder, string objectKey)
        {
            if (objectBuilder.PushedFaceCount == 0)
            {
                Debug.LogWarning("Builder " + objectKey + " had no data in obj file");
                UserLog.AddMessage("Builder " + objectKey + " had no data in obj file",null);
                return true;
            }
            return false;
        }
        #endregion

        // -> StaticMethods for reading textures
        private static Dictionary<string, Texture2D> ExtractTexturesFromObjMaterials(OBJLoader objLoader)
        {
            // Every material gets an entry. The value is null when the material is null or its
            // main texture is not set.
            var texturesByName = new Dictionary<string, Texture2D>();
            foreach (var material in objLoader.Materials)
            {
                Material uMaterial = material.Value;
                texturesByName[material.Key] = uMaterial == null ? null : (Texture2D)uMaterial.mainTexture;
            }
            return texturesByName;
        }

        //Auxiliar for Loading obj Models
        private static string GetFileNameWithoutNumericExtension(string dataName)
        {
            // When HasNumericExtension accepts the name, it is cut at the last dot and keeps any
            // directory part. Otherwise Path.GetFileNameWithoutExtension drops both the directory
            // and the extension.
            if (HasNumericExtension(dataName))
            {
                int lastDotIndex = dataName.LastIndexOf('.');
                if (lastDotIndex >= 0)
                {
                    return dataName.Substring(0, lastDotIndex);
                }
            }
            return Path.GetFileNameWithoutExtension(dataName);
        }
    }
}
