using System;
using System.Collections;
using MelveNex.Core.Data;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines
{
    /// <summary>
    /// Throttling helpers built on StaticCoroutineManager.
    /// </summary>
    public static class AdvancedCoroutines
    {
        /// <summary>
        /// This function will trigger the action instantly upon first call for "spacedTime" seconds after the first trigger and "spacedTime" since the last call. It will only trigger after "spacedTime" seconds if there are no new calls and the last call was more than "spacedTime" seconds ago.
        /// <para> Example: TriggerSpacedAction(() => Debug.Log("boom!"), 1f);//triggered on: 0  0.1  1.5  1.6  1.7  3. Actions count will be: 1111 </para>
        /// <para> This function keeps track of it's coroutine and will cancel the previous one if it is still running.</para>
        /// </summary>
        public static void TriggerSpacedAction(Action action, TriggerSpacedActionData triggerSpacedActionData)
        {
            // Only one pending coroutine per data object: a new call cancels the pending trailing
            // trigger and schedules its own.
            if (triggerSpacedActionData.CoroutineIsNotDone)
            {
                StaticCoroutineManager.StopCoroutine(triggerSpacedActionData.CurrentTriggerActionSpaced);
            }

            triggerSpacedActionData.CurrentTriggerActionSpaced = TriggerSpacedActionDelegate();
            StaticCoroutineManager.StartCoroutine(triggerSpacedActionData.CurrentTriggerActionSpaced);

            IEnumerator TriggerSpacedActionDelegate()
            {
                triggerSpacedActionData.CoroutineIsNotDone = true;
                // The first call in a quiet period fires at once and marks the burst as started,
                // without waiting.
                if (!triggerSpacedActionData.RecentlyTriggered)
                {
                    // IsCompletedStatic is false for the leading trigger and true for the trailing
                    // one, so listeners can tell an ongoing burst from its end.
                    Update.IsCompletedStatic = false;
                    action();
                    triggerSpacedActionData.RecentlyTriggered = true;
                    yield return new WaitForSeconds(triggerSpacedActionData.SpacedTime);
                    triggerSpacedActionData.RecentlyTriggered = false;
                    triggerSpacedActionData.CoroutineIsNotDone = false;
                    yield break;
                }

                // Later calls are held here; each new call restarts this wait, so the trailing
                // action runs only after SpacedTime seconds with no calls.
                yield return new WaitForSeconds(triggerSpacedActionData.SpacedTime);

                Update.IsCompletedStatic = true;
                action(); // Ensure the trigger happens at the end as well

                if (triggerSpacedActionData.RecentlyTriggered)
                {
                    // The next call after the trailing trigger fires immediately again.
                    triggerSpacedActionData.RecentlyTriggered = false;
                }

                triggerSpacedActionData.CoroutineIsNotDone = false;
                yield break;
            }

        }


    }
}
