// Stand-in for Unity's coroutine scheduler (UnityEngine.CoreModule): steps IEnumerators per frame, honouring
// null, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, nested IEnumerators and Coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal enum Phase { AfterUpdate, EndOfFrame }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string invokeName = null)
        {
            var c = new Coroutine { Owner = owner, InvokeName = invokeName };
            c.Stack.Push(routine);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c == null) return;
            c.Done = true;
            s_Running.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Running.Where(c => ReferenceEquals(c.Owner, owner) && c.Stack.Contains(routine)).ToList())
                Stop(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.Where(c => ReferenceEquals(c.Owner, owner)).ToList())
                Stop(c);
        }

        internal static void StopInvokes(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in s_Running.Where(c => ReferenceEquals(c.Owner, owner) && c.InvokeName != null && (name == null || c.InvokeName == name)).ToList())
                Stop(c);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name) =>
            s_Running.Any(c => ReferenceEquals(c.Owner, owner) && c.InvokeName != null && (name == null || c.InvokeName == name));

        internal static void Advance(Phase phase)
        {
            foreach (Coroutine c in s_Running.ToList())
            {
                if (c.Done) continue;
                if (c.Owner == null) { Stop(c); continue; }
                if (IsReady(c, phase)) Step(c);
            }
        }

        private static bool IsReady(Coroutine c, Phase phase)
        {
            switch (c.Waiting)
            {
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame;
                case WaitForSeconds _:
                    return phase == Phase.AfterUpdate && Time.time >= c.ResumeAt;
                case Coroutine other:
                    return other.Done;
                case AsyncOperation op:
                    return op.isDone;
                // Unity has no special case for a yielded Task and resumes after one frame, but
                // this stub waits until the task has completed.
                case System.Threading.Tasks.Task task:
                    return task.IsCompleted;
                default:
                    return phase == Phase.AfterUpdate && Time.frameCount > c.WaitFrame;
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.Done)
            {
                if (c.Stack.Count == 0)
                {
                    Stop(c);
                    return;
                }
                IEnumerator top = c.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.Owner);
                    Stop(c);
                    return;
                }
                if (!more)
                {
                    c.Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                c.Waiting = y;
                c.WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.ResumeAt = Time.time + w.Seconds;
                return;
            }
        }
    }
}
