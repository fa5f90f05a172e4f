// Stand-in for Dummiesman's OBJ Import (Dummiesman.OBJLoader): reads an OBJ file for real — v, vt,
// vn, f (polygons, negative indices), o/g, usemtl, mtllib — into object builders, and the MTL
// library next to it (newmtl, Kd, d, map_Kd loaded as a texture) into Materials (null when the file
// names no library). Load builds a GameObject holding a child per object with its Mesh.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Dummiesman
{
    public class OBJLoader
    {
        /// <summary>The OBJ file; its folder is where material libraries are looked for.</summary>
        public FileInfo _objInfo;

        public Dictionary<string, Material> Materials;

        internal readonly List<Vector3> Vertices = new List<Vector3>();
        internal readonly List<Vector3> Normals = new List<Vector3>();
        internal readonly List<Vector2> UVs = new List<Vector2>();
        internal bool HasNormals => Normals.Count > 0;

        static float F(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        public Dictionary<string, OBJObjectBuilder> ObjectBuilders(string path)
        {
            _objInfo ??= new FileInfo(path);
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                return ObjectBuilders(stream);
        }

        public Dictionary<string, OBJObjectBuilder> ObjectBuilders(Stream input)
        {
            Vertices.Clear();
            Normals.Clear();
            UVs.Clear();
            var builders = new Dictionary<string, OBJObjectBuilder>();
            OBJObjectBuilder current = new OBJObjectBuilder("default", this);
            builders["default"] = current;
            string material = null;

            var vertexIndices = new List<int>();
            var normalIndices = new List<int>();
            var uvIndices = new List<int>();

            using var reader = new StreamReader(input);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                string rest = line.Substring(parts[0].Length).Trim();
                switch (parts[0])
                {
                    case "v":
                        Vertices.Add(new Vector3(F(parts[1]), F(parts[2]), F(parts[3])));
                        break;
                    case "vn":
                        Normals.Add(new Vector3(F(parts[1]), F(parts[2]), F(parts[3])));
                        break;
                    case "vt":
                        UVs.Add(new Vector2(F(parts[1]), parts.Length > 2 ? F(parts[2]) : 0f));
                        break;
                    // Both o and g open or reuse an object here, while the real loader splits only
                    // on the kind its SplitMode setting picks, which is objects by default.
                    case "o":
                    case "g":
                        string name = rest.Length > 0 ? rest : "default";
                        if (!builders.TryGetValue(name, out current))
                        {
                            current = new OBJObjectBuilder(name, this);
                            builders[name] = current;
                        }
                        break;
                    case "usemtl":
                        material = rest;
                        break;
                    case "mtllib":
                        LoadMaterialLibrary(rest);
                        break;
                    case "f":
                        vertexIndices.Clear();
                        normalIndices.Clear();
                        uvIndices.Clear();
                        for (int i = 1; i < parts.Length; i++)
                        {
                            string[] corner = parts[i].Split('/');
                            vertexIndices.Add(Index(corner[0], Vertices.Count));
                            uvIndices.Add(corner.Length > 1 ? Index(corner[1], UVs.Count) : -1);
                            normalIndices.Add(corner.Length > 2 ? Index(corner[2], Normals.Count) : -1);
                        }
                        current.PushFace(material, vertexIndices, normalIndices, uvIndices);
                        break;
                }
            }
            return builders;
        }

        /// <summary>OBJ indices start at 1; negative ones count back from the last element.</summary>
        static int Index(string text, int count)
        {
            if (string.IsNullOrEmpty(text))
                return -1;
            int i = int.Parse(text, CultureInfo.InvariantCulture);
            return i < 0 ? count + i : i - 1;
        }

        void LoadMaterialLibrary(string fileName)
        {
            Materials ??= new Dictionary<string, Material>();
            string folder = _objInfo?.DirectoryName ?? "";
            string path = Path.Combine(folder, fileName);
            if (!File.Exists(path))
                return;

            Material material = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                string rest = line.Substring(parts[0].Length).Trim();
                // Only newmtl, Kd, d and map_Kd are read here, while the real MTL loader also
                // reads entries such as Ks, Ns and map_Bump.
                switch (parts[0])
                {
                    case "newmtl":
                        material = new Material(Shader.Find("Standard"));
                        material.name = rest;
                        Materials[rest] = material;
                        break;
                    case "Kd" when material != null && parts.Length >= 4:
                        material.color = new Color(F(parts[1]), F(parts[2]), F(parts[3]), material.color.a);
                        break;
                    case "d" when material != null && parts.Length >= 2:
                        Color c = material.color;
                        material.color = new Color(c.r, c.g, c.b, F(parts[1]));
                        break;
                    case "map_Kd" when material != null:
                        string texturePath = Path.Combine(folder, parts[parts.Length - 1]);
                        if (File.Exists(texturePath))
                        {
                            var texture = new Texture2D(2, 2);
                            texture.LoadImage(File.ReadAllBytes(texturePath));
                            texture.name = Path.GetFileNameWithoutExtension(texturePath);
                            material.mainTexture = texture;
                        }
                        break;
                }
            }
        }

        public GameObject Load(string path)
        {
            Dictionary<string, OBJObjectBuilder> builders = ObjectBuilders(path);
            var root = new GameObject(Path.GetFileNameWithoutExtension(path));
            foreach (OBJObjectBuilder builder in builders.Values)
            {
                if (builder.PushedFaceCount == 0)
                    continue;
                builder.Build().transform.SetParent(root.transform, false);
            }
            return root;
        }
    }
}
