/*
 * Each frame, while a target is set, copies the target's position and scale onto this object. It
 * aims this object from the target toward a look target, tilted 90 degrees about X, copies the
 * target's rotation onto a second transform, and shows or hides this object's renderers to match
 * the target's own active flag.
 */
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines.Components
{
    public class FollowTargetComponent : MonoBehaviour
    {
        [SerializeField]
        private Transform Target;

        [SerializeField]
        private Transform _LookTarget;

        private Quaternion _latestSetRotation;

        /// <summary>
        /// Filled on the first Update with inactive children included, so renderers added to the
        /// hierarchy afterwards are never toggled.
        /// </summary>
        private Renderer[] _renderers;

        [SerializeField]
        private Transform _UndistortedTarget;

        void Update()
        {
            if (Target != null)
            {
                transform.position = Target.position;
                transform.localScale = Target.localScale;

                transform.transform.rotation =
                    Quaternion.LookRotation(_LookTarget.position - Target.position) * Quaternion.Euler(90, 0, 0);
                _UndistortedTarget.transform.rotation = Target.rotation;

                // Hides with the target by its renderers: deactivating this object would stop its own
                // Update, and nothing would turn it back on.
                _renderers ??= GetComponentsInChildren<Renderer>(true);
                foreach (var followerRenderer in _renderers)
                    followerRenderer.enabled = Target.gameObject.activeSelf;
            }
        }
    }
}
