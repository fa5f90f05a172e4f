/*
 * Lets code that has no MonoBehaviour of its own run Unity coroutines by routing them through one
 * hidden component created by Setup. Setup must run before any start, stop or timing helper is
 * called.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    public static class StaticCoroutineManager
    {
        internal class CoroutineManager : MonoBehaviour { }

        /// <summary>
        /// Null until Setup runs, so any call made before then throws NullReferenceException.
        /// </summary>
        private static MonoBehaviour _component;

        public static void StartCoroutine(IEnumerator routine)
        {
            _component.StartCoroutine(routine);
        }

        public static void StopCoroutine(IEnumerator routine)
        {
            _component.StopCoroutine(routine);
        }

        public static void Setup()
        {
            // Each call creates another GameObject and repoints the field, while coroutines
            // already started keep running on the earlier one.
            _component = new GameObject("MelveNex.Core.Helpers.StaticCoroutineManager").AddComponent<CoroutineManager>();
        }

        public static void DoActionAfterSeconds(System.Action action, float seconds)
        {
            IEnumerator test()
            {
                yield return new WaitForSeconds(seconds);
                action.Invoke();
            }
            StaticCoroutineManager.StartCoroutine(test());
        }

        public static void DoEveryFrame(System.Action action)
        {
            DoEveryNFrames(action, 1);
        }

        public static void DoEveryNFrames(System.Action action, int n)
        {
            IEnumerator test()
            {
                int frameCounter = 0;
                while (true)
                {

                    yield return null;
                    frameCounter++;
                    // Counting starts only after the first yielded frame, so with n = 3 the action
                    // fires on frames 3, 6, 9 and never on the starting frame. n must be at least
                    // 1; for smaller n the counter starts above n and keeps rising.
                    if (frameCounter == n)
                    {
                        frameCounter = 0;
                        action.Invoke();
                    }
                }
            }
            StaticCoroutineManager.StartCoroutine(test());
        }

    }
}
