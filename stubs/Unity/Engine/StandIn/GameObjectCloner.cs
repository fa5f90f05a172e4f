// Stand-in for Unity's native object cloning behind Object.Instantiate (UnityEngine.CoreModule): copies a GameObject
// hierarchy with its components and points the copies' references into the copy, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class GameObjectCloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copies = new List<Component>();
            GameObject root = CloneNode(source, map, copies);
            foreach (Component c in copies) Remap(c, map);
            return root;
        }

        private static GameObject CloneNode(GameObject source, Dictionary<Object, Object> map, List<Component> copies)
        {
            var go = new GameObject(true) { name = source.name, tag = source.tag, layer = source.layer };
            go.SetActiveSelfRaw(source.activeSelf);
            map[source] = go;
            foreach (Component c in source.ComponentsSnapshot())
            {
                Component copy;
                if (c is Transform t)
                {
                    var nt = new Transform();
                    go.AttachComponent(nt);
                    nt.localPosition = t.localPosition;
                    nt.localRotation = t.localRotation;
                    nt.localScale = t.localScale;
                    copy = nt;
                }
                else
                {
                    // Copies every field, serialized or not, and shares reference-type values such
                    // as dictionaries with the source; Unity instead creates a new script and
                    // copies only serialized fields, so the others keep their initial values.
                    copy = (Component)c.MemberwiseCopy();
                    copy.ResetIdentity(c.name);
                    if (copy is Behaviour b)
                    {
                        b.m_Awoken = false;
                        b.m_OnEnableCalled = false;
                    }
                    if (copy is MonoBehaviour mb) mb.m_Started = false;
                    go.AttachComponent(copy);
                    copies.Add(copy);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.ChildList.ToArray())
            {
                GameObject childCopy = CloneNode(child.gameObject, map, copies);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>
        /// Only direct fields, arrays and List&lt;T&gt; holding Objects are pointed into the copy;
        /// Unity also remaps references held inside nested serializable classes and structs.
        /// </summary>
        private static void Remap(Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !f.FieldType.IsArray) continue;
                    object value = f.GetValue(copy);
                    if (value is Object o)
                    {
                        if (map.TryGetValue(o, out Object mapped)) f.SetValue(copy, mapped);
                    }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var newArray = (Array)array.Clone();
                        for (int i = 0; i < newArray.Length; i++)
                            if (newArray.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) newArray.SetValue(m, i);
                        if (!f.IsInitOnly) f.SetValue(copy, newArray);
                    }
                    else if (value is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)
                             && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]) && !f.IsInitOnly)
                    {
                        var newList = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object e in list)
                            newList.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                        f.SetValue(copy, newList);
                    }
                }
            }
        }

        /// <summary>Awake and OnEnable on the copy's active scripts, parents first.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (GameObject g in root.SelfAndDescendants())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.ComponentsSnapshot())
                    if (c is Behaviour b) Lifecycle.OnBecameActive(b);
            }
        }
    }
}
