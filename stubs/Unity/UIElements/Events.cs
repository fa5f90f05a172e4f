// Stand-in for Unity's UI Toolkit event system (UnityEngine.UIElements, UIElementsModule): EventBase,
// EventBase<T> with GetPooled, IEventHandler, CallbackEventHandler (RegisterCallback/UnregisterCallback,
// SendEvent) and the dispatch: trickle-down from the root to the target, at the target, then bubble-up.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);
    public delegate void EventCallback<in TEventType, in TCallbackArgs>(TEventType evt, TCallbackArgs userArgs);

    public interface IEventHandler
    {
        void SendEvent(EventBase e);
        void HandleEvent(EventBase evt);
        bool HasTrickleDownHandlers();
        bool HasBubbleUpHandlers();
    }

    public abstract class EventBase : IDisposable
    {
        private IEventHandler _target;
        protected EventBase() { Init(); }
        public virtual bool bubbles => true;
        public virtual bool tricklesDown => true;
        public long timestamp { get; private set; }
        public IEventHandler target { get => _target; set => _target = value; }
        public IEventHandler currentTarget { get; internal set; }
        public PropagationPhase propagationPhase { get; internal set; }
        public bool isPropagationStopped { get; private set; }
        public bool isImmediatePropagationStopped { get; private set; }
        public bool isDefaultPrevented { get; private set; }
        public bool dispatch { get; internal set; }
        public void StopPropagation() => isPropagationStopped = true;
        public void StopImmediatePropagation() { isPropagationStopped = true; isImmediatePropagationStopped = true; }
        public void PreventDefault() => isDefaultPrevented = true;
        protected virtual void Init()
        {
            _target = null;
            currentTarget = null;
            propagationPhase = PropagationPhase.None;
            isPropagationStopped = isImmediatePropagationStopped = isDefaultPrevented = false;
            // The timestamp here is wall-clock UTC milliseconds, unlike Unity, where it counts
            // milliseconds since startup. Compare two timestamps only with each other.
            timestamp = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        }
        public virtual void Dispose() { }

        /// <summary>Sends the event along the path root..target: trickle-down, at target, bubble-up, default actions.</summary>
        internal static void Dispatch(EventBase evt, IEventHandler sentTo)
        {
            // A pointer event without a target goes, as Unity's pointer dispatching picks it, to the deepest
            // pickable element at its position (when that lies inside the element it was sent to).
            if (evt.target == null && evt is IPointerEvent pointer && sentTo is VisualElement sentElement && sentElement.panel != null)
            {
                var picked = sentElement.panel.Pick(pointer.position);
                if (picked != null && sentElement.Contains(picked)) evt.target = picked;
            }
            if (evt.target == null)
            {
                evt.target = sentTo;
            }
            var target = evt.target as CallbackEventHandler ?? sentTo as CallbackEventHandler;
            if (target == null)
            {
                return;
            }
            evt.dispatch = true;
            var path = new List<CallbackEventHandler>();
            for (var p = (target as VisualElement)?.hierarchy.parent; p != null; p = p.hierarchy.parent)
            {
                path.Add(p);
            }
            if (evt.tricklesDown)
            {
                evt.propagationPhase = PropagationPhase.TrickleDown;
                for (int i = path.Count - 1; i >= 0 && !evt.isPropagationStopped; i--)
                {
                    path[i].Invoke(evt, TrickleDown.TrickleDown);
                }
            }
            if (!evt.isPropagationStopped)
            {
                evt.propagationPhase = PropagationPhase.AtTarget;
                target.Invoke(evt, TrickleDown.TrickleDown);
                if (!evt.isImmediatePropagationStopped)
                {
                    target.Invoke(evt, TrickleDown.NoTrickleDown);
                }
            }
            if (evt.bubbles)
            {
                evt.propagationPhase = PropagationPhase.BubbleUp;
                for (int i = 0; i < path.Count && !evt.isPropagationStopped; i++)
                {
                    path[i].Invoke(evt, TrickleDown.NoTrickleDown);
                }
            }
            if (!evt.isDefaultPrevented)
            {
                evt.currentTarget = target;
                evt.propagationPhase = PropagationPhase.DefaultActionAtTarget;
                target.ExecuteDefaultActionAtTargetInternal(evt);
                evt.propagationPhase = PropagationPhase.DefaultAction;
                target.ExecuteDefaultActionInternal(evt);
            }
            evt.currentTarget = null;
            evt.propagationPhase = PropagationPhase.None;
            evt.dispatch = false;
        }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        /// <summary>
        /// Every call builds a new event here, and Dispose does nothing. In Unity, GetPooled takes
        /// the event from a pool and Dispose returns it there. An event kept or reused after
        /// Dispose therefore works here, though it would not in Unity.
        /// </summary>
        public static T GetPooled()
        {
            return new T();
        }

        protected static T GetPooled(EventBase e)
        {
            var t = new T();
            if (e != null)
            {
                t.target = e.target;
            }
            return t;
        }
    }

    /// <summary>Holds callbacks per event type and phase; SendEvent dispatches through the tree.</summary>
    public abstract class CallbackEventHandler : IEventHandler
    {
        private sealed class Registration
        {
            public Type EventType;
            public Delegate Callback;
            public object Args;
            public TrickleDown Phase;
            public Action<EventBase> Invoke;
        }

        private List<Registration> _callbacks;

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            Add(typeof(TEventType), callback, null, useTrickleDown, e => callback((TEventType)e));
        }

        public void RegisterCallback<TEventType, TUserArgsType>(EventCallback<TEventType, TUserArgsType> callback, TUserArgsType userArgs,
            TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
        {
            Add(typeof(TEventType), callback, userArgs, useTrickleDown, e => callback((TEventType)e, userArgs));
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            Remove(typeof(TEventType), callback, useTrickleDown);
        }

        public void UnregisterCallback<TEventType, TUserArgsType>(EventCallback<TEventType, TUserArgsType> callback,
            TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
        {
            Remove(typeof(TEventType), callback, useTrickleDown);
        }

        private void Add(Type type, Delegate callback, object args, TrickleDown phase, Action<EventBase> invoke)
        {
            _callbacks ??= new List<Registration>();
            foreach (var r in _callbacks)
            {
                if (r.EventType == type && r.Phase == phase && Equals(r.Callback, callback))
                {
                    r.Args = args;
                    r.Invoke = invoke;
                    return;
                }
            }
            _callbacks.Add(new Registration { EventType = type, Callback = callback, Args = args, Phase = phase, Invoke = invoke });
        }

        private void Remove(Type type, Delegate callback, TrickleDown phase)
        {
            _callbacks?.RemoveAll(r => r.EventType == type && r.Phase == phase && Equals(r.Callback, callback));
        }

        internal void Invoke(EventBase evt, TrickleDown phase)
        {
            if (_callbacks == null || _callbacks.Count == 0)
            {
                return;
            }
            evt.currentTarget = this;
            var type = evt.GetType();
            foreach (var r in _callbacks.ToArray())
            {
                if (evt.isImmediatePropagationStopped)
                {
                    break;
                }
                if (r.Phase == phase && r.EventType == type && _callbacks.Contains(r))
                {
                    r.Invoke(evt);
                }
            }
        }

        public virtual void SendEvent(EventBase e)
        {
            if (e != null)
            {
                EventBase.Dispatch(e, this);
            }
        }

        public virtual void HandleEvent(EventBase evt)
        {
            if (evt != null)
            {
                Invoke(evt, evt.propagationPhase == PropagationPhase.TrickleDown ? TrickleDown.TrickleDown : TrickleDown.NoTrickleDown);
            }
        }

        public bool HasTrickleDownHandlers() => _callbacks != null && _callbacks.Exists(r => r.Phase == TrickleDown.TrickleDown);
        public bool HasBubbleUpHandlers() => _callbacks != null && _callbacks.Exists(r => r.Phase == TrickleDown.NoTrickleDown);

        internal void ExecuteDefaultActionAtTargetInternal(EventBase evt) => ExecuteDefaultActionAtTarget(evt);
        internal void ExecuteDefaultActionInternal(EventBase evt) => ExecuteDefaultAction(evt);
        protected virtual void ExecuteDefaultActionAtTarget(EventBase evt) { }
        protected virtual void ExecuteDefaultAction(EventBase evt) { }
    }
}
