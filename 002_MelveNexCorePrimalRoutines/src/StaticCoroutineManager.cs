/*
 * Runs Unity coroutines for static code by routing every start and stop through one component,
 * which Setup creates on a new GameObject and which must exist before any other method here is
 * called. The helpers wrap an action in a local iterator that waits a time or frame count and runs
 * it once, or repeats it every n frames until UnityApplication.Quitting is set.
 */
using System;
using System.Collections;
using MelveNex.Core.Helpers;
using MelveNex.Core.PrimalAppState;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    public static class StaticCoroutineManager
    {
        internal class CoroutineManager : MonoBehaviour {}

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
            _component = new GameObject("MelveNex.Core.Helpers.StaticCoroutineManager").AddComponent<CoroutineManager>();
        }

        public static void DoActionAfterSeconds(Action action, float seconds)
        {
            IEnumerator coroutine()
            {
                yield return new WaitForSeconds(seconds);
                action();
            }

            StartCoroutine(coroutine());
        }
        
        public static void DoActionAfterFrames(Action action, int frames)
        {
            IEnumerator coroutine()
            {
                // With frames of 0 or less the loop never yields, so the action runs immediately
                // inside the StartCoroutine call.
                for (var i = 0; i < frames; i++)
                {
                    yield return null;
                }

                action();
            }

            StartCoroutine(coroutine());
        }

        //Does the Action every frame; ends when the application quits
        public static void DoEveryFrame(Action action)
        {
            DoEveryNFrames(action, 1);
        }

        //Does the given Action every n frames; ends when the application quits
        public static void DoEveryNFrames(Action action, int n)
        {
            IEnumerator DoEveryNFramesUntilQuit()
            {
                var frameCounter = 0;
                
                do
                {
                    yield return null;
                    frameCounter++;
                    // The first yield comes before counting, so with n = 3 the action runs on the
                    // third, sixth and later multiples of three frames after the call; an n of 0
                    // or less never matches, so the action never runs.
                    if (frameCounter == n)
                    {
                        frameCounter = 0;
                        action();
                    }
                } while (!UnityApplication.Quitting);
            }

            StartCoroutine(DoEveryNFramesUntilQuit());
        }
    }
}
