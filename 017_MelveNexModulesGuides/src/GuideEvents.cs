/*
 * Holds the two shared events for step activation and guide end, exposed through GuidesInterface.
 */
using UnityEngine.Events;

namespace MelveNex.Modules.Guides
{
    internal static class GuideEvents
    {
        public static readonly UnityEvent GuideStepActivatedEvent = new UnityEvent();
        public static readonly UnityEvent GuideEndedEvent = new UnityEvent();
    }
}
