/*
 * Shows the target Interactable while it or any of the other Interactables has focus, and hides it
 * once no focus has been seen for a configurable time. Awake turns the component off when
 * references are missing. Update then checks focus each frame and runs the hide countdown.
 */
using Microsoft.MixedReality.Toolkit.UI;
using System.Linq;
using UnityEngine;

namespace MelveNex.UI.MixedReality.Panel.Components
{
    public class ShowTargetOnlyWhenOtherOrTargetHasFocus : MonoBehaviour
    {
        public Microsoft.MixedReality.Toolkit.UI.Interactable target;
        public Microsoft.MixedReality.Toolkit.UI.Interactable[] others;

        public float secondsToWaitBeforeHiding = 2f;

        private float _secondsWaitedBeforeHiding;

        private void Awake()
        {
            if(target == null ||
               others.Length == 0 ||
               others.Any(other => other == null))
            {
                Debug.LogWarning($"Component missing references. Disabling.");
                enabled = false;
            }
        }

        private void Update()
        {
            // Focus on the target keeps it in its current state without advancing the hide timer.
            if(target.HasFocus) { return; }


            if(others.Any(other => other.HasFocus))
            {
                target.gameObject.SetActive(true);

                return;
            }

            // The timer only advances on frames with no focus and is only reset when the target is
            // hidden. With the default of 2 seconds, the target hides after about 2 seconds of
            // such frames have built up.
            if(_secondsWaitedBeforeHiding < secondsToWaitBeforeHiding)
            {
                _secondsWaitedBeforeHiding += Time.deltaTime;

                return;
            }

            _secondsWaitedBeforeHiding = 0;

            target.gameObject.SetActive(false);
        }

    }
}
