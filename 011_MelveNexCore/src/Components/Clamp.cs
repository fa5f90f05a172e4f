/*
 * Each frame, shifts this object by the world-space offset from positionFrom to positionTo; Awake
 * disables the component if either reference is unset, so Update never runs without both.
 */
using UnityEngine;

namespace MelveNex.Core.Components
{
    public class Clamp : MonoBehaviour
    {
        public Transform positionFrom;
        public Transform positionTo;

        void Awake()
        {
            if (positionFrom is null || positionTo is null)
            {
                Debug.LogWarning("Clamp is missing a transform reference. Disabling.");
                enabled = false;
            }
        }

        void Update()
        {
            transform.position += positionTo.position - positionFrom.position;
        }
    }
}
