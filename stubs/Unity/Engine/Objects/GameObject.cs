// Stand-in for Unity's UnityEngine.GameObject (UnityEngine.CoreModule): a named, tagged node of the scene
// holding components, with activation, component lookup and scene-wide find by name, path and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> s_All = new List<GameObject>();
        private readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            s_All.Add(this);
            AddComponentInternal(typeof(Transform));
            foreach (Type t in components)
                AddComponent(t);
        }

        /// <summary>Used by the cloner: no Transform added.</summary>
        internal GameObject(bool bare)
        {
            s_All.Add(this);
        }

        internal void SetActiveSelfRaw(bool value) { m_ActiveSelf = value; }

        internal static IEnumerable<GameObject> AllLive() => s_All.Where(g => !g.m_Destroyed).ToList();

        internal List<Component> ComponentsSnapshot() => m_Components.Where(c => !c.m_Destroyed).ToList();

        internal List<Component> ComponentList => m_Components;

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is accepted here, while Unity only allows layers 0 to 31 and reports an error
        /// for others.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// Always the active scene in this stub, whatever scene the object was created in, unlike
        /// Unity, where it is the scene that holds the object.
        /// </summary>
        public Scene scene => SceneManager.GetActiveScene();

        public string tag
        {
            get => m_Tag;
            // Any string is stored here, and null or empty becomes "Untagged", while Unity rejects
            // a tag that is not defined in the project; CompareTag and the find-by-tag methods
            // below likewise just compare strings and report no error for an unknown tag.
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = transform != null ? transform.parent : null;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            List<GameObject> hierarchy = SelfAndDescendants();
            var before = hierarchy.Select(g => g.activeInHierarchy).ToList();
            m_ActiveSelf = value;
            for (int i = 0; i < hierarchy.Count; i++)
            {
                bool now = hierarchy[i].activeInHierarchy;
                if (now == before[i]) continue;
                foreach (Component c in hierarchy[i].ComponentsSnapshot())
                {
                    if (!(c is Behaviour b)) continue;
                    if (now) Lifecycle.OnBecameActive(b);
                    else Lifecycle.OnBecameInactive(b);
                }
            }
        }

        internal List<GameObject> SelfAndDescendants()
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                list.Add(t.gameObject);
                foreach (Transform child in t.ChildList)
                    Walk(child);
            }
            Walk(transform);
            return list;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentInternal(componentType);
            if (c is Behaviour b && activeInHierarchy)
                Lifecycle.OnBecameActive(b);
            return c;
        }

        private Component AddComponentInternal(Type componentType)
        {
            if (componentType == typeof(Transform) && transform != null) return transform;
            // RequireComponent and DisallowMultipleComponent attributes are not checked here, so
            // required components are not added and duplicates are allowed, unlike Unity's
            // AddComponent.
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.AttachTo(this);
            m_Components.Add(c);
            if (c is Transform t) transform = t;
        }

        internal void DetachComponent(Component c) => m_Components.Remove(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));

        public Component GetComponent(string type) =>
            m_Components.FirstOrDefault(c => !c.m_Destroyed && c.GetType().Name == type);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object o && o == null);
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive) =>
            GetComponentsInChildren(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return Array.Empty<Component>();
            var found = new List<Component>();
            foreach (GameObject g in SelfAndDescendants())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                found.AddRange(g.GetComponents(type));
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);

        public Component GetComponentInParent(Type type, bool includeInactive) =>
            GetComponentsInParent(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                found.AddRange(t.gameObject.GetComponents(type));
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in ComponentsSnapshot())
                if (c is MonoBehaviour mb)
                    Lifecycle.Invoke(mb, methodName, value);
        }

        // ---- find ----

        /// <summary>Active GameObject by name, or by path ("a/b/c"; a leading "/" pins the first part to a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject g in AllLive())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && rooted) ok = t.parent == null;
                if (ok) return g;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            AllLive().Where(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.CreatePrimitiveMesh(type);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Plane:
                case PrimitiveType.Quad: go.AddComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh; break;
                default: go.AddComponent<BoxCollider>(); break;
            }
            return go;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            foreach (GameObject g in SelfAndDescendants().AsEnumerable().Reverse())
            {
                foreach (Component c in g.ComponentsSnapshot())
                    if (c is Behaviour b) Lifecycle.OnDestroying(b, g.activeInHierarchy);
            }
            foreach (GameObject g in SelfAndDescendants())
            {
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
                s_All.Remove(g);
            }
            transform.DetachFromParent();
        }
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }
}
