// Stand-in for the Unity player's built-in asset store: Resources.Load answers from a folder of plain files
// (<root>/Resources/<path>.asset.json for a ScriptableObject, <path>.txt/.json/.bytes for a TextAsset,
// <path>.png for a Texture2D), so the program finds its assets by the keys it uses.
using System;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine.StandIn
{
    public static class AssetFolder
    {
        public static string Root { get; private set; }

        /// <summary>Points Resources at the given Assets folder.</summary>
        public static void Install(string root)
        {
            Root = root;
            Resources.Loader = LoadResource;
        }

        private static Object LoadResource(string path, Type type)
        {
            string basePath = Path.Combine(Root, "Resources", path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(basePath + ".asset.json"))
            {
                var asset = ScriptableObject.CreateInstance(type);
                JsonConvert.PopulateObject(File.ReadAllText(basePath + ".asset.json"), asset);
                asset.name = Path.GetFileName(path);
                return asset;
            }

            if (type.IsAssignableFrom(typeof(Texture2D)) && File.Exists(basePath + ".png"))
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(basePath + ".png"));
                texture.name = Path.GetFileName(path);
                return texture;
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
    }
}
