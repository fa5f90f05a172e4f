using UnityEngine;

namespace RuntimeSceneGizmo
{
    /// <summary>
    /// The scene gizmo: each frame it turns opposite to the main camera, so its axes show the
    /// world's directions as the camera sees them.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class SceneGizmoRenderer : MonoBehaviour
    {
        private void LateUpdate()
        {
            var mainCamera = Camera.main;
            if (mainCamera == null) return;

            transform.localRotation = Quaternion.Inverse(mainCamera.transform.rotation);
        }
    }
}
