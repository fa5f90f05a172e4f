/*
 * Empty marker component; at most one may sit on a GameObject.
 */
using UnityEngine;

namespace RuntimeSceneGizmo
{
    [DisallowMultipleComponent]
    public sealed class CameraGizmoListener : MonoBehaviour
    {
    }
}
