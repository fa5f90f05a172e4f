// Stand-in for the Unity player's built-in asset stores: Resources and Addressables answer from a folder of plain
// files (the repository's Assets/), so the program finds its assets by the keys it uses.
// - Resources.Load(path): <root>/Resources/<path>.asset.json for a ScriptableObject, <path>.txt/.json/.bytes
//   for a TextAsset, <path>.png for a Texture2D.
// - Addressables key: the file <root>/Addressables/<key> (a leading "Assets/" of the key is dropped; a key without
//   extension asked for as a VisualTreeAsset or StyleSheet names <key>.uxml or <key>.uss), read by its
//   extension: .uxml -> VisualTreeAsset, .uss -> StyleSheet, .png -> Texture2D (a .png key without a file gets the
//   one blank placeholder <root>/placeholder.png: art is not written), .mat -> Material from JSON
//   {"name","shader","color":[r,g,b,a]}, .prefab -> GameObject from a JSON description (see LoadPrefab),
//   .asset.json -> ScriptableObject, anything else -> TextAsset.
// - Addressables label: every file in <root>/Addressables/Labels/<label>/, read the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.UIElements;

namespace UnityEngine.StandIn
{
    public static class AssetFolder
    {
        private static readonly Dictionary<string, object> s_Loaded = new Dictionary<string, object>();
        private static GameObject s_PrefabHolder;

        public static string Root { get; private set; }

        /// <summary>Points Resources and Addressables at the given Assets folder.</summary>
        public static void Install(string root)
        {
            Root = root;
            Resources.Loader = LoadResource;
            Addressables.Loader = LoadAddressable;
            Addressables.LabelLoader = LoadLabel;
        }

        private static Object LoadResource(string path, Type type)
        {
            string basePath = Path.Combine(Root, "Resources", path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(basePath + ".asset.json"))
            {
                return LoadScriptableObject(basePath + ".asset.json", type);
            }

            if (type.IsAssignableFrom(typeof(Texture2D)) && File.Exists(basePath + ".png"))
            {
                return LoadTexture(basePath + ".png", Path.GetFileName(path));
            }

            foreach (string extension in new[] { ".txt", ".json", ".bytes" })
            {
                if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(basePath + extension))
                {
                    return new TextAsset(File.ReadAllBytes(basePath + extension)) { name = Path.GetFileName(path) };
                }
            }

            return null;
        }

        /// <summary>The file a key names: Addressables/&lt;key&gt;, without a leading "Assets/".</summary>
        public static string AddressablePath(string key)
        {
            if (key.StartsWith("Assets/", StringComparison.Ordinal)) key = key.Substring("Assets/".Length);
            return Path.Combine(Root, "Addressables", key);
        }

        private static object LoadAddressable(string key, Type type)
        {
            if (string.IsNullOrEmpty(key) || Root == null) return null;
            string path = AddressablePath(key);
            // A key without an extension names its view or style sheet file by the type asked for.
            if (!File.Exists(path) && type == typeof(VisualTreeAsset)) path += ".uxml";
            if (!File.Exists(path) && type == typeof(StyleSheet)) path = AddressablePath(key) + ".uss";
            if (!File.Exists(path))
            {
                if (!key.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) return null;
                path = Path.Combine(Root, "placeholder.png");
            }

            // As Addressables do, one key gives one asset: later loads get the same object.
            if (!s_Loaded.TryGetValue(key, out object asset))
            {
                asset = LoadFile(path, type, Path.GetFileNameWithoutExtension(key));
                s_Loaded[key] = asset;
            }

            return asset;
        }

