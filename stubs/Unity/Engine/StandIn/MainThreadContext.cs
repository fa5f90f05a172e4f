// Stand-in for Unity's UnitySynchronizationContext (UnityEngine.CoreModule): callbacks posted from any thread
// (e.g. an await continuation) run on the main thread during PlayerLoop.RunFrame, as in Unity.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine.StandIn
{
    public sealed class MainThreadContext : SynchronizationContext
    {
        private static readonly ConcurrentQueue<(SendOrPostCallback callback, object state, ManualResetEventSlim done)> s_Queue =
            new ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)>();

        private static int s_MainThreadId = -1;

        public static MainThreadContext Instance { get; } = new MainThreadContext();

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == s_MainThreadId;

        public static void Install()
        {
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            SetSynchronizationContext(Instance);
        }

        public override void Post(SendOrPostCallback d, object state) => s_Queue.Enqueue((d, state, null));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim(false);
            s_Queue.Enqueue((d, state, done));
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the callbacks queued so far (those they queue in turn wait for the next call).</summary>
        public static void RunPending()
        {
            int count = s_Queue.Count;
            for (int i = 0; i < count && s_Queue.TryDequeue(out var item); i++)
            {
                try
                {
                    item.callback(item.state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    item.done?.Set();
                }
            }
        }
    }
}
