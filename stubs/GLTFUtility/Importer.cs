// Stand-in for Siccity's GLTFUtility (Siccity.GLTFUtility.Importer, ImportSettings, Format): loads a
// .gltf/.glb file through the NuGet package SharpGLTF.Core into a GameObject hierarchy (one child
// per node, with its local transform, Mesh and a Material carrying the base-colour texture).
// glTF is right-handed: x is mirrored, triangle winding reversed and v flipped for Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpGLTF.Schema2;
using UnityEngine;
using Mesh = UnityEngine.Mesh;

namespace Siccity.GLTFUtility
{
    public enum Format
    {
        AUTO,
        GLTF,
        GLB
    }

    public class ImportSettings
    {
        public bool useLegacyClips;
        public bool generateLightmapUVs;
    }

    public static class Importer
    {
        public static GameObject LoadFromFile(string filepath, Format format = Format.AUTO)
        {
            return LoadFromFile(filepath, new ImportSettings(), format);
        }

        /// <summary>
        /// The format and importSettings arguments are ignored here, so useLegacyClips and
        /// generateLightmapUVs change nothing. In GLTFUtility, these settings are read during the
        /// import.
        /// </summary>
        public static GameObject LoadFromFile(string filepath, ImportSettings importSettings, Format format = Format.AUTO)
        {
            ModelRoot model = ModelRoot.Load(filepath);
            var root = new GameObject(Path.GetFileNameWithoutExtension(filepath));
            var materials = new Dictionary<SharpGLTF.Schema2.Material, UnityEngine.Material>();
            Scene scene = model.DefaultScene ?? model.LogicalScenes.FirstOrDefault();
            IEnumerable<Node> nodes = scene != null ? scene.VisualChildren : model.LogicalNodes.Where(n => n.VisualParent == null);
            foreach (Node node in nodes)
                AddNode(node, root.transform, materials);
            return root;
        }

        /// <summary>Loads on this thread and reports through the callback (no animation clips are made).</summary>
        public static void ImportGLTFAsync(string filepath, ImportSettings importSettings, Action<GameObject, AnimationClip[]> onFinished, Action<float> onProgress = null)
        {
            GameObject result = LoadFromFile(filepath, importSettings);
            onProgress?.Invoke(1f);
            onFinished?.Invoke(result, new AnimationClip[0]);
        }

        static void AddNode(Node node, Transform parent, Dictionary<SharpGLTF.Schema2.Material, UnityEngine.Material> materials)
        {
            var gameObject = new GameObject(string.IsNullOrEmpty(node.Name) ? "Node" + node.LogicalIndex : node.Name);
            Transform transform = gameObject.transform;
            transform.SetParent(parent, false);

            var local = node.LocalTransform;
            System.Numerics.Vector3 t = local.Translation;
            System.Numerics.Quaternion r = local.Rotation;
            System.Numerics.Vector3 s = local.Scale;
            transform.localPosition = new Vector3(-t.X, t.Y, t.Z);
            transform.localRotation = new Quaternion(r.X, -r.Y, -r.Z, r.W);
            transform.localScale = new Vector3(s.X, s.Y, s.Z);

            if (node.Mesh != null)
            {
                int index = 0;
                foreach (MeshPrimitive primitive in node.Mesh.Primitives)
                {
                    GameObject holder = node.Mesh.Primitives.Count == 1 ? gameObject : new GameObject(gameObject.name + "_" + index);
                    if (holder != gameObject)
                        holder.transform.SetParent(transform, false);
                    holder.AddComponent<MeshFilter>().sharedMesh = BuildMesh(primitive, node.Mesh.Name);
                    holder.AddComponent<MeshRenderer>().sharedMaterial = GetMaterial(primitive.Material, materials);
                    index++;
                }
            }

            foreach (Node child in node.VisualChildren)
                AddNode(child, transform, materials);
        }

        static Mesh BuildMesh(MeshPrimitive primitive, string name)
        {
            var mesh = new Mesh();
            mesh.name = string.IsNullOrEmpty(name) ? "Mesh" : name;

            var positions = primitive.GetVertexAccessor("POSITION").AsVector3Array();
            var vertices = new Vector3[positions.Count];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = new Vector3(-positions[i].X, positions[i].Y, positions[i].Z);

            IList<uint> indices = primitive.GetIndices();
            int[] triangles;
            if (indices != null && indices.Count > 0)
            {
                triangles = new int[indices.Count - indices.Count % 3];
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    triangles[i] = (int)indices[i];
                    triangles[i + 1] = (int)indices[i + 2];
                    triangles[i + 2] = (int)indices[i + 1];
                }
            }
            else
            {
                triangles = new int[vertices.Length - vertices.Length % 3];
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    triangles[i] = i;
                    triangles[i + 1] = i + 2;
                    triangles[i + 2] = i + 1;
                }
            }

            mesh.vertices = vertices;

            var uvAccessor = primitive.GetVertexAccessor("TEXCOORD_0");
            if (uvAccessor != null)
            {
                var uvs = uvAccessor.AsVector2Array();
                var uv = new Vector2[uvs.Count];
                for (int i = 0; i < uv.Length; i++)
                    uv[i] = new Vector2(uvs[i].X, 1f - uvs[i].Y);
                mesh.uv = uv;
            }

            mesh.triangles = triangles;

            var normalAccessor = primitive.GetVertexAccessor("NORMAL");
            if (normalAccessor != null)
            {
                var normals = normalAccessor.AsVector3Array();
                var n = new Vector3[normals.Count];
                for (int i = 0; i < n.Length; i++)
                    n[i] = new Vector3(-normals[i].X, normals[i].Y, normals[i].Z);
                mesh.normals = n;
            }
            else
            {
                mesh.RecalculateNormals();
            }

            mesh.RecalculateBounds();
            return mesh;
        }

        static UnityEngine.Material GetMaterial(SharpGLTF.Schema2.Material source, Dictionary<SharpGLTF.Schema2.Material, UnityEngine.Material> materials)
        {
            if (source != null && materials.TryGetValue(source, out UnityEngine.Material known))
                return known;

            var material = new UnityEngine.Material(Shader.Find("Standard"));
            material.name = source?.Name ?? "Default";
            if (source != null)
            {
                MaterialChannel? baseColor = source.FindChannel("BaseColor");
                if (baseColor.HasValue)
                {
                    System.Numerics.Vector4 c = baseColor.Value.Parameter;
                    material.color = new Color(c.X, c.Y, c.Z, c.W);
                    byte[] image = baseColor.Value.Texture?.PrimaryImage?.Content.Content.ToArray();
                    if (image != null && image.Length > 0)
                    {
                        var texture = new Texture2D(2, 2);
                        texture.LoadImage(image);
                        texture.name = material.name;
                        material.mainTexture = texture;
                    }
                }
                materials[source] = material;
            }
            return material;
        }
    }
}
