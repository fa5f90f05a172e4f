/*
 * Each frame, sets a hover light's radius in proportion to the distance between the main camera
 * and the primary pointer's cursor.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Plugins.elleLin.Modules.MixedReality.ModifiedMRTKPrefabs.PointersAndCursors {
    public class HoverLightHelper : MonoBehaviour {
        public HoverLight hoverLight;
        public float hoverLightRadiusOverCameraDistance = 0.1f;
        public float minHoverLightRadius = 0.03f;
        public float maxHoverLightRadius = 1f;

        [SerializeField] float cameraDistance;
        Camera _camera;

        void Start() {
            _camera = Camera.main;
        }

        void Update() {
            Vector3 focusedObjectPosition = CoreServices.InputSystem.FocusProvider.PrimaryPointer.BaseCursor
                .GameObjectReference.transform.position;
            cameraDistance = (focusedObjectPosition - _camera.transform.position).magnitude;

            // With the defaults the radius is 0.1 times the distance, clamped to 0.03 to 1. A
            // cursor 2 units away gives 0.2, and one 0.2 units away gives 0.02, which is raised to
            // 0.03.
            hoverLight.Radius = Mathf.Clamp(hoverLightRadiusOverCameraDistance * cameraDistance, minHoverLightRadius,
                maxHoverLightRadius);
        }
    }
}
