// Stand-in for Unity's native script lifecycle (UnityEngine.CoreModule): calls Awake/OnEnable/OnDisable/OnDestroy
// and other message methods by name through reflection, as the engine does.
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Lifecycle
    {
        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> s_Methods = new ConcurrentDictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            return s_Methods.GetOrAdd((type, name), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Takes the first method of that name with at most one parameter, whatever
                        // its parameter or return type; Unity checks the message's expected
                        // signature.
                        if (m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) return m;
                    }
                }
                return null;
            });
        }

        internal static bool Has(object target, string name) => FindMethod(target.GetType(), name) != null;

        /// <summary>Calls the message method if the script has one; exceptions are logged, as Unity does.</summary>
        internal static object Invoke(object target, string name, object argument)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
                return null;
            }
        }

        internal static void OnBecameActive(Behaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                PlayerLoop.Register(b);
                Invoke(b, "Awake", null);
            }
            if (b.enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Invoke(b, "OnEnable", null);
            }
        }

        internal static void OnBecameInactive(Behaviour b)
        {
            if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
            CallOnDisable(b);
        }

        internal static void CallOnDisable(Behaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            Invoke(b, "OnDisable", null);
        }

        internal static void OnDestroying(Behaviour b, bool active)
        {
            if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
            CallOnDisable(b);
            if (b.m_Awoken) Invoke(b, "OnDestroy", null);
        }
    }
}
