/*
 * Holds the state for spacing out repeated triggers of an action: the interval, flags for a recent
 * trigger and for a coroutine still running, and that coroutine.
 */
using System.Collections;

namespace MelveNex.Core.Data
{
	public class TriggerSpacedActionData
	{
		public readonly float SpacedTime;
		public bool RecentlyTriggered;
		public bool CoroutineIsNotDone;
		public IEnumerator CurrentTriggerActionSpaced;

		public TriggerSpacedActionData(float spacedTime)
		{
			SpacedTime = spacedTime;
		}
	}
}
