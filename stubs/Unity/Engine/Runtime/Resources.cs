// Stand-in for Unity's UnityEngine.Resources / TextAsset (UnityEngine.CoreModule): assets loaded by path through a
// hook the Player sets; nothing registered gives null, as a missing resource does.
using System;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Stand-in only: (path, type) to asset, or null when there is none.</summary>
        public static Func<string, Type, Object> Loader { get; set; }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance) => Loader?.Invoke(path, systemTypeInstance);

        public static T[] LoadAll<T>(string path) where T : Object
        {
            T one = Load<T>(path);
            return one == null ? Array.Empty<T>() : new[] { one };
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load<T>(path) };
            request.Complete();
            return request;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }

        /// <summary>Stand-in only: a text asset over raw bytes.</summary>
        public TextAsset(byte[] bytes) { m_Bytes = bytes ?? Array.Empty<byte>(); }

        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public long dataSize => m_Bytes.Length;
        public override string ToString() => text;
    }
}
