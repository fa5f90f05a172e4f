using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.TexturedMesh.GameObjects;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MelveNex.Modules.TexturedMesh
{
    /// <summary>
    /// Static (surface) meshes: WelveNix data to MelveNex meshes and back, spawning them in a
    /// space, their material and the OBJ and glTF imports from disk.
    /// </summary>
    public static class TexturedMeshInterface
    {
        /// <summary>
        /// The prefab every static mesh is spawned from: a TexturedMeshHelper and the world
        /// interaction data; mesh filter, renderer and collider are added when it lacks them.
        /// </summary>
        private const string TexturedMeshPrefabAddress = "Assets/MelveNex/Modules/TexturedMesh/GameObjects/TexturedMesh.prefab";

        /// <summary>
        /// A vertex or cell attribute of this name splits one mesh into one mesh per id, e.g. the
        /// surfaces of a computed geological model.
        /// </summary>
        private const string IdAttributeName = "id";

        private static readonly Color UntexturedMeshColor = new Color(0.8f, 0.8f, 0.8f, 1f);

        private static GameObject _texturedMeshPrefab;

        public static List<MelveNexStaticMeshData> ObjFromDiskToMelveNexMesh(ImportObjParams importObjParams)
            => WithFirstCommit(ObjToMelveNex.ObjToMelveNex.ObjFromDiskToMelveNexMesh(importObjParams));

        public static List<MelveNexStaticMeshData> GltfFromDiskToMelveNexMesh(ImportGltfParams importGltfParams)
            => WithFirstCommit(GltfToMelveNex.GltfToMelveNex.GltfFromDiskToMelveNexMesh(importGltfParams));

        /// <summary>
        /// A mesh read from disk is new content: its state carries a state-commit update, so the
        /// first push of the state (when the mesh is spawned) records it in the space's updates.
        /// </summary>
        private static List<MelveNexStaticMeshData> WithFirstCommit(List<MelveNexStaticMeshData> meshes)
        {
            foreach (MelveNexStaticMeshData mesh in meshes ?? new List<MelveNexStaticMeshData>())
            {
                mesh.MeshState.TrySetUpdateBuffer(UpdatesFactory.CreateUpdateForStateCommit(mesh.MeshState));
            }

            return meshes;
        }

        /// <summary>
        /// One MelveNex mesh per part of the surface, or per id when a part carries an "id" cell
        /// (or vertex) attribute. Part i takes the texture "texture{i}" (or the i-th texture when
        /// the keys are names). With compactVertices each mesh keeps only the vertices its cells
        /// use, for parts that share one vertex list (the materials of an OBJ object). Makes no
        /// GameObject, so it can run off the main thread.
        /// </summary>
        public static List<MelveNexStaticMeshData> WelveNixToMelveNexStaticMesh(WelveNixTexturedSurface texturedSurface, bool compactVertices = false)
        {
            var result = new List<MelveNexStaticMeshData>();
            if (texturedSurface == null) return result;

            List<WelveNixUnstructRawData> parts = texturedSurface.Parts.Count > 0
                ? texturedSurface.Parts
                : new List<WelveNixUnstructRawData> { texturedSurface.Master };
            string baseName = Path.GetFileName(texturedSurface.DataId ?? "Mesh");

            for (int partIndex = 0; partIndex < parts.Count; partIndex++)
            {
                WelveNixUnstructRawData part = parts[partIndex];
                if (part?.Mesh == null) continue;

                Texture2D texture = PartTexture(texturedSurface, partIndex, parts.Count);
                string partName = part.Header != null && part.Header.MetaData.ContainsKey("name") ? part.Name : baseName;
                List<List<int>> groups = TriangleGroups(part.Mesh);

                for (int groupIndex = 0; groupIndex < groups.Count; groupIndex++)
                {
                    WelveNixMesh mesh = groups.Count == 1 && !compactVertices
                        ? part.Mesh
                        : SubMesh(part.Mesh, groups[groupIndex]);
                    if (mesh.Cells.Length < 3) continue;

                    var staticMesh = new MelveNexStaticMeshData(texturedSurface.DataId, mesh, result.Count);
                    staticMesh.Name = groups.Count == 1 ? partName : $"{partName}-{groupIndex}";
                    staticMesh.Material = NewMaterial(texture, mesh);
                    staticMesh.MeshState.ColorStore = ColorToStore(texture != null ? Color.white : UntexturedMeshColor);
                    result.Add(staticMesh);
                }
            }

            return result;
        }

        /// <summary>
        /// Spawns the mesh under the space's container: mesh filter, renderer with the mesh's
        /// material and a collider on the same mesh. The mesh is first placed with the space's
        /// scaling. A mesh with counter n waits n frames, so the parts of one file spawn over
        /// several frames. With saveToCacheIfNotPresent its data is written to the local static
        /// mesh cache when no copy is there yet.
        /// </summary>
        public static async Task SpawnStaticMeshAsync(MelveNexStaticMeshData melveNexStaticMeshData, MelveNexSpace space,
            bool doubleSided = false, int melveNexContentCounter = 0, bool saveToCacheIfNotPresent = false)
        {
            for (int i = 0; i < melveNexContentCounter; i++)
            {
                await Task.Yield();
            }

            melveNexStaticMeshData.Space = space;
            ApplySpaceScaling(melveNexStaticMeshData);

            if (_texturedMeshPrefab == null)
            {
                try
                {
                    _texturedMeshPrefab = MelveNexLoader.Addressable<GameObject>(TexturedMeshPrefabAddress);
                }
                catch (UnityEngine.AddressableAssets.InvalidKeyException)
                {
                    // Without the prefab the mesh gets a plain object with the same components.
                    _texturedMeshPrefab = null;
                }
            }

            GameObject gameObject = _texturedMeshPrefab != null
                ? Object.Instantiate(_texturedMeshPrefab, space.ContainerTransform, false)
                : new GameObject();
            if (_texturedMeshPrefab == null)
            {
                gameObject.transform.SetParent(space.ContainerTransform, false);
            }

            gameObject.name = melveNexStaticMeshData.Name;
            melveNexStaticMeshData.SetupCoreComponents(gameObject);

            var helper = gameObject.TryGetComponent(out TexturedMeshHelper foundHelper) ? foundHelper : gameObject.AddComponent<TexturedMeshHelper>();
            helper.MelveNexMesh = melveNexStaticMeshData;
            if (helper.meshFilter == null) helper.meshFilter = gameObject.TryGetComponent(out MeshFilter filter) ? filter : gameObject.AddComponent<MeshFilter>();
            if (helper.meshRenderer == null) helper.meshRenderer = gameObject.TryGetComponent(out MeshRenderer meshRenderer) ? meshRenderer : gameObject.AddComponent<MeshRenderer>();
            if (helper.meshCollider == null) helper.meshCollider = gameObject.TryGetComponent(out MeshCollider meshCollider) ? meshCollider : gameObject.AddComponent<MeshCollider>();

            melveNexStaticMeshData.MeshFilter = helper.meshFilter;
            melveNexStaticMeshData.MeshRenderer = helper.meshRenderer;
            melveNexStaticMeshData.MeshCollider = helper.meshCollider;
            melveNexStaticMeshData.BoundsRenderer = helper.boundsMeshRenderer;

            helper.meshFilter.sharedMesh = melveNexStaticMeshData.UnityMesh;
            helper.meshCollider.sharedMesh = melveNexStaticMeshData.UnityMesh;

            melveNexStaticMeshData.Material ??= NewMaterial(null, melveNexStaticMeshData.FullWelveNixMesh);
            // Cull 0 draws both faces, 2 only the front ones.
            melveNexStaticMeshData.Material.SetFloat("_Cull", doubleSided ? 0f : 2f);
            UpdateMaterial(melveNexStaticMeshData, helper);

            // The theme swap needs an Interactable with a profile holding a theme.
            var interactable = gameObject.GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>();
            if (interactable != null && interactable.Profiles.Count > 0 && interactable.Profiles[0].Themes.Count > 0)
            {
                helper.MeshInteractionVisualTheme = melveNexStaticMeshData.Material.mainTexture != null
                    ? MeshInteractionVisualTheme.MeshWithTexture
                    : MeshInteractionVisualTheme.MeshWithoutTexture;
            }

            if (melveNexStaticMeshData.WorldInteractableData != null &&
                !melveNexStaticMeshData.WorldInteractableData.renderersToHighlight.Contains(helper.meshRenderer))
            {
                melveNexStaticMeshData.WorldInteractableData.renderersToHighlight.Add(helper.meshRenderer);
            }

            gameObject.SetActive(melveNexStaticMeshData.BaseState.IsActive);

            if (saveToCacheIfNotPresent)
            {
                SaveToCacheIfNotPresent(melveNexStaticMeshData);
            }
        }

        /// <summary>
        /// The two-flag form: doubleSided, then saveToCacheIfNotPresent.
        /// </summary>
        public static Task SpawnStaticMeshAsync(MelveNexStaticMeshData melveNexStaticMeshData, MelveNexSpace space,
            bool doubleSided, bool saveToCacheIfNotPresent)
            => SpawnStaticMeshAsync(melveNexStaticMeshData, space, doubleSided, 0, saveToCacheIfNotPresent);

        /// <summary>
        /// Puts the mesh's material on its renderer.
        /// </summary>
        public static void UpdateMaterial(MelveNexStaticMeshData melveNexStaticMeshData, TexturedMeshHelper texturedMeshHelper)
        {
            MeshRenderer meshRenderer = texturedMeshHelper != null && texturedMeshHelper.meshRenderer != null
                ? texturedMeshHelper.meshRenderer
                : melveNexStaticMeshData.MeshRenderer;
            if (meshRenderer == null) return;

            meshRenderer.sharedMaterial = melveNexStaticMeshData.Material;
        }

        /// <summary>
        /// The mesh as WelveNix raw data to upload: one master entry named after the mesh (with
        /// no slave parts, the list a master's reader takes), in data coordinates, with its
        /// texture as PNG when it has one.
        /// </summary>
        public static List<WelveNixUnstructRawData> MelveNexToWelveNix(MelveNexStaticMeshData melveNexStaticMeshData)
        {
            WelveNixMesh welveNixMesh = melveNexStaticMeshData.FullWelveNixMesh ?? FromUnityMesh(melveNexStaticMeshData);

            var header = new WelveNixMeshHeader();
            header.MetaData["isMaster"] = true;
            header.MetaData["slaveResources"] = new List<string>();
            header.MetaData["name"] = melveNexStaticMeshData.Name;

            var rawData = new WelveNixUnstructRawData(header, welveNixMesh);
            if (melveNexStaticMeshData.Material != null && melveNexStaticMeshData.Material.mainTexture is Texture2D texture)
            {
                rawData.TextureMemoryStream = new MemoryStream(texture.EncodeToPNG());
            }

            return new List<WelveNixUnstructRawData> { rawData };
        }

        public static void MakeMeshTranslucent(MelveNexStaticMeshData melveNexStaticMeshData)
            => GameObjectManipulationTexturedMesh.SetTranslucent(melveNexStaticMeshData, true);

        public static void MakeMeshOpaque(MelveNexStaticMeshData melveNexStaticMeshData)
            => GameObjectManipulationTexturedMesh.SetTranslucent(melveNexStaticMeshData, false);

        private static Texture2D PartTexture(WelveNixTexturedSurface texturedSurface, int partIndex, int partCount)
        {
            if (texturedSurface.Textures.TryGetValue($"texture{partIndex}", out Texture2D texture))
            {
                return texture;
            }

            return texturedSurface.Textures.Count == partCount ? texturedSurface.Textures.Values.ElementAt(partIndex) : null;
        }

        private static Material NewMaterial(Texture2D texture, WelveNixMesh mesh)
        {
            Material template = MelveNexLoader.TexturedMeshMaterialForObj;
            var material = template != null ? new Material(template) : new Material(Shader.Find("Standard"));
            // A texture needs texture coordinates; without them it would show one texel.
            bool hasUv = mesh != null && mesh.VertexAttributes.ContainsKey("u") && mesh.VertexAttributes.ContainsKey("v");
            material.mainTexture = hasUv ? texture : null;
            return material;
        }

        private static float[] ColorToStore(Color color) => new[] { color.r, color.g, color.b, color.a };

        /// <summary>
        /// Triangle indices grouped by the "id" cell attribute (one value per triangle) or, when
        /// there is none, by the "id" vertex attribute of each triangle's first corner; groups
        /// come in order of first appearance. Without ids all triangles form one group.
        /// </summary>
        private static List<List<int>> TriangleGroups(WelveNixMesh mesh)
        {
            int triangleCount = mesh.Cells.Length / 3;
            float[] cellIds = FindAttribute(mesh.CellAttributes, triangleCount);
            float[] vertexIds = cellIds == null ? FindAttribute(mesh.VertexAttributes, mesh.Vertices.Length) : null;

            if (cellIds == null && vertexIds == null)
            {
                return new List<List<int>> { Enumerable.Range(0, triangleCount).ToList() };
            }

            var groups = new List<List<int>>();
            var groupById = new Dictionary<float, List<int>>();
            for (int t = 0; t < triangleCount; t++)
            {
                float id = cellIds != null ? cellIds[t] : vertexIds[mesh.Cells[t * 3]];
                if (!groupById.TryGetValue(id, out List<int> group))
                {
                    group = new List<int>();
                    groupById[id] = group;
                    groups.Add(group);
                }

                group.Add(t);
            }

            return groups;
        }

        private static float[] FindAttribute(SortedDictionary<string, float[]> attributes, int expectedLength)
        {
            foreach (KeyValuePair<string, float[]> attribute in attributes)
            {
                if (string.Equals(attribute.Key, IdAttributeName, StringComparison.OrdinalIgnoreCase) &&
                    attribute.Value != null && attribute.Value.Length == expectedLength && expectedLength > 0)
                {
                    return attribute.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// The given triangles with only the vertices they use, renumbered in order of first use;
        /// per-vertex and per-triangle attributes follow.
        /// </summary>
        private static WelveNixMesh SubMesh(WelveNixMesh mesh, List<int> triangles)
        {
            var newIndexOf = new Dictionary<int, int>();
            var usedVertices = new List<int>();
            var cells = new int[triangles.Count * 3];

            for (int t = 0; t < triangles.Count; t++)
            {
                for (int corner = 0; corner < 3; corner++)
                {
                    int oldIndex = mesh.Cells[triangles[t] * 3 + corner];
                    if (!newIndexOf.TryGetValue(oldIndex, out int newIndex))
                    {
                        newIndex = usedVertices.Count;
                        newIndexOf[oldIndex] = newIndex;
                        usedVertices.Add(oldIndex);
                    }

                    cells[t * 3 + corner] = newIndex;
                }
            }

            var vertexAttributes = new SortedDictionary<string, float[]>();
            foreach (KeyValuePair<string, float[]> attribute in mesh.VertexAttributes)
            {
                if (attribute.Value == null || attribute.Value.Length != mesh.Vertices.Length) continue;
                vertexAttributes[attribute.Key] = usedVertices.Select(v => attribute.Value[v]).ToArray();
            }

            var cellAttributes = new SortedDictionary<string, float[]>();
            foreach (KeyValuePair<string, float[]> attribute in mesh.CellAttributes)
            {
                if (attribute.Value == null || attribute.Value.Length != mesh.Cells.Length / 3) continue;
                cellAttributes[attribute.Key] = triangles.Select(t => attribute.Value[t]).ToArray();
            }

            return new WelveNixMesh(usedVertices.Select(v => mesh.Vertices[v]).ToArray(), cells, cellAttributes,
                vertexAttributes, mesh.IsPolyline)
            {
                ScalingParam = mesh.ScalingParam
            };
        }

        /// <summary>
        /// Data coordinates are placed with the space's scaling (shift and scale); texture
        /// coordinates come from the "u" and "v" vertex attributes.
        /// </summary>
        private static void ApplySpaceScaling(MelveNexStaticMeshData melveNexStaticMeshData)
        {
            WelveNixMesh welveNixMesh = melveNexStaticMeshData.FullWelveNixMesh;
            Mesh unityMesh = melveNexStaticMeshData.UnityMesh;
            if (welveNixMesh == null || unityMesh == null) return;

            // A geomodel's computed surface comes in the model's coordinates, as its points were sent: not scaled again.
            if (welveNixMesh.ScalingParam == null && melveNexStaticMeshData.ScalingParam != null &&
                !melveNexStaticMeshData.Space.Contents.GeoModels.Any(model =>
                    model.StructuralFrame.StructuralFeatures.Any(feature => feature.StaticMeshData == melveNexStaticMeshData)))
            {
                welveNixMesh.ScalingParam = melveNexStaticMeshData.ScalingParam;
                unityMesh.vertices = welveNixMesh.VerticesGame;
                unityMesh.RecalculateNormals();
                unityMesh.RecalculateBounds();
            }

            if (welveNixMesh.VertexAttributes.TryGetValue("u", out float[] u) &&
                welveNixMesh.VertexAttributes.TryGetValue("v", out float[] v) &&
                u.Length == unityMesh.vertexCount && v.Length == unityMesh.vertexCount)
            {
                unityMesh.uv = u.Select((value, i) => new Vector2(value, v[i])).ToArray();
            }
        }

        private static WelveNixMesh FromUnityMesh(MelveNexStaticMeshData melveNexStaticMeshData)
        {
            Mesh unityMesh = melveNexStaticMeshData.UnityMesh;
            var scalingParam = melveNexStaticMeshData.ScalingParam;
            Vector3[] vertices = scalingParam == null
                ? unityMesh.vertices
                : unityMesh.vertices.Select(scalingParam.ScaleAndShiftInverted).ToArray();

            SortedDictionary<string, float[]> vertexAttributes = null;
            Vector2[] uv = unityMesh.uv;
            if (uv.Length == vertices.Length && uv.Length > 0)
            {
                vertexAttributes = new SortedDictionary<string, float[]>
                {
                    { "u", uv.Select(p => p.x).ToArray() },
                    { "v", uv.Select(p => p.y).ToArray() },
                };
            }

            return new WelveNixMesh(vertices, unityMesh.triangles, null, vertexAttributes);
        }

        /// <summary>
        /// Writes the mesh (header JSON and body) to
        /// {persistentDataPath}/StaticMeshes/{space}/{content}, unless it is already there.
        /// </summary>
        private static void SaveToCacheIfNotPresent(MelveNexStaticMeshData melveNexStaticMeshData)
        {
            WelveNixMesh welveNixMesh = melveNexStaticMeshData.FullWelveNixMesh;
            if (welveNixMesh == null) return;

            string folder = Path.Combine(Application.persistentDataPath, "StaticMeshes",
                SafeFileName(melveNexStaticMeshData.SpaceId ?? "no-space"));
            string bodyPath = Path.Combine(folder, SafeFileName(melveNexStaticMeshData.MelveNexContentId) + ".bin");
            if (File.Exists(bodyPath)) return;

            try
            {
                Directory.CreateDirectory(folder);
                var header = new WelveNixMeshHeader();
                File.WriteAllBytes(bodyPath, welveNixMesh.Serialize(header));
                File.WriteAllText(Path.ChangeExtension(bodyPath, ".json"), JsonConvert.SerializeObject(header));
            }
            catch (IOException e)
            {
                Debug.LogWarning($"Static mesh not cached: {e.Message}");
            }
        }

        private static string SafeFileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }

            return name;
        }
    }
}
