// Stand-in for Unity's UnityEngine.Events (UnityEngine.CoreModule): UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        /// <summary>
        /// Always 0. This stub keeps no listeners set in the Inspector, so Invoke calls only those
        /// added with AddListener. Unity counts and calls the serialized ones too.
        /// </summary>
        public int GetPersistentEventCount() => 0;
    }

    /// <summary>Listeners added in code, called in the order added.</summary>
    [Serializable]
    public class UnityEventCore<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        private readonly List<TDelegate> m_Listeners = new List<TDelegate>();

        public void AddListener(TDelegate call) => m_Listeners.Add(call);
        public void RemoveListener(TDelegate call) => m_Listeners.Remove(call);
        public void RemoveAllListeners() => m_Listeners.Clear();
        internal TDelegate[] Snapshot() => m_Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventCore<UnityAction>
    {
        public void Invoke()
        {
            foreach (UnityAction a in Snapshot()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventCore<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in Snapshot()) a(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventCore<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> a in Snapshot()) a(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventCore<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> a in Snapshot()) a(arg0, arg1, arg2);
        }
    }
}
