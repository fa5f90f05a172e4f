// Stand-in for Unity's UnityEngine.JsonUtility (UnityEngine.JSONSerializeModule): JSON of public fields and
// [SerializeField] private fields (no properties), done with Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private sealed class FieldsResolver : DefaultContractResolver
        {
            /// <summary>
            /// Unlike Unity, field types need no [Serializable] attribute to be written here, and
            /// Newtonsoft also handles dictionaries, which Unity skips.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
                        if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        private static JsonSerializerSettings Settings(bool pretty)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = s_Settings.ContractResolver,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Formatting = pretty ? Formatting.Indented : Formatting.None
            };
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) => obj == null ? string.Empty : JsonConvert.SerializeObject(obj, Settings(prettyPrint));

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Top-level arrays and primitives are accepted here, while Unity's JsonUtility only reads
        /// into an object or struct.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return JsonConvert.DeserializeObject(json, type, s_Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
    }
}
