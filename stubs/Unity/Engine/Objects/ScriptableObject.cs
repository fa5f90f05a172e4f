// Stand-in for Unity's UnityEngine.ScriptableObject (UnityEngine.CoreModule): data assets created in code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        private static readonly List<ScriptableObject> s_All = new List<ScriptableObject>();

        public ScriptableObject()
        {
            s_All.Add(this);
        }

        internal static IEnumerable<ScriptableObject> AllLive() => s_All.Where(s => !s.m_Destroyed).ToList();

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Lifecycle.Invoke(so, "Awake", null);
            Lifecycle.Invoke(so, "OnEnable", null);
            return so;
        }

        internal override Object CloneObject()
        {
            var copy = (ScriptableObject)base.CloneObject();
            s_All.Add(copy);
            return copy;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            Lifecycle.Invoke(this, "OnDisable", null);
            Lifecycle.Invoke(this, "OnDestroy", null);
            base.DestroyNow();
            s_All.Remove(this);
        }
    }
}