        private static IEnumerable<object> LoadLabel(string label, Type type)
        {
            string folder = Path.Combine(Root, "Addressables", "Labels", label);
            if (!Directory.Exists(folder)) return null;
            return Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, type, Path.GetFileNameWithoutExtension(f))).ToList();
        }

        private static object LoadFile(string path, Type type, string name)
        {
            string lower = path.ToLowerInvariant();
            if (lower.EndsWith(".uxml")) return VisualTreeAsset.FromFile(path);
            if (lower.EndsWith(".uss")) return new StyleSheet { name = name };
            if (lower.EndsWith(".png")) return LoadTexture(path, name);
            if (lower.EndsWith(".mat")) return LoadMaterial(path);
            if (lower.EndsWith(".prefab")) return LoadPrefab(path);
            if (lower.EndsWith(".asset.json")) return LoadScriptableObject(path, type);
            return new TextAsset(File.ReadAllBytes(path)) { name = name };
        }

        private static Texture2D LoadTexture(string path, string name)
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            texture.name = name;
            return texture;
        }

        private static Object LoadScriptableObject(string path, Type type)
        {
            var asset = ScriptableObject.CreateInstance(type);
            JsonConvert.PopulateObject(File.ReadAllText(path), asset);
            asset.name = Path.GetFileName(path).Replace(".asset.json", "");
            return asset;
        }

        private static Material LoadMaterial(string path)
        {
            JObject description = JObject.Parse(File.ReadAllText(path));
            var material = new Material(Shader.Find((string)description["shader"] ?? "Standard"))
            {
                name = (string)description["name"] ?? Path.GetFileNameWithoutExtension(path)
            };
            if (description["color"] is JArray c)
            {
                material.color = new Color((float)c[0], (float)c[1], (float)c[2], c.Count > 3 ? (float)c[3] : 1f);
            }

            return material;
        }

        /// <summary>
        /// A prefab description: {"name", "active"?, "tag"?, "position"?: [x,y,z], "scale"?: [x,y,z],
        /// "components": [{"type": full type name, "fields": {name: value}}], "children": [same]}.
        /// A field value is plain JSON, except for fields of a UnityEngine.Object type: "@a/b" is the GameObject
        /// at that path under the prefab root ("@" alone the root), "@a/b:TypeName" a component on it; a Mesh
        /// named by a PrimitiveType ("Cube") is that primitive's mesh; any other string is an Addressables key.
        /// The prefab sits under an inactive holder, so it is not in the live scene and its scripts do not run
        /// until it is instantiated.
        /// </summary>
        private static GameObject LoadPrefab(string path)
        {
            if (s_PrefabHolder == null)
            {
                s_PrefabHolder = new GameObject("[Addressables prefabs]");
                s_PrefabHolder.SetActive(false);
            }

            JObject description = JObject.Parse(File.ReadAllText(path));
            var fields = new List<(Component component, JObject fields)>();
            GameObject root = BuildNode(description, s_PrefabHolder.transform, fields);
            foreach ((Component component, JObject values) in fields)
            {
                foreach (JProperty property in values.Properties())
                {
                    SetField(component, property.Name, property.Value, root);
                }
            }

            return root;
        }

        private static GameObject BuildNode(JObject description, Transform parent, List<(Component, JObject)> fields)
        {
            var go = new GameObject((string)description["name"] ?? "GameObject");
            go.transform.SetParent(parent, false);
            if (description["tag"] != null) go.tag = (string)description["tag"];
            if (description["active"] != null) go.SetActive((bool)description["active"]);
            if (description["position"] is JArray p) go.transform.localPosition = new Vector3((float)p[0], (float)p[1], (float)p[2]);
            if (description["scale"] is JArray s) go.transform.localScale = new Vector3((float)s[0], (float)s[1], (float)s[2]);
            foreach (JObject component in description["components"] ?? new JArray())
            {
                string typeName = (string)component["type"];
                Type type = FindType(typeName) ?? throw new InvalidDataException($"Prefab {description["name"]}: no component type {typeName}");
                Component added = go.AddComponent(type);
                if (component["fields"] is JObject values) fields.Add((added, values));
            }

            foreach (JObject child in description["children"] ?? new JArray())
            {
                BuildNode(child, go.transform, fields);
            }

            return go;
        }

        private static void SetField(Component component, string name, JToken value, GameObject root)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = null;
            for (Type t = component.GetType(); t != null && field == null; t = t.BaseType) field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
            PropertyInfo property = field == null ? component.GetType().GetProperty(name, flags) : null;
            Type valueType = field?.FieldType ?? property?.PropertyType
                ?? throw new InvalidDataException($"Prefab: {component.GetType().Name} has no field {name}");
            object converted;
            if (typeof(Object).IsAssignableFrom(valueType) && value.Type == JTokenType.String)
            {
                converted = ResolveObject((string)value, valueType, root);
            }
            else
            {
                converted = value.ToObject(valueType);
            }

            if (field != null) field.SetValue(component, converted);
            else property.SetValue(component, converted);
        }

        private static object ResolveObject(string text, Type type, GameObject root)
        {
            if (text.StartsWith("@", StringComparison.Ordinal))
            {
                string[] parts = text.Substring(1).Split(':');
                GameObject target = parts[0].Length == 0 ? root : root.transform.Find(parts[0])?.gameObject;
                if (target == null) throw new InvalidDataException($"Prefab {root.name}: no child {parts[0]}");
                if (parts.Length > 1) return target.GetComponent(FindType(parts[1]) ?? type);
                return type == typeof(GameObject) ? target : (object)target.GetComponent(type);
            }

            if (type == typeof(Mesh) && Enum.TryParse(text, out PrimitiveType primitive)) return Mesh.CreatePrimitiveMesh(primitive);
            return LoadAddressable(text, type);
        }

        private static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name, false);
                if (type != null) return type;
            }

            return null;
        }
    }
}
