/*
 * Static facade over the RLD level-design components. On first use it detects the RLDApp scene
 * object and caches gizmo, selection and focus-camera components. Its properties forward speed,
 * zoom, gizmo and selection settings to those components or to RuntimeLevelDesignHelper.
 * APIFirstFrameSetup must run once: it stores the user space the helper reads, sets the global
 * transform space, starts three coroutines that drive the library's per-frame updates, and ties
 * gizmo drags to the global manipulation count. Focus operations are delegated to
 * RuntimeLevelDesignModuleFocus.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.RuntimeLevelDesign.Components;
using RLD;
using UnityEngine;
using Input = UnityEngine.Input;
using Plane = UnityEngine.Plane;

namespace MelveNex.Modules.RuntimeLevelDesign
{
  public static class RuntimeLevelDesignModule
  {
    /// <summary>
    /// Set in the static constructor from whether an object named RldGameObjectName exists; it
    /// gates TransformGizmoUpdateEnabled.
    /// </summary>
    public static readonly bool UsingRld;

    private static bool _isDoingFocus;
    internal static MelveNexSpace UserSpace;

    private static ObjectSelectionGizmosHotkeys
      rldObjectSelectionGizmoHotkeys;

    private static MoveGizmoHotkeys rldMoveGizmoHotkeys;
    private static RTObjectSelection rldObjectSelectionHotkeys;
    private static bool _transformGizmoUpdateEnabled = true;

    /// <summary>
    /// Runs once, on first access to any member, so the RLD objects must already be in the scene
    /// then. Component lookups happen only when UsingRld is true.
    /// </summary>
    static RuntimeLevelDesignModule()
    {
      MaterialPool.Get.XZGrid_Plane.shader =
        Shader.Find("MelveNex/RTSceneGrid");
      UsingRld = GameObject.Find(RldGameObjectName) != null;

      if (UsingRld)
      {
        var transformGizmo = GameObject.Find("RTObjectSelectionGizmos")
                                       .GetComponent<RTObjectSelectionGizmos>();
        rldObjectSelectionGizmoHotkeys = transformGizmo.Hotkeys;
        rldMoveGizmoHotkeys = transformGizmo.MoveGizmoHotkeys;
        rldObjectSelectionHotkeys =
          GameObject.Find("RTObjectSelection")
                    .GetComponent<RTObjectSelection>();
        rldFocusCamera = GameObject.Find("RTFocusCamera")
                                   .GetComponent<RTFocusCamera>();
      }
      else
      {
        UsingRld = false;
      }

      // Gives the gizmo code a callback that reports the global manipulation flag.
      ObjectTransformGizmo.WelveNixIsManipulating = () =>
        GlobalAppState.UserManipulatingObjects.UserIsManipulatingObject;
    }

    private static RuntimeLevelDesignHelper Helper =>
      RuntimeLevelDesignHelper.Instance;

    /// <summary>
    /// The getter is false without RLD. The setter does nothing without RLD or for an unchanged
    /// value. Otherwise it toggles the listed hotkeys and mirrors the value to the helper.
    /// UpdateRLDScene reads this to skip the gizmos engine update.
    /// </summary>
    public static bool TransformGizmoUpdateEnabled
    {
      get => UsingRld && _transformGizmoUpdateEnabled;
      set
      {
        if (!UsingRld) return;
        if (value == _transformGizmoUpdateEnabled) return;
        _transformGizmoUpdateEnabled = value;
        Helper.transformGizmoUpdateEnabled = value;
        rldObjectSelectionGizmoHotkeys.ActivateMoveGizmo.IsEnabled = value;
        rldObjectSelectionGizmoHotkeys.ActivateRotationGizmo.IsEnabled = value;
        rldObjectSelectionGizmoHotkeys.ActivateBoxScaleGizmo.IsEnabled = value;
        rldObjectSelectionGizmoHotkeys.ToggleTransformSpace.IsEnabled = value;
        rldObjectSelectionHotkeys.RotationHotkeys.RotateAroundX.IsEnabled =
          value;
        rldObjectSelectionHotkeys.RotationHotkeys.RotateAroundY.IsEnabled =
          value;
        rldObjectSelectionHotkeys.RotationHotkeys.RotateAroundZ.IsEnabled =
          value;
        rldObjectSelectionHotkeys.Hotkeys.FocusCameraOnSelection.IsEnabled =
          value;
        rldObjectSelectionHotkeys.GrabHotkeys.ToggleGrab.IsEnabled = value;
        rldMoveGizmoHotkeys.Enable2DMode.IsEnabled = value;

        //Disabled by default
        rldObjectSelectionGizmoHotkeys.ActivateScaleGizmo.IsEnabled = false;
        rldObjectSelectionGizmoHotkeys.ActivateExtrudeGizmo.IsEnabled = false;
        rldObjectSelectionGizmoHotkeys.ActivateUniversalGizmo.IsEnabled = false;
      }
    }

    /// <summary>
    /// Goes through the focus camera cached by the static constructor, which is assigned only when
    /// UsingRld is true.
    /// </summary>
    public static bool FocusCameraEnabled
    {
      get => rldFocusCamera.Settings.CanProcessInput;
      set => rldFocusCamera.Settings.CanProcessInput = value;
    }

    private const string RldGameObjectName = "RLDApp";
    private static RTFocusCamera rldFocusCamera;
    private static float _moveSpeed;
    private static float _lookSpeed;
    private static float _zoomSpeed;

    /// <summary>
    /// Sets the helper's acceleration range rather than a speed: a value of 20 gives 20 to 200,
    /// which the helper then interpolates by space size.
    /// </summary>
    public static float MoveSpeed
    {
      get => _moveSpeed;
      set
      {
        _moveSpeed = value;
        Helper.minCameraMovementAcceleration = MoveSpeed;
        Helper.maxCameraMovementAcceleration = MoveSpeed * 10;
      }
    }

    public static float LookSpeed
    {
      get => _lookSpeed;
      set
      {
        _lookSpeed = value;
        MonoSingleton<RTFocusCamera>.Get.LookAroundSettings
                                   .SmoothLookAroundSensitivity = value;
        MonoSingleton<RTFocusCamera>.Get.LookAroundSettings
                                   .StandardLookAroundSensitivity = value;
      }
    }

    /// <summary>
    /// Smooth sensitivities get half the value, so 4 sets standard zoom to 4 and smooth zoom to 2.
    /// The helper may overwrite the perspective values each pass, scaling from the baseline it read
    /// in Start.
    /// </summary>
    public static float ZoomSpeed
    {
      get => _zoomSpeed;
      set
      {
        _zoomSpeed = value;
        MonoSingleton<RTFocusCamera>.Get.ZoomSettings
                                   .OrthoStandardZoomSensitivity = value;
        MonoSingleton<RTFocusCamera>.Get.ZoomSettings
                                   .PerspStandardZoomSensitivity = value;
        MonoSingleton<RTFocusCamera>.Get.ZoomSettings
                                   .OrthoSmoothZoomSensitivity = value / 2;
        MonoSingleton<RTFocusCamera>.Get.ZoomSettings
                                   .PerspSmoothZoomSensitivity = value / 2;
      }
    }

    /// <summary>
    /// UserSpace is what the helper's ImmersedSpace mode searches. On visionOS nothing else is set
    /// up.
    /// </summary>
    public static void APIFirstFrameSetup(MelveNexSpace userSpace)
    {
      UserSpace = userSpace;

      if (AppConfig.Platform != Platform.AppleVisionOS)
      {
        ChangeTransformSpace(false);
        SetupRLDCoroutines();
        // Pre-drag increments and post-drag decrements the global ManipulatingCount, so it is
        // nonzero while a gizmo drag is in progress.
        RegisterActionOnGizmoPreDragBeginEvent(() =>
        {
          GlobalAppState.UserManipulatingObjects.ManipulatingCount++;
        });
        RegisterActionOnGizmoPostDragEndEvent(() =>
        {
          GlobalAppState.UserManipulatingObjects.ManipulatingCount--;
        });
      }
    }

    private static void SetupRLDCoroutines()
    {
      StaticCoroutineManager.StartCoroutine(UpdateRLDInputDeviceAndCamera());
      StaticCoroutineManager.StartCoroutine(UpdateOtherRLDSystems());
      StaticCoroutineManager.StartCoroutine(UpdateRLDScene());
    }

    /// <summary>
    /// Subscribes only to the gizmos returned at call time. Each call adds another handler, so
    /// registering twice runs the action twice.
    /// </summary>
    public static void RegisterActionOnGizmoPostDragEndEvent(
      System.Action action)
    {
      foreach (var gizmo in MonoSingleton<RTObjectSelectionGizmos>.Get
                 .GetAllGizmos())
      {
        gizmo.PostDragEnd += (gizmoRef, id) => { action.Invoke(); };
      }
    }

    public static void RegisterActionOnGizmoPreDragBeginEvent(
      System.Action action)
    {
      foreach (var gizmo in MonoSingleton<RTObjectSelectionGizmos>.Get
                 .GetAllGizmos())
      {
        gizmo.PreDragBegin += (gizmoRef, id) => { action.Invoke(); };
      }
    }

    public static void SelectGameObject(GameObject gameObject)
    {
      // When the selection refuses API changes nothing happens; otherwise the selection is
      // replaced by this single object.
      if (!MonoSingleton<RTObjectSelection>.Get.CanBeModifiedByAPI()) return;
      MonoSingleton<RTObjectSelection>.Get.SetSelectedObjects(
        new List<GameObject>
        {
          gameObject
        }, true);
    }

    public static void ClearSelection()
    {
      MonoSingleton<RTObjectSelection>.Get.ClearSelection(true);
    }


    /// <summary>
    /// Passes 1 as the second argument; the Exact variant below passes 0 and forces rotation to
    /// true.
    /// </summary>
    public static async Task FocusCameraOnWorldInteractable(
      MelveNexWorldInteractableData worldInteractable,
      bool rotation = false)
    {
      await RuntimeLevelDesignModuleFocus
        .FocusCameraOnWorldInteractable(worldInteractable, 1, rotation);
    }

    public static async Task
      BringWorldInteractableToCameraFocusByMovingItsRootSpace(
        MelveNexWorldInteractableData worldInteractable,
        bool rotation = false)
    {
      await RuntimeLevelDesignModuleFocus
        .BringWorldInteractableToCameraFocusByMovingItsRootSpace(
          worldInteractable, 1, rotation);
    }

    public static async Task
      BringWorldInteractableToCameraFocusByMovingItsRootSpaceExact(
        MelveNexWorldInteractableData worldInteractable)
    {
      await RuntimeLevelDesignModuleFocus
        .BringWorldInteractableToCameraFocusByMovingItsRootSpace(
          worldInteractable, 0, true);
    }


    public static bool TransformGizmoDragged => RTGizmosEngine.Get
      .DraggedGizmo != null;
    public static bool TransformGizmoHovered =>
      RTGizmosEngine.Get.IsAnyGizmoHovered;

    /// <summary>
    /// None only hides the gizmos and leaves the work gizmo as it was. Other values are cast to an
    /// int used as the gizmo id, which GetCurrentGizmoType maps back.
    /// </summary>
    public static void ChangeRLDGizmo(
      TransformGizmoType gizmoType)
    {
      if (gizmoType == TransformGizmoType.None)
      {
        MonoSingleton<RTObjectSelectionGizmos>.Get.SetGizmosVisisble(false);
        return;
      }

      MonoSingleton<RTObjectSelectionGizmos>.Get.SetWorkGizmo((int) gizmoType);
      MonoSingleton<RTObjectSelectionGizmos>.Get.SetGizmosVisisble(true);
    }

    public static void ChangeRLDGizmoTo2D(bool is2DmodeEnabled)
    {
      // Sets 2D mode on the gizmo with id 1, then runs the engine update immediately instead of
      // waiting for UpdateRLDScene's next frame.
      MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(1).MoveGizmo
                                           .Use2DModeEnableProgrammatically =
        is2DmodeEnabled;
      MonoSingleton<RTGizmosEngine>.Get.Update_SystemCall();
    }

    public static Gizmo CurrentGizmo => MonoSingleton<RTObjectSelectionGizmos>
      .Get
      .WorkGizmo;

    public static TransformGizmoType GetCurrentGizmoType()
    {
      if (!MonoSingleton<RTObjectSelectionGizmos>.Get
                                            .AreGizmosVisible)
        return TransformGizmoType.None;

      var gizmoId = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoId(
        MonoSingleton<RTObjectSelectionGizmos>.Get.WorkGizmo);

      // If no enum value matches the id, default(TransformGizmoType) is returned.
      return System.Enum.GetValues(typeof(TransformGizmoType))
                      .Cast<TransformGizmoType>()
                      .FirstOrDefault(gizmoType => (int) gizmoType == gizmoId);
    }

    public static void ChangeTransformSpace(
      bool isLocalSpace)
    {
      var newSpaceEnum = isLocalSpace ? GizmoSpace.Local : GizmoSpace.Global;
      MonoSingleton<RTObjectSelectionGizmos>.Get.SetTransformSpace(
        newSpaceEnum);
      // Runs the gizmos engine immediately so the new space takes effect without waiting for the
      // coroutine's next frame.
      MonoSingleton<RTGizmosEngine>.Get.Update_SystemCall();
    }

    public static void ChangeGizmoSize(
      float size)
    {
      CameraEx.GizmoGlobalScale = size;
    }

    internal static bool OrbitingActive;

    public const string CameraFreeIconPath = "icons-white/video.png";
    public const string CameraOrbitIconPath = "Icons/custom-icons/camera-orbit.png";

    public static void SetOrbitingActive(bool active)
    {
      // Clears the left-Alt requirement on the orbit hotkey while orbiting is active, and swaps
      // the mode button icon to match.
      MonoSingleton<RTFocusCamera>.Get.Hotkeys.Orbit.LAlt = !active;
      OrbitingActive = active;
      UIToolkitElements.CameraModeIconButton.SetImage(active ? 
                                                        CameraOrbitIconPath : 
                                                        CameraFreeIconPath);
    }

    #region RLD Math methods

    public static Vector3 ProjectPoint(
      Plane plane,
      Vector3 point)
    {
      return plane.ProjectPoint(point);
    }

    public static float DotProduct(
      Vector3 a,
      Vector3 b)
    {
      return Vector3Ex.Dot(a, b);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Each of these loops runs while the RLDApp object is active; once it deactivates the
    /// coroutine ends, and nothing here restarts it.
    /// </summary>
    internal static IEnumerator UpdateOtherRLDSystems()
    {
      while (MonoSingleton<RLDApp>.Get.gameObject.activeSelf)
      {
        // Yielding the nested enumerator makes each pass wait for RTScene's update to finish.
        yield return MonoSingleton<RTScene>.Get.Update_SystemCallCo();
      }
    }

    internal static IEnumerator UpdateRLDInputDeviceAndCamera()
    {
      while (MonoSingleton<RLDApp>.Get.gameObject.activeSelf)
      {
        // Input is updated before the camera, so the camera reads this frame's input.
        MonoSingleton<RTInputDevice>.Get.Update_SystemCall();
        MonoSingleton<RTFocusCamera>.Get.Update_SystemCall();
        yield return null;
      }
    }

    internal static IEnumerator UpdateRLDScene()
    {
      while (MonoSingleton<RLDApp>.Get.gameObject.activeSelf)
      {
        // Runs in a fixed order each frame; the gizmos engine is skipped whenever
        // TransformGizmoUpdateEnabled is false.
        MonoSingleton<RTSceneGrid>.Get.Update_SystemCall();
        if (TransformGizmoUpdateEnabled)
          MonoSingleton<RTGizmosEngine>.Get.Update_SystemCall();
        if (MonoSingleton<RTObjectSelection>.Get != null)
          MonoSingleton<RTObjectSelection>.Get.Update_SystemCall();
        if (MonoSingleton<RTObjectSelectionGizmos>.Get != null)
          MonoSingleton<RTObjectSelectionGizmos>.Get.Update_SystemCall();
        MonoSingleton<RTUndoRedo>.Get.Update_SystemCall();
        yield return null;
      }
    }

    #endregion
  }
}
