/*
 * Exposes a flag that becomes true once Unity raises its application quitting event.
 */
namespace MelveNex.Core.Helpers {
    using UnityEngine;

    public static class UnityApplication{
        public static bool Quitting { get; private set; }

        static UnityApplication() {
            Application.quitting += () => Quitting = true;
        }
    }
}
