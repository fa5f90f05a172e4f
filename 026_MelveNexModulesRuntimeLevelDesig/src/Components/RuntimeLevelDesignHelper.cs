/*
 * Scales the level-design camera's movement speed, acceleration and zoom sensitivity to the size
 * of a chosen space and to the camera's distance from the origin. Each frame, Update samples the
 * mouse wheel and measures camera speed. On Windows, when either control flag is set, it picks a
 * space by movementSpaceSelectorMode, interpolates settings linearly from that space's bounds
 * diagonal and writes them to the RTFocusCamera singleton, then refreshes zoom. If a wheel gesture
 * starts over the GUI, zoom is disabled by a fire-and-forget task that polls the sampled wheel
 * delta. Update also copies gizmo hover and drag state into global app state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Routines;
using RLD;
using UnityEngine;
using Input = UnityEngine.Input;

namespace MelveNex.Modules.RuntimeLevelDesign.Components
{
  /// <summary>
  /// Chooses which space's size drives the scaling in UpdateCameraMovementSettings; ImmersedSpace
  /// picks the deepest space under UserSpace that contains the camera.
  /// </summary>
  public enum MovementSpaceSelectorMode
  {
    LastSelectedContentSpace,
    LastSelectedSpace,
    ImmersedSpace
  }

  /// <summary>
  /// Component that enables camera interaction and adjusts camera movement based on spaces.
  /// </summary>
  public class RuntimeLevelDesignHelper : MonoBehaviour
  {
    public bool controlCameraMovementAcceleration = true;
    /// <summary>
    /// Diagonals are clamped to this range before interpolation, so a smaller space gets the
    /// minimum settings and a larger one gets the maximum settings.
    /// </summary>
    public float minSpaceSizeToAffectCameraMovementSpeed = 1;
    public float maxSpaceSizeToAffectCameraMovementSpeed = 100000;
    public float minCameraMovementSpeedSetting = 0.25f;
    public float maxCameraMovementSpeedSetting = 1000;
    public float minCameraMovementAcceleration = 15;
    public float maxCameraMovementAcceleration = 150;
    public bool overrideZoomSensitivity = true;

    /// <summary>
    /// Scratch map filled by FindDeepestSpaceContainingCamera and cleared at the start of every
    /// UpdateCameraMovementSettings, so entries never carry over between frames.
    /// </summary>
    private readonly Dictionary<MelveNexSpace, int>
      _ancestorCountForSpacesContainingCamera =
        new Dictionary<MelveNexSpace, int>();

    public float maxMouseZoomCameraSpeed = 100;

    private static RuntimeLevelDesignHelper _instance;

    /// <summary>
    /// Looked up once through SingletonComponents and cached in _instance for later calls.
    /// </summary>
    public static RuntimeLevelDesignHelper Instance
    {
      get
      {
        if (_instance is null)
        {
          _instance = SingletonComponents.FindInstance<RuntimeLevelDesignHelper>();
        }

        return _instance;
      }
    }

    public MovementSpaceSelectorMode movementSpaceSelectorMode =
      MovementSpaceSelectorMode.LastSelectedContentSpace;

    /// <summary>
    /// Off by default, so only acceleration is scaled unless this is set.
    /// </summary>
    public bool controlCameraMovementSpeed = false;
    private float _originalZoomSensitivity;

    void Awake()
    {
      // GetComponentInChildren also searches this object itself, so the RTFocusCamera may sit here
      // or below it.
      GetComponentInChildren<RTFocusCamera>().TargetCamera = Camera.main;
    }

    void Start()
    {
      // On visionOS the object is deactivated, so Update never runs and the camera caches below
      // stay unset.
      if (AppConfig.Platform == Platform.AppleVisionOS)
      {
        Debug.LogWarning("Disabling RuntimeLevelDesign in XR");
        this.gameObject.SetActive(false);
        return;
      }

      _cameraTransform = MelveNexScene.MainCamera.transform;
      _cameraPosition = _cameraTransform.position;
      // Seeding last frame's position with the current one makes the first speed measurement zero
      // rather than a jump.
      _cameraPositionLastFrame = _cameraPosition;
      // Zoom sensitivity is always rescaled from this baseline, not from the current value, so
      // repeated divisions never compound.
      _originalZoomSensitivity = MonoSingleton<RTFocusCamera>.Get.ZoomSettings
                                                            .PerspStandardZoomSensitivity;
    }

    [SerializeField]
    internal bool transformGizmoUpdateEnabled;

    // Update is called once per frame
    void Update()
    {
      // Sampled first because UpdateZoomSettings and any running WaitForZoomGestureToFinish task
      // read this field rather than Input.
      mouseScrollDelta = Input.mouseScrollDelta;
      MeasureCameraMovement();

      if (controlCameraMovementSpeed || controlCameraMovementAcceleration)
      {
        if (AppConfig.Platform == Platform.Windows)
          UpdateCameraMovementSettings();
      }

      GlobalAppState.UserManipulatingObjects.UserIsHoveringTransformGizmo =
        RuntimeLevelDesignModule.TransformGizmoHovered;
      GlobalAppState.UserManipulatingObjects.UserIsDraggingTransformGizmo =
        RuntimeLevelDesignModule.TransformGizmoDragged;

      MonoSingleton<RTObjectSelectionGizmos>.Get
                                           .OnTargetObjectGroupUpdated();
    }

    [SerializeField]
    private string movementSpaceName;

    private MelveNexSpace _movementSpace;

    [SerializeField]
    private float cameraMovementSpeedBaseSetting;

    [SerializeField]
    private float cameraMovementAccelerationSetting;

    private Transform _cameraTransform;

    [SerializeField]
    private float measuredCameraMovementSpeedInMetersPerSecond;

    private Vector3 _cameraPosition;
    private Vector3 _cameraPositionLastFrame;

    [SerializeField]
    private Vector2 mouseScrollDelta;

    private bool _guiPointedLastFrame;

    private void MeasureCameraMovement()
    {
      _cameraPosition = _cameraTransform.position;
      // Example: moving 0.5 m during a 0.02 s frame gives 25 m/s.
      measuredCameraMovementSpeedInMetersPerSecond
        = (_cameraPosition - _cameraPositionLastFrame).magnitude
        / Time.deltaTime;
      _cameraPositionLastFrame = _cameraPosition;
    }

    private void UpdateCameraMovementSettings()
    {
      _ancestorCountForSpacesContainingCamera.Clear();
      
      MelveNexSpace selectedSpace;
      switch (movementSpaceSelectorMode)
      {
        case MovementSpaceSelectorMode.LastSelectedContentSpace:
          // No selected content yields null, which falls through to the Unity world space branch
          // below.
          selectedSpace = GlobalAppState.GlobalSelector.SelectedContent?.Space;
          break;
        case MovementSpaceSelectorMode.LastSelectedSpace:
          selectedSpace = GlobalAppState.GlobalSelector.LastSelectedSpace;
          break;
        case MovementSpaceSelectorMode.ImmersedSpace:
          selectedSpace = FindDeepestSpaceContainingCamera(RuntimeLevelDesignModule.UserSpace);
          break;
        default:
          selectedSpace = null;
          break;
      }
      _movementSpace = selectedSpace;

      // With no space the minimum settings are used.
      if (_movementSpace == null)
      {
        movementSpaceName = "Unity world space";
        if (controlCameraMovementSpeed)
          cameraMovementSpeedBaseSetting = minCameraMovementSpeedSetting;
        if (controlCameraMovementAcceleration)
          cameraMovementAccelerationSetting = minCameraMovementAcceleration;
      }
      else
      {
        movementSpaceName = _movementSpace.Name;
        float spaceSize =
          (_movementSpace.BoundsMax.transform.position -
           _movementSpace.BoundsMin.transform.position).magnitude;

        //Set dynamic speed for camera based on linear progression
        spaceSize = Mathf.Min(
          spaceSize, maxSpaceSizeToAffectCameraMovementSpeed);
        spaceSize = Mathf.Max(
          spaceSize, minSpaceSizeToAffectCameraMovementSpeed);

        if (controlCameraMovementSpeed)
        {
          // Worked example with the defaults: a 50001 m diagonal gives a speed of 0.25 +
          // 50000×999.75/99999 ≈ 500.1 and an acceleration of 15 + 50000×135/99999 ≈ 82.5.
          cameraMovementSpeedBaseSetting =
            minCameraMovementSpeedSetting
            + ((spaceSize - minSpaceSizeToAffectCameraMovementSpeed)
               * (maxCameraMovementSpeedSetting - minCameraMovementSpeedSetting)
               /
               (maxSpaceSizeToAffectCameraMovementSpeed -
                minSpaceSizeToAffectCameraMovementSpeed));
        }

        if (controlCameraMovementAcceleration)
        {
          cameraMovementAccelerationSetting =
            minCameraMovementAcceleration
            + ((spaceSize - minSpaceSizeToAffectCameraMovementSpeed)
               * (maxCameraMovementAcceleration - minCameraMovementAcceleration)
               / (maxSpaceSizeToAffectCameraMovementSpeed
                  - minSpaceSizeToAffectCameraMovementSpeed));
        }
      }

      // Both values are pushed on every pass; a setting whose control flag is off keeps its last
      // or serialized value.
      MonoSingleton<RTFocusCamera>.Get.MoveSettings.MoveSpeed =
        cameraMovementSpeedBaseSetting;

      MonoSingleton<RTFocusCamera>.Get.MoveSettings.AccelerationRate =
        cameraMovementAccelerationSetting;

       UpdateZoomSettings();
    }

    private void UpdateZoomSettings()
    {
      // Set zoom settings based on distance from center (Vector3.zero).
      float distanceFromCenter = _cameraTransform.position.magnitude;

      // Optionally adjust camera zoom speed sensitivity.
      if (overrideZoomSensitivity
          && distanceFromCenter > 1f) // Avoid instant zooms
      {
        // At 20 m from the origin the sensitivity becomes one twentieth of the baseline; within 1
        // m it is left unchanged.
        float newZoomSensitivity =
          _originalZoomSensitivity / distanceFromCenter;
        MonoSingleton<RTFocusCamera>.Get.ZoomSettings
                                   .PerspStandardZoomSensitivity =
          newZoomSensitivity;
        MonoSingleton<RTFocusCamera>.Get.ZoomSettings
                                   .PerspSmoothZoomSensitivity =
          newZoomSensitivity;
      }

      // Fires only when the wheel moves while the pointer is off the GUI but was on it last frame.
      // The IsZoomEnabled check stops a second task from starting while one has zoom disabled.
      if (Math.Abs(mouseScrollDelta.y) > 0
          &&
          MonoSingleton<RTFocusCamera>.Get.ZoomSettings.IsZoomEnabled
          && GlobalAppState.UserPointingAtGUI.Any == false
          && _guiPointedLastFrame)
      {
        _ = WaitForZoomGestureToFinish(10f);
      }

      // Updated only on this path, which runs only on Windows with a control flag set.
      _guiPointedLastFrame = GlobalAppState.UserPointingAtGUI.Any;
    }

    /// <summary>
    /// Keeps zoom disabled until the wheel reads zero for three consecutive frames, or until
    /// accumulated waiting exceeds maxSecondsToWait. Either exit re-enables zoom.
    /// </summary>
    private async Task WaitForZoomGestureToFinish(float maxSecondsToWait)
    {
      MonoSingleton<RTFocusCamera>.Get.ZoomSettings.IsZoomEnabled = false;
      int consecutiveFramesWheelStopped = 0;
      float secondsWaited = 0;
      while (true)
      {
        if (Math.Abs(mouseScrollDelta.y) > 0)
        {
          consecutiveFramesWheelStopped = 0;
          // Adds whatever WaitUntilTrue returns to the running total checked against the limit
          // below.
          secondsWaited +=
            await Async.WaitUntilTrue(
              () => mouseScrollDelta.y == 0, maxSecondsToWait, 1);
          await Task.Yield();
          //  need another frame so the in RTFocusCamera.Update_SystemCall, the Input.mouseScrollDelta gets reverted to V3.zero; so, if we immediately exit the loop here, the camera keeps zooming                    
          if (secondsWaited > maxSecondsToWait) break;
        }
        else
        {
          consecutiveFramesWheelStopped++;
          await Task.Yield();
          // Three quiet frames in a row end the gesture; any movement resets the count above.
          if (consecutiveFramesWheelStopped == 3) break;
        }
      }

      MonoSingleton<RTFocusCamera>.Get.ZoomSettings.IsZoomEnabled = true;
    }

    /// <summary>
    /// Finds the space that is deepest in tree and still contains the camera. 
    /// </summary>
    private MelveNexSpace FindDeepestSpaceContainingCamera(
      MelveNexSpace userSpace)
    {
      // Depends on the caller having cleared _ancestorCountForSpacesContainingCamera. Example: a
      // camera inside a root (0 ancestors) and its child (1) returns the child.
      if (userSpace == null) return null;
      MelveNexSpace selectedSpace = null;

      foreach (var s in userSpace.DownTreeSpaces)
      {
        if (s.PointIsInside(_cameraTransform.position))
          _ancestorCountForSpacesContainingCamera.Add(s, s.AncestorSpaceCount());
      }

      int maxAncestorCount;
      if (_ancestorCountForSpacesContainingCamera.Count == 0)
      {
        // When no space contains the camera, the first root space among the down-tree spaces is
        // returned, or null if there is none.
        return userSpace.DownTreeSpaces.FirstOrDefault(space => space.IsRootSpace);
      }
      else
      {
        maxAncestorCount = _ancestorCountForSpacesContainingCamera.Values.Max();
      }

      // On equal depth, the first key in the dictionary's enumeration order wins.
      foreach (var space in _ancestorCountForSpacesContainingCamera.Keys)
      {
        if (_ancestorCountForSpacesContainingCamera[space] == maxAncestorCount)
        {
          selectedSpace = space;
          break;
        }
      }

      return selectedSpace;
    }
  }
}
