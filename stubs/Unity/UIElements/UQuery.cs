// Stand-in for Unity's UQuery (UnityEngine.UIElements.UQueryBuilder<T>, UQueryExtensions; UIElementsModule):
// finds elements by type, name and classes, depth-first from the root (the root itself included). A query is
// evaluated each time it is read, so a kept query sees later changes of the tree.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public struct UQueryBuilder<T> where T : VisualElement
    {
        private readonly VisualElement _root;
        private readonly List<string> _names;
        private readonly List<string> _classes;
        private readonly List<Func<T, bool>> _where;

        public UQueryBuilder(VisualElement visualElement)
        {
            _root = visualElement;
            _names = new List<string>();
            _classes = new List<string>();
            _where = new List<Func<T, bool>>();
        }

        public UQueryBuilder<T> Name(string name)
        {
            if (name != null) _names.Add(name);
            return this;
        }

        public UQueryBuilder<T> Class(string classname)
        {
            if (classname != null) _classes.Add(classname);
            return this;
        }

        public UQueryBuilder<T> Where(Func<T, bool> selectorPredicate)
        {
            _where.Add(selectorPredicate);
            return this;
        }

        /// <summary>
        /// Gives back the builder itself; Unity's Build returns a UQueryState&lt;T&gt;, which can
        /// be rerun on another root with RebuildOn.
        /// </summary>
        public UQueryBuilder<T> Build() => this;

        public static implicit operator T(UQueryBuilder<T> s) => s.First();

        private bool Matches(VisualElement e, out T t)
        {
            t = e as T;
            if (t == null) return false;
            foreach (var n in _names) if (e.name != n) return false;
            foreach (var c in _classes) if (!e.ClassListContains(c)) return false;
            foreach (var w in _where) if (!w(t)) return false;
            return true;
        }

        private void Collect(VisualElement e, List<T> result, bool firstOnly)
        {
            if (Matches(e, out var t))
            {
                result.Add(t);
                if (firstOnly) return;
            }
            for (int i = 0; i < e.hierarchy.childCount; i++)
            {
                Collect(e.hierarchy[i], result, firstOnly);
                if (firstOnly && result.Count > 0) return;
            }
        }

        public List<T> ToList()
        {
            var result = new List<T>();
            if (_root != null) Collect(_root, result, false);
            return result;
        }

        public void ToList(List<T> results) => results.AddRange(ToList());

        public T First()
        {
            var result = new List<T>();
            if (_root != null) Collect(_root, result, true);
            return result.Count > 0 ? result[0] : null;
        }

        public T Last()
        {
            var all = ToList();
            return all.Count > 0 ? all[all.Count - 1] : null;
        }

        public T AtIndex(int index)
        {
            var all = ToList();
            return index >= 0 && index < all.Count ? all[index] : null;
        }

        public void ForEach(Action<T> funcCall)
        {
            foreach (var e in ToList()) funcCall(e);
        }

        public List<T2> ForEach<T2>(Func<T, T2> result)
        {
            var list = new List<T2>();
            foreach (var e in ToList()) list.Add(result(e));
            return list;
        }
    }

    public static class UQueryExtensions
    {
        public static UQueryBuilder<VisualElement> Query(this VisualElement e, string name = null, params string[] classes)
            => Query<VisualElement>(e, name, classes);

        public static UQueryBuilder<VisualElement> Query(this VisualElement e, string name = null, string className = null)
            => Query<VisualElement>(e, name, className);

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement
        {
            var q = new UQueryBuilder<T>(e).Name(name);
            if (classes != null) foreach (var c in classes) q = q.Class(c);
            return q;
        }

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
            => new UQueryBuilder<T>(e).Name(name).Class(className);

        public static UQueryBuilder<VisualElement> Query(this VisualElement e) => new UQueryBuilder<VisualElement>(e);

        public static VisualElement Q(this VisualElement e, string name = null, params string[] classes) => Query<VisualElement>(e, name, classes).First();
        public static VisualElement Q(this VisualElement e, string name = null, string className = null) => Query<VisualElement>(e, name, className).First();
        public static T Q<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement => Query<T>(e, name, classes).First();
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement => Query<T>(e, name, className).First();
    }
}
