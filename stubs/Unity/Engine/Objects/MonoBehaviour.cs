// Stand-in for Unity's UnityEngine.MonoBehaviour (UnityEngine.CoreModule): scripts driven by the player loop,
// with coroutines and Invoke.
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value) =>
            StartCoroutine((IEnumerator)Lifecycle.Invoke(this, methodName, value));

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

        /// <summary>
        /// Here a repeatRate of 0 repeats the call every frame and a negative one calls once, while
        /// Unity calls once for 0 and throws for other rates up to 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Coroutines.Start(this, InvokeRoutine(methodName, time, repeatRate), methodName);

        private IEnumerator InvokeRoutine(string methodName, float time, float repeatRate)
        {
            if (time > 0f) yield return new WaitForSeconds(time);
            do
            {
                Lifecycle.Invoke(this, methodName, null);
                if (repeatRate < 0f) yield break;
                yield return repeatRate > 0f ? new WaitForSeconds(repeatRate) : null;
            }
            while (true);
        }

        public void CancelInvoke() => Coroutines.StopInvokes(this, null);

        public void CancelInvoke(string methodName) => Coroutines.StopInvokes(this, methodName);

        public bool IsInvoking(string methodName) => Coroutines.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
