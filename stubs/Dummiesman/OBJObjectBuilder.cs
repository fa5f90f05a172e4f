// Stand-in for Dummiesman's OBJ Import (Dummiesman.OBJObjectBuilder): one object ("o"/"g") of an
// OBJ file. Faces are pushed with their v/vt/vn indices; each distinct corner becomes one vertex
// (positions, uvs, normals in parallel lists), polygons are fan-triangulated into the index list
// of the material in use ("default" when none), and the object builds a real Mesh.
using System.Collections.Generic;
using UnityEngine;

namespace Dummiesman
{
    public class OBJObjectBuilder
    {
        readonly OBJLoader _loader;
        readonly Dictionary<(int, int, int), int> _corners = new Dictionary<(int, int, int), int>();

        public string _name;
        public List<Vector3> _vertices = new List<Vector3>();
        public List<Vector3> _normals = new List<Vector3>();
        public List<Vector2> _uvs = new List<Vector2>();
        public Dictionary<string, List<int>> _materialIndices = new Dictionary<string, List<int>>();
        public List<int> _currentIndexList;
        string _lastMaterial;

        public int PushedFaceCount { get; private set; }

        public OBJObjectBuilder(string name, OBJLoader loader)
        {
            _name = name;
            _loader = loader;
        }

        /// <summary>Pushes one polygon; index lists hold zero-based file indices (-1 when absent).</summary>
        public void PushFace(string material, List<int> vertexIndices, List<int> normalIndices, List<int> uvIndices)
        {
            if (vertexIndices.Count < 3)
                return;

            material ??= "default";
            if (material != _lastMaterial || _currentIndexList == null)
            {
                if (!_materialIndices.TryGetValue(material, out _currentIndexList))
                {
                    _currentIndexList = new List<int>();
                    _materialIndices[material] = _currentIndexList;
                }
                _lastMaterial = material;
            }

            var corners = new int[vertexIndices.Count];
            for (int i = 0; i < vertexIndices.Count; i++)
                corners[i] = Corner(vertexIndices[i], i < normalIndices.Count ? normalIndices[i] : -1, i < uvIndices.Count ? uvIndices[i] : -1);

            for (int i = 1; i < corners.Length - 1; i++)
            {
                _currentIndexList.Add(corners[0]);
                _currentIndexList.Add(corners[i]);
                _currentIndexList.Add(corners[i + 1]);
            }
            PushedFaceCount++;
        }

        int Corner(int v, int n, int uv)
        {
            var key = (v, n, uv);
            if (_corners.TryGetValue(key, out int index))
                return index;
            index = _vertices.Count;
            _vertices.Add(v >= 0 && v < _loader.Vertices.Count ? _loader.Vertices[v] : Vector3.zero);
            _normals.Add(n >= 0 && n < _loader.Normals.Count ? _loader.Normals[n] : Vector3.zero);
            _uvs.Add(uv >= 0 && uv < _loader.UVs.Count ? _loader.UVs[uv] : Vector2.zero);
            _corners[key] = index;
            return index;
        }

        /// <summary>A GameObject named after the object, one child mesh per material.</summary>
        public GameObject Build()
        {
            var root = new GameObject(_name);
            foreach (KeyValuePair<string, List<int>> pair in _materialIndices)
            {
                if (pair.Value.Count == 0)
                    continue;
                // The index format stays 16-bit here, while the real builder switches to 32-bit
                // indices past 65535 vertices.
                var mesh = new Mesh();
                mesh.name = _name + "_" + pair.Key;
                mesh.vertices = _vertices.ToArray();
                mesh.uv = _uvs.ToArray();
                mesh.triangles = pair.Value.ToArray();
                if (_loader.HasNormals)
                    mesh.normals = _normals.ToArray();
                else
                    mesh.RecalculateNormals();
                mesh.RecalculateBounds();

                // With several materials, each one gets its own child object and mesh that shares
                // all the vertices, while the real builder makes one mesh with a submesh per
                // material on one renderer.
                GameObject part = _materialIndices.Count == 1 ? root : new GameObject(pair.Key);
                if (part != root)
                    part.transform.SetParent(root.transform, false);
                part.AddComponent<MeshFilter>().sharedMesh = mesh;
                MeshRenderer renderer = part.AddComponent<MeshRenderer>();
                // A material missing from the library leaves the renderer without one here, while
                // the real builder creates a default material for it.
                if (_loader.Materials != null && _loader.Materials.TryGetValue(pair.Key, out Material material) && material != null)
                    renderer.sharedMaterial = material;
            }
            return root;
        }
    }
}
