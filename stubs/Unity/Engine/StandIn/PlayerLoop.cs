// Stand-in for Unity's player loop (stand-in only API, driven by stubs/Player and tests): one RunFrame call is one
// frame: time advances, posted main-thread callbacks run, Start/Update/LateUpdate are called on active enabled
// MonoBehaviours, coroutines advance, and objects passed to Destroy are destroyed at the end of the frame. Quit is the
// player quitting (Application.quitting, then OnApplicationQuit).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UnityEngine.StandIn
{
    public static class PlayerLoop
    {
        private static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        private static readonly List<(Object obj, float at)> s_PendingDestroy = new List<(Object, float)>();
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_LastReal;

        /// <summary>Seconds of game time per frame; 0 means real elapsed time.</summary>
        public static float FrameDeltaTime { get; set; } = 1f / 60f;

        internal static float RealtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;

        /// <summary>Installs the main-thread SynchronizationContext on the calling thread.</summary>
        public static void Install() => MainThreadContext.Install();

        internal static void Register(Behaviour b)
        {
            if (!s_Behaviours.Contains(b)) s_Behaviours.Add(b);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (s_PendingDestroy.Any(p => ReferenceEquals(p.obj, obj))) return;
            s_PendingDestroy.Add((obj, Time.time + Math.Max(0f, delay)));
        }

        /// <summary>
        /// The player quits: Application.quitting is raised, then OnApplicationQuit is sent to the active scripts. Returns
        /// whether the async void calls that those started are still running (their awaits go on in the frames).
        /// </summary>
        public static Func<bool> Quit()
        {
            Application.RaiseQuitting();
            var context = new QuitContext();
            System.Threading.SynchronizationContext previous = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                foreach (MonoBehaviour mb in s_Behaviours.OfType<MonoBehaviour>().Where(b => !b.m_Destroyed && b.isActiveAndEnabled).ToList())
                    Lifecycle.Invoke(mb, "OnApplicationQuit", null);
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
            }
            return () => context.Running > 0;
        }

        /// <summary>The main thread's context for the quit messages, counting the async void calls started under it.</summary>
        private sealed class QuitContext : System.Threading.SynchronizationContext
        {
            internal int Running;
            public override void OperationStarted() => System.Threading.Interlocked.Increment(ref Running);
            public override void OperationCompleted() => System.Threading.Interlocked.Decrement(ref Running);
            public override void Post(System.Threading.SendOrPostCallback d, object state) => MainThreadContext.Instance.Post(d, state);
            public override void Send(System.Threading.SendOrPostCallback d, object state) => MainThreadContext.Instance.Send(d, state);
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>
        /// One frame, run under the main-thread context as Unity's player loop is, whatever context the caller is in.
        /// </summary>
        public static void RunFrame()
        {
            System.Threading.SynchronizationContext previous = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(MainThreadContext.Instance);
            try
            {
                RunFrameBody();
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static void RunFrameBody()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            float dt = FrameDeltaTime > 0f ? FrameDeltaTime : (float)(now - s_LastReal);
            s_LastReal = now;
            Time.Advance(dt);

            MainThreadContext.RunPending();

            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            List<MonoBehaviour> scripts = s_Behaviours.OfType<MonoBehaviour>().ToList();

            foreach (MonoBehaviour mb in scripts)
            {
                if (mb.m_Started || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                if (Lifecycle.Invoke(mb, "Start", null) is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
            foreach (MonoBehaviour mb in scripts)
                if (mb.m_Started && mb.isActiveAndEnabled) Lifecycle.Invoke(mb, "Update", null);

            Coroutines.Advance(Coroutines.Phase.AfterUpdate);

            foreach (MonoBehaviour mb in scripts)
                if (mb.m_Started && mb.isActiveAndEnabled) Lifecycle.Invoke(mb, "LateUpdate", null);

            MainThreadContext.RunPending();
            ProcessDestroys();
            Coroutines.Advance(Coroutines.Phase.EndOfFrame);
            InputFeed.EndFrame();
        }

        private static void ProcessDestroys()
        {
            List<(Object obj, float at)> due = s_PendingDestroy.Where(p => p.at <= Time.time).ToList();
            foreach ((Object obj, float at) p in due)
            {
                s_PendingDestroy.Remove(p);
                if (!p.obj.m_Destroyed) p.obj.DestroyNow();
            }
        }
    }
}
