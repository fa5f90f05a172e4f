/*
 * Holds app-state predicates keyed by GuideAppStateCheck and, once the class is first touched,
 * polls them repeatedly (interval argument 1) until the application quits. When a predicate
 * returns false and no popup exists, it shows one popup offering to restart the active step's
 * section or end the guide. Set and Remove manage single predicates, and Clear drops them all.
 * RemovePopup discards the popup, which lets polling show it again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.MelveNexRoutines.Helpers;
using WelveNia.Container.Advanced;

namespace MelveNex.Modules.Guides
{
    internal static class StateChecks
    {
        /// <summary>
        /// At most one predicate per key, because Set replaces any existing entry.
        /// </summary>
        private static readonly Dictionary<GuideAppStateCheck, Func<bool>> CheckFuncs = new Dictionary<GuideAppStateCheck, Func<bool>>();

        /// <summary>
        /// Non-null while a popup is shown; polling and ShowPopup both use it to avoid creating a
        /// second popup.
        /// </summary>
        private static PopupFloatingWindow _popup = null;

        static StateChecks()
        {
            // The static constructor runs on first access to the class, so polling starts only
            // then.
            MelveNex.Core.MelveNexRoutines.Helpers.Async.DoRepeatedlyUntilApplicationQuits(ShowPopupIfAnyStateCheckFails, 1);
        }

        internal static void Clear()
        {
            CheckFuncs.Clear();
        }

        internal static void RemovePopup()
        {
            if (_popup == null)
            {
                return;
            }
            _popup.RemoveFromHierarchy();
            _popup = null;
        }

        private static Task ShowPopupIfAnyStateCheckFails()
        {
            // While a popup is up, no predicates are evaluated at all.
            if (_popup != null)
            {
                return Task.CompletedTask;
            }
            foreach (var check in CheckFuncs.Values)
            {
                if (!check.Invoke())
                {
                    // ShowPopup returns early once _popup is set, so several failing predicates in
                    // one pass still create a single popup.
                    ShowPopup();
                }
            }
            return Task.CompletedTask;
        }

        internal static void ShowPopup()
        {
            if (_popup != null)
            {
                return;
            }
            _popup = new PopupFloatingWindow(
                "Guide detected invalid app state",
                "Guides sometimes require specific app states to function correctly." +
                "An invalid state had been detected." +
                "Either restart from the current section or exit the guide.",
                "Restart guide",
                "End guide",
                onAccept: ()=>
                {
                    GuidesInterface.Begin(GuideState.ActiveStep.Section);
                    return;
                },
                onCancel: ()=>
                {
                    GuidesInterface.End();
                    return;
                }
            );
        }

        /// <summary>
        /// Removes any earlier predicate for the same key first, because Dictionary.Add would throw
        /// on a duplicate key.
        /// </summary>
        internal static void Set(GuideAppStateCheck check, Func<bool> func)
        {
            if (CheckFuncs.ContainsKey(check))
            {
                Remove(check);
            }
            CheckFuncs.Add(check, func);
        }

        internal static void Remove(GuideAppStateCheck check)
        {
            // Removing a key that was never set does nothing.
            if (!CheckFuncs.ContainsKey(check))
            {
                return;
            }
            CheckFuncs.Remove(check);
        }
    }
}
