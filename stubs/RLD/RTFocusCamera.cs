// Stand-in for Runtime Level Design's RLD.RTFocusCamera: the camera it drives, its settings
// (input, zoom, look-around, move), hotkeys and the orbit point, kept as set. With no input device
// the per-frame call moves nothing.
using UnityEngine;

namespace RLD
{
    public class CameraSettings
    {
        public bool CanProcessInput = true;
    }

    public class CameraZoomSettings
    {
        public bool IsZoomEnabled = true;
        public float OrthoStandardZoomSensitivity = 10f;
        public float PerspStandardZoomSensitivity = 10f;
        public float OrthoSmoothZoomSensitivity = 5f;
        public float PerspSmoothZoomSensitivity = 5f;
    }

    public class CameraLookAroundSettings
    {
        public float StandardLookAroundSensitivity = 1f;
        public float SmoothLookAroundSensitivity = 1f;
    }

    public class CameraMoveSettings
    {
        public float MoveSpeed = 5f;
        public float AccelerationRate = 15f;
    }

    public class CameraHotkeys
    {
        public Hotkeys Orbit = new Hotkeys { LAlt = true };
    }

    public class RTFocusCamera : MonoSingleton<RTFocusCamera>
    {
        /// <summary>Distance in front of the camera used when the orbit point is not given.</summary>
        const float DefaultOrbitDistance = 10f;

        public Camera TargetCamera { get; set; }

        public CameraSettings Settings { get; } = new CameraSettings();
        public CameraZoomSettings ZoomSettings { get; } = new CameraZoomSettings();
        public CameraLookAroundSettings LookAroundSettings { get; } = new CameraLookAroundSettings();
        public CameraMoveSettings MoveSettings { get; } = new CameraMoveSettings();
        public CameraHotkeys Hotkeys { get; } = new CameraHotkeys();

        /// <summary>The point the camera orbits around.</summary>
        public static Vector3 OrbitPoint { get; private set; }

        public float OrbitDistance { get; private set; } = DefaultOrbitDistance;

        public int UpdateCount { get; private set; }

        Camera CameraOrMain => TargetCamera != null ? TargetCamera : Camera.main;

        /// <summary>Puts the orbit point straight ahead of the camera at the orbit distance.</summary>
        public void UpdateOrbitPoint()
        {
            Camera camera = CameraOrMain;
            if (camera == null)
                return;
            Transform cameraTransform = camera.transform;
            OrbitPoint = cameraTransform.position + cameraTransform.forward * OrbitDistance;
        }

        public void UpdateOrbitPoint(Vector3 orbitPoint)
        {
            OrbitPoint = orbitPoint;
            Camera camera = CameraOrMain;
            if (camera != null)
                OrbitDistance = Vector3.Distance(camera.transform.position, orbitPoint);
        }

        public void Update_SystemCall() => UpdateCount++;
    }
}
