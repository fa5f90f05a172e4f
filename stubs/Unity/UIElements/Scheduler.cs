// Stand-in for Unity's UI Toolkit scheduler (UnityEngine.UIElements.IVisualElementScheduler,
// IVisualElementScheduledItem, TimerState; UIElementsModule). Scheduled actions run from
// UnityEngine.UIElements.StandIn.UIToolkitLoop.Tick, which the Player calls once per frame; as in Unity,
// an element's actions run only while it is attached to a panel.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public struct TimerState
    {
        public long start { get; set; }
        public long now { get; set; }
        public long deltaTime => now - start;
    }

    public interface IVisualElementScheduledItem
    {
        VisualElement element { get; }
        bool isActive { get; }
        void Resume();
        void Pause();
        void ExecuteLater(long delayMs);
        IVisualElementScheduledItem StartingIn(long delayMs);
        IVisualElementScheduledItem Every(long intervalMs);
        IVisualElementScheduledItem Until(Func<bool> stopCondition);
        IVisualElementScheduledItem ForDuration(long durationMs);
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent);
        IVisualElementScheduledItem Execute(Action updateEvent);
    }

    internal sealed class VisualElementScheduler : IVisualElementScheduler
    {
        private readonly VisualElement _owner;
        public VisualElementScheduler(VisualElement owner) { _owner = owner; }
        public IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent) => new ScheduledItem(_owner, timerUpdateEvent);
        public IVisualElementScheduledItem Execute(Action updateEvent) => new ScheduledItem(_owner, _ => updateEvent());
    }

    /// <summary>One scheduled action: a delay, an optional repeat interval, stop condition and duration.</summary>
    internal sealed class ScheduledItem : IVisualElementScheduledItem
    {
        private readonly Action<TimerState> _action;
        private long _startAt;
        private long _interval = -1;
        private long _endAt = long.MaxValue;
        private long _lastRun;
        private Func<bool> _until;

        public ScheduledItem(VisualElement element, Action<TimerState> action)
        {
            this.element = element;
            _action = action;
            _startAt = StandIn.UIToolkitLoop.NowMs;
            _lastRun = _startAt;
            Resume();
        }

        public VisualElement element { get; }
        public bool isActive { get; private set; }

        public void Resume()
        {
            if (isActive) return;
            isActive = true;
            StandIn.UIToolkitLoop.Items.Add(this);
        }

        public void Pause()
        {
            isActive = false;
            StandIn.UIToolkitLoop.Items.Remove(this);
        }

        public void ExecuteLater(long delayMs)
        {
            _startAt = StandIn.UIToolkitLoop.NowMs + delayMs;
            Resume();
        }

        public IVisualElementScheduledItem StartingIn(long delayMs)
        {
            _startAt = StandIn.UIToolkitLoop.NowMs + delayMs;
            return this;
        }

        public IVisualElementScheduledItem Every(long intervalMs)
        {
            _interval = Math.Max(0, intervalMs);
            return this;
        }

        public IVisualElementScheduledItem Until(Func<bool> stopCondition)
        {
            _until = stopCondition;
            return this;
        }

        public IVisualElementScheduledItem ForDuration(long durationMs)
        {
            _endAt = _startAt + durationMs;
            return this;
        }

        /// <summary>Runs the action when it is due; returns false once the item is done.</summary>
        internal bool Tick(long now)
        {
            if (_ranOnce && _interval < 0) return false;
            if (element.panel == null) return true;
            if (_until != null && _until()) return false;
            if (now > _endAt) return false;
            if (now < _startAt) return true;
            if (_ranOnce && now - _lastRun < _interval) return true;
            var state = new TimerState { start = _lastRun, now = now };
            _lastRun = now;
            _ranOnce = true;
            _action(state);
            return _interval >= 0;
        }

        private bool _ranOnce;
    }
}

namespace UnityEngine.UIElements.StandIn
{
    /// <summary>The stand-in's UI frame loop: the Player calls Tick once per frame with the frame's length.</summary>
    public static class UIToolkitLoop
    {
        internal static readonly List<ScheduledItem> Items = new List<ScheduledItem>();
        private static double _now;

        /// <summary>Milliseconds of UI time passed since the start.</summary>
        public static long NowMs => (long)_now;

        /// <summary>Advances UI time and runs the scheduled actions that are due.</summary>
        public static void Tick(float deltaMs)
        {
            _now += Math.Max(0, deltaMs);
            foreach (var item in Items.ToArray())
            {
                if (!item.isActive) continue;
                bool keep;
                try
                {
                    keep = item.Tick(NowMs);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    keep = true;
                }
                if (!keep) item.Pause();
            }
        }
    }
}
