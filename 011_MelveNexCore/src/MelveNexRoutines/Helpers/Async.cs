/*
 * Frame-based async helpers for Unity that count each Task.Yield as one frame, poll a condition,
 * run an action over time, or repeat a task until a condition holds. Waits stop early when
 * UnityApplication.Quitting is set or a cancellation is requested. The WaitUntilTrue overloads
 * report both a timeout and quitting by throwing WaitedTooLongException. EndOfFrame turns a
 * coroutine on StaticCoroutineManager into an awaitable task.
 */
using System;
using System.Threading.Tasks;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Helpers;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Helpers
{
    public static class Async
    {
        public const int DefaultCheckInterval = 1;
        public const int DefaultFramesToWait = 60;
        public const float DefaultSecondsToWait = 1f;

        public static async Task WaitForFrames(int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                await Task.Yield();
            }
        }

        /// <summary>
        /// Returns the number of frames counted when check first passes, and a negative
        /// maxFramesToWait means no limit. Each pass costs checkInterval + 1 frames. With
        /// checkInterval 1 and a limit of 60, the check runs at frames 1, 3, ..., 59, and the call
        /// throws once the count reaches 60.
        /// </summary>
        public static async Task<int> WaitUntilTrue(Func<bool> check, int maxFramesToWait = -1, int checkInterval = DefaultCheckInterval, System.Threading.CancellationTokenSource cts = null)
        {
            if (maxFramesToWait < 0 && cts == null)
            {
                Debug.LogWarning("Waiting indefinitely without cancellation.");
            }

            var framesWaited = 0;
            while (maxFramesToWait < 0 || framesWaited < maxFramesToWait)
            {
                if (cts?.Token.IsCancellationRequested == true)
                {
                    throw new TaskCanceledException("Task cancelled by request.");
                }

                if (UnityApplication.Quitting) break;

                for (var i = 0; i < checkInterval; i++)
                {
                    await Task.Yield();
                    framesWaited += 1;
                }
                if (check())
                {
                    return framesWaited;
                }

                await Task.Yield();
                framesWaited += 1;
            }

            throw new WaitedTooLongException();
        }

        /// <summary>
        /// In this variant the check is asynchronous and the limit is measured with Time.time from
        /// the call. Each checkTask is awaited to completion before the next pass.
        /// </summary>
        public static async Task WaitUntilTrue(Func<Task<bool>> checkTask, int maxSecondsToWait, int checkInterval = DefaultCheckInterval, System.Threading.CancellationTokenSource cts = null)
        {
            var timeAtStart = Time.time;
            
            while (Time.time - timeAtStart < maxSecondsToWait)
            {
                if (cts?.Token.IsCancellationRequested == true)
                {
                    throw new TaskCanceledException("Task cancelled by request.");
                }
                
                if (UnityApplication.Quitting) break;

                for (var i = 0; i < checkInterval; i++)
                {
                    await Task.Yield();
                }

                if (await checkTask())
                {
                    return;
                }

                await Task.Yield();
            }

            throw new WaitedTooLongException();
        }

        /// <summary>
        /// Sums Time.deltaTime over the yielded frames and returns that total when check passes. A
        /// negative maxSecondsToWait means no limit, and this overload takes no cancellation
        /// source.
        /// </summary>
        public static async Task<float> WaitUntilTrue(Func<bool> check, float maxSecondsToWait, int checkInterval = DefaultCheckInterval)
        {
            var secondsWaited = 0f;
            while (maxSecondsToWait < 0 || secondsWaited < maxSecondsToWait)
            {
                if (UnityApplication.Quitting) break;

                for (var i = 0; i < checkInterval; i++)
                {
                    await Task.Yield();
                    secondsWaited += Time.deltaTime;
                }

                if (check())
                {
                    return secondsWaited;
                }

                await Task.Yield();
                secondsWaited += Time.deltaTime;
            }

            throw new WaitedTooLongException();
        }

        /// <summary>
        /// Completes with true once WaitForEndOfFrame has passed in a coroutine, which then sets
        /// the TaskCompletionSource result.
        /// </summary>
        public static async Task<bool> EndOfFrame()
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            StaticCoroutineManager.StartCoroutine(Coroutine());
            return await taskCompletionSource.Task;

            System.Collections.IEnumerator Coroutine()
            {
                yield return new WaitForEndOfFrame();
                taskCompletionSource.SetResult(true);
            }
        }

        /// <summary>
        /// Runs action at least once, then once per yielded frame until quitting. Being async void,
        /// it cannot be awaited and hands control back to the caller at the first yield.
        /// </summary>
        public static async void DoEveryFrame(Action action)
        {
            do
            {
                action();
                await Task.Yield();
            } while (!UnityApplication.Quitting);
        }

        public static void DoRepeatedlyUntilApplicationQuits(Func<Task> newTask, int periodInFrames = DefaultCheckInterval)
        {
            DoRepeatedlyUntil(newTask, () => UnityApplication.Quitting, periodInFrames);
        }

        /// <summary>
        /// Awaits each task fully, waits periodInFrames frames, and only then checks
        /// conditionIsMet, so the task runs at least once even if the condition already holds.
        /// </summary>
        public static async void DoRepeatedlyUntil(Func<Task> newTask, Func<bool> conditionIsMet, int periodInFrames = DefaultCheckInterval)
        {
            do
            {
                await newTask();
                for (var i = 0; i < periodInFrames; i++)
                {
                    await Task.Yield();
                }
            } while (!conditionIsMet());
        }

        public static async Task DoAfterMilliseconds(Action action, int msToWait)
        {
            // A negative delay returns without running the action.
            if (msToWait < 0) return;

            await Task.Delay(msToWait);
            action();
        }

        public static async Task DoSmoothAction(Func<float, Task> action, float secondsDuration)
        {
            try
            {
                await _DoSmoothAction(action, secondsDuration);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Advances t by elapsed Time.deltaTime over secondsDuration, clamped to 1, and calls
        /// action once per frame until t reaches 1. For a 0.5 second duration at 0.2 seconds per
        /// frame, action receives 0.4, then 0.8, then 1.
        /// </summary>
        private static async Task _DoSmoothAction(Func<float, Task> action, float secondsDuration)
        {
            var elapsedTime = 0f;
            var t = 0f;

            while (t < 1f)
            {
                elapsedTime += Time.deltaTime;
                t = Mathf.Min(1, elapsedTime / secondsDuration);
                await action(t);

                // Break the loop if you've already done a bit over secondsDuration for responsiveness and to avoid large values of t in action
                if (t > 1f)
                {
                    break;
                }

                await Task.Yield(); // Wait for the next frame
            }
        }
    }
}
