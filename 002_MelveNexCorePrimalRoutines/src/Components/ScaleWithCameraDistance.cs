/*
 * Sets a uniform local scale each frame in proportion to the camera's distance from a measured
 * point, clamped between a minimum and a maximum distance. It can then shift the object by the
 * offset between a pivot and a second transform. Start fills unset references: the main camera,
 * this transform for the measured point and pivot, and the pivot for the second transform. Update
 * reads all of them without checks.
 */
using System;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines.Components
{
    /// <summary>
    /// Resizes the object according to the distance between the measured point and the camera.
    /// </summary>
    public class ScaleWithCameraDistance : MonoBehaviour
    {
        public Camera targetCamera;
        public float scaleFactor = 2;
        public float minScalingDistance = 0.5f;
        public float maxScalingDistance = 1.5f;

        public Transform pointToMeasure;
        public Transform pivot;
        public Transform pivotExternalClamp;

        void Start()
        {
            // Throws when no camera is assigned and no main camera exists.
            if (targetCamera == null && Camera.main == null) throw new Exception("Main camera is null.");

            if (targetCamera == null)
            {
                targetCamera = Camera.main;
            }

            if (pointToMeasure == null)
            {
                pointToMeasure = transform;
            }

            if (pivot == null)
            {
                pivot = transform;
            }

            if (pivotExternalClamp == null)
            {
                pivotExternalClamp = pivot;
            }
        }

        [SerializeField]
        private float cameraDistance;

        void Update()
        {
            var cameraTransform = targetCamera.transform;

            cameraDistance = (pointToMeasure.position - cameraTransform.position).magnitude;

            // Example: scaleFactor 2 with distances 0.5 to 1.5 gives scale 1.0 at 0.3 units, 2.0
            // at 1.0 and 3.0 at 4.
            if (cameraDistance > maxScalingDistance)
            {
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

            if (pivotExternalClamp != pivot)
            {
                // Adds the offset from pivot to pivotExternalClamp, which lands pivot on it when
                // pivot moves with this object; skipped by default, since the clamp falls back to
                // the pivot itself.
                transform.position += pivotExternalClamp.position - pivot.position;
            }
        }
    }
}
