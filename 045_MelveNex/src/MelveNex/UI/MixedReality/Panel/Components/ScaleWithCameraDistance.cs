using UnityEngine;

namespace MelveNex.UI.MixedReality.Panel.Components
{
    /// <summary>
    /// Sets a uniform local scale from the distance between pointToMeasure and the main camera.
    /// </summary>
    public class ScaleWithCameraDistance : MonoBehaviour
    {
        public bool applyScaling = true;
        /// <summary>
        /// a factor which decides how much the scaling needs to be increase as it move away
        /// </summary>
        public float scaleFactor = 2f;

        /// <summary>
        /// below this min distance the scale stays fixed, after that it scale linearly
        /// </summary>
        public float minScalingDistance = 0.5f;

        /// <summary>
        /// at this max distance scale will be fixed
        /// </summary>
        public float maxScalingDistance = 1.5f;

        /// <summary>
        /// the point whose distance to the camera decides the scale
        /// </summary>
        public Transform pointToMeasure;

        /// <summary>
        /// the point of the panel that is kept aligned with the external clamp
        /// </summary>
        public Transform pivot;

        /// <summary>
        /// the point the pivot is moved onto every frame
        /// </summary>
        public Transform pivotExternalClamp;

        /// <summary>
        /// it just for debugging purpose, it shows the distance measured in the last frame
        /// </summary>
        [SerializeField]
        private float cameraDistance;

        private Transform _mainCameraTransform;

        private void Start()
        {
            // If there is no main camera, _mainCameraTransform stays unset and Update will fail
            // whenever applyScaling is true.
            if (Camera.main is null)
            {
                Debug.LogError("Main camera is null");
                return;
            }

            _mainCameraTransform = Camera.main.transform;
        }

        private void Update()
        {
            if (applyScaling)
            {
                cameraDistance = (pointToMeasure.position - _mainCameraTransform.position).magnitude;

                // Scale is scaleFactor times the clamped distance. With the defaults (2, 0.5,
                // 1.5), a distance of 1 gives scale 2, and anything past 1.5 gives 3.
                if (cameraDistance > maxScalingDistance)
                {
                    // keep scaling fixed at this point
                    transform.localScale = scaleFactor * maxScalingDistance * Vector3.one;
                }
                else if (cameraDistance < minScalingDistance)
                {
                    transform.localScale = scaleFactor * minScalingDistance * Vector3.one;
                }
                else
                {
                    transform.localScale = scaleFactor * cameraDistance * Vector3.one;
                }
            }

            // Moves the whole panel by the offset between pivot and clamp, so the pivot lands on
            // the clamp even after the scale change above shifted it. This runs even when
            // applyScaling is false.
            transform.position += pivotExternalClamp.position - pivot.position;
        }
    }
}
