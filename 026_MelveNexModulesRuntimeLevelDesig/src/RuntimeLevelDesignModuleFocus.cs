/*
 * Animates either the main camera or an object's root-space pivot so that world interactables fill
 * the view, or moves a root space onto a target. Public entry points collect target objects and a
 * pivot, merge the targets into one world AABB, and turn that box into a destination with
 * GetFinalPosition. They then hand the move to a coroutine or to an async loop. The static
 * IsDoingFocus flag is set while any animation runs. Entry points return early while it is set, so
 * a new request is dropped, not queued. Each animation step lerps from the current pose, and the
 * animation stops once the target has been reached or passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.PrimalRoutines;
using RLD;
using UnityEngine;

namespace MelveNex.Modules.RuntimeLevelDesign
{
  public static class RuntimeLevelDesignModuleFocus
  {

    /// <summary>
    /// Set by DoSmoothFocus, DoSmoothFocusAsync, DoSmoothFocusAsyncWithRotation and
    /// DoSmoothFocusAction, and cleared when each of them ends.
    /// </summary>
    public static bool IsDoingFocus { get; private set; }

    #region Focus methods

    /// <summary>
    /// Moves the camera back along its own forward axis from the targets' bounds centre. It does
    /// nothing if a focus is running, the interactable is null, or no space is found.
    /// </summary>
    public static async Task FocusCameraOnWorldInteractable(
        MelveNexWorldInteractableData worldInteractable, float focusDistanceFactor = 1, bool rotation = false)
    {
      if (IsDoingFocus)
      {
        return;
      }

      if (worldInteractable == null)
      {
        return;
      }

      // On Quest 3 the distance factor doubles. For example, 1 becomes 2, which places the camera
      // twice as far from the bounds.
      if (AppConfig.Platform == Platform.META_QUEST_3)
      {
        focusDistanceFactor *= 2;
      }

      (var gameObjects,var space) = GetNecessaryGameObjectsForFocusAction(worldInteractable);

      if (gameObjects == null)
      {
        return;
      }

      var bounds = GetFocusBounds(gameObjects);

      var finalCameraPosition = GetFinalPosition(bounds,Camera.main,FocusMove.Camera, focusDistanceFactor);
      
      // The pivot's rotation is applied only when rotation is true. Otherwise the camera keeps its
      // orientation.
      await MoveCameraTo(Camera.main, finalCameraPosition, space.transform.rotation, rotation);
    }

    public static async Task MoveCameraTo(Camera targetCamera, Vector3 finalCameraPosition, Quaternion transformRotation, bool changeRotation)
    {
      // This runs before the busy check, so even a dropped request resets the orthographic size.
      targetCamera.orthographicSize = 1;

      if(IsDoingFocus)
      {
        return;
      }
    
      // A coroutine cannot be awaited directly, so this path waits for the flag to clear in order
      // to finish after the motion ends.
      if (changeRotation)
      {
        StaticCoroutineManager.StartCoroutine(DoSmoothFocus(
          targetCamera.transform,
          finalCameraPosition,
          transformRotation));

        await Async.WaitUntilTrue(() => !IsDoingFocus);
      }
      else
      {
        await DoSmoothFocusAsync(
          targetCamera.transform,
          finalCameraPosition);
      }
    }

    /// <summary>
    /// Keeps the camera fixed and moves the interactable's root-space pivot, so the targets arrive
    /// in front of the camera.
    /// </summary>
    public static async Task BringWorldInteractableToCameraFocusByMovingItsRootSpace(
        MelveNexWorldInteractableData worldInteractable, float focusDistanceFactor = 1, bool rotation = false)
    {
      if (IsDoingFocus)
      {
        return;
      }

      if (worldInteractable == null)
      {
        return;
      }

      if (AppConfig.Platform == Platform.META_QUEST_3)
      {
          focusDistanceFactor *= 2;
      }

      var (gameObjects,space) = GetNecessaryGameObjectsForFocusAction(worldInteractable);

      if (gameObjects == null)
      {
        return;
      }

      var focusBounds = GetFocusBounds(gameObjects);

      var mainCamera = Camera.main;

      var finalPosition = GetFinalPosition(focusBounds, mainCamera, FocusMove.Object,focusDistanceFactor);

      // GetFinalPosition gives where the first target should end up. Subtracting the
      // pivot-to-target offset turns that into the pivot's destination. For example, a target at
      // (2,0,0), a pivot at (0,0,0) and a destination of (0,0,5) move the pivot to (−2,0,5).
      finalPosition -= gameObjects[0].transform.position - space.gameObject.transform.position;

      var pivotTransform = space.gameObject.transform;

      // The coroutine is not awaited here, so with rotation the returned task completes before the
      // motion does. The pivot then takes on the camera's rotation.
      if (rotation)
      {
        Quaternion finalRotation = mainCamera.transform.rotation;

        StaticCoroutineManager.StartCoroutine(DoSmoothFocus(
          pivotTransform,
          finalPosition,
          finalRotation));
      }
      else
      {
        await DoSmoothFocusAsync(
          pivotTransform,
          finalPosition);
      }
    }

    /// <summary>
    /// Because this is async void, callers cannot await completion or observe exceptions from the
    /// move.
    /// </summary>
    public static async void MoveRootSpaceGameObjectToCamera(
      MelveNexProbe tabletAnchor)
    {
      if (IsDoingFocus)
      {
        return;
      }

      var pivot = tabletAnchor.Space.RootSpace.PivotGameObject;
      var target = tabletAnchor.GameObject;

      await BringSpaceGameObjectToTargetGameObject(pivot, target);
    }

    /// <summary>
    /// Moves spaceGameObject so that targetGameObject lands just in front of the camera, turning it
    /// to face the camera's orientation.
    /// </summary>
    public static async Task BringSpaceGameObjectToTargetGameObject(
        GameObject spaceGameObject, GameObject targetGameObject, bool rotateOnlyY = true)
    {
      var movingObjectTransform = spaceGameObject.transform;

      var currentPosition = movingObjectTransform.position;

      var targetPosition = targetGameObject.transform.position;

      var mainCamera = Camera.main;

      if (mainCamera == null)
      {
        throw new Exception("Main camera cannot be null.");
      }

      // A factor of 0 makes the frustum distance 0, which GetFinalPosition raises to the near clip
      // plane. The anchor point is therefore camera position plus forward times nearClipPlane.
      var moveToTabletPosition = GetFinalPosition(
        GetFocusBounds(spaceGameObject),
        mainCamera,
        FocusMove.Object,
        focusDistanceFactor: 0);

      var finalPosition = targetPosition - currentPosition;

      // Expands to moveToTabletPosition − (target − current), so the target lands in front of the
      // camera. For example, with target − current = (1,0,0) and moveToTabletPosition = (0,0,2),
      // the result is (−1,0,2).
      finalPosition = moveToTabletPosition - finalPosition;

      var targetTransform = targetGameObject.transform;
      // Combines the camera's local rotation with the inverse of the target's local rotation, so
      // the target's own rotation is cancelled out.
      Quaternion finalRotation = mainCamera.transform.localRotation
          * Quaternion.Inverse(targetTransform.localRotation);

      // Only the yaw is kept. For example, Euler angles (30,90,10) become (0,90,0).
      if (rotateOnlyY)
      {
        var euler = finalRotation.eulerAngles;
        euler.x = 0;
        euler.z = 0;
        finalRotation = Quaternion.Euler(euler);
      }

      await DoSmoothFocusAsyncWithRotation(
        movingObjectTransform,
        finalPosition,
        finalRotation);
    }

    /// <summary>
    /// Works in two phases: it rotates a first, then translates a by c − b, which places child b
    /// onto c.
    /// </summary>
    public static async Task ModifyASoItsChildBAlignsWithIndependentC(Transform a, Transform b, Transform c,
      bool allowXZRotation = false)
    {
      if (IsDoingFocus)
      {
        Debug.LogError("Must wait for previous focus to finish.");
        return;
      }

      Quaternion finalTransformRotation;

      if (allowXZRotation)
      {
        finalTransformRotation =
          c.rotation * Quaternion.Inverse(b.rotation) * a.rotation;
      }
      else
      {
        // Only the yaw difference is added. For example, a.y=10, c.y=90 and b.y=30 give 70.
        var rotation = a.eulerAngles;
        rotation.y += c.eulerAngles.y - b.eulerAngles.y;
        finalTransformRotation = Quaternion.Euler(rotation);
      }

      // Rotate Y.
      // The offset must have some of Y rotation included, or we might be moving a different way. 
      await DoSmoothFocusAsyncRotationOnly(a, finalTransformRotation, 0.5f);

      // This is computed after the rotation has finished, so b's position already reflects a's new
      // rotation.
      Vector3 finalTransformPos = a.position + c.position - b.position;

      await DoSmoothFocusAsyncPositionOnly(a, finalTransformPos, 1);
    }

    #endregion Focus methods

    #region Focus utilities

    /// <summary>
    /// Each step lerps from the current rotation rather than from the start rotation, so the motion
    /// eases out rather than running linearly.
    /// </summary>
    private static async Task DoSmoothFocusAsyncRotationOnly(Transform movingObjectTransform,
      Quaternion finalRotation,
      float smoothTime = 1.5f)
    {
      await DoSmoothFocusAction(t =>
      {
        movingObjectTransform.rotation = Quaternion.Lerp(movingObjectTransform.rotation, finalRotation, t);
        return Task.CompletedTask;
      }, smoothTime);
    }

    private static async Task DoSmoothFocusAsyncPositionOnly(Transform movingObjectTransform, Vector3 finalPosition,
      float smoothTime = 1.5f)
    {
      await DoSmoothFocusAction(t =>
      {
        movingObjectTransform.position = Vector3.Lerp(movingObjectTransform.position, finalPosition, t);
        return Task.CompletedTask;
      }, smoothTime);
    }

    /// <summary>
    /// Wraps Async.DoSmoothAction with the busy flag. The flag is cleared in finally, so a thrown
    /// exception, which is logged and rethrown, still frees later focus requests.
    /// </summary>
    private static async Task DoSmoothFocusAction(Func<float, Task> action, float smoothTime)
    {
      if (IsDoingFocus)
      {
        Debug.LogError("Must wait for previous focus to finish.");
        return;
      }

      IsDoingFocus = true;
      try
      {
        await Async.DoSmoothAction(action, smoothTime);
      }
      catch (Exception e)
      {
        Debug.LogException(e);
        throw;
      }
      finally
      {
        IsDoingFocus = false;
      }
    }

    private static (List<GameObject> gameObjects, GameObject pivot) GetNecessaryGameObjectsForFocusAction(
      MelveNexWorldInteractableData worldInteractable)
    {
      var focusGameObjects = new List<GameObject>();

      // Takes the space from the content if there is one, and otherwise from the block's parent
      // content.
      var space = worldInteractable.ContentToSelect?.Space;

      if (space == null)
      {
        space = worldInteractable.BlockToSelect?.ParentContent.Space;
      }

      if (space == null)
      {
        Debug.LogError("RLD focus failed to get space for pivot.");
        return (null,null);
      }

      // Explicit zoom targets replace the interactable's own GameObject as the object to frame.
      if (worldInteractable.zoomTargets.Count > 0)
      {
        focusGameObjects.AddRange(ResolveZoomTargets(worldInteractable));
      }
      else
      {
        focusGameObjects.Add(worldInteractable.interactableGameObject);
      }

      return (
        focusGameObjects,
        space.RootSpace.PivotGameObject);
    }

    /// <summary>
    /// When there is exactly one zoom target and it carries its own interactable data, that
    /// object's zoom targets are used instead. This is followed one level deep only. For example,
    /// one target that lists three targets of its own yields those three.
    /// </summary>
    private static List<GameObject> ResolveZoomTargets(MelveNexWorldInteractableData worldInteractable)
    {
      if (worldInteractable.zoomTargets.Count != 1)
      {
        return worldInteractable.zoomTargets;
      }

      var zoomTargetWorldInteractable = worldInteractable.zoomTargets[0]
          .GetComponent<MelveNexWorldInteractableData>();
          
      if (zoomTargetWorldInteractable != null)
      {
        return zoomTargetWorldInteractable.zoomTargets;
      }

      return worldInteractable.zoomTargets;
    }

    private static AABB GetFocusBounds(GameObject gameObject)
    {
      var gameObjects = new List<GameObject>();
      gameObjects.Add(gameObject);
      return GetFocusBounds(gameObjects);
    }

    private static AABB GetFocusBounds(List<GameObject> gameObjects)
    {
      var querySettings =
          new ObjectBounds.QueryConfig()
          {
            NoVolumeSize = Vector3Ex.FromValue(1e-5f),
            ObjectTypes = GameObjectTypeHelper.AllCombined
          };

      return ObjectBounds.CalcObjectCollectionWorldAABB(gameObjects, querySettings);
    }

    private static Vector3 GetFinalPosition(AABB focusBounds, Camera camera,FocusMove focusMove, float focusDistanceFactor = 1)
    {
      var objectBoundsSize = focusBounds.Size;

    // Adjust (don't translate) the camera, so that the whole visible world is fit.
      var cameraToOrbitPointDistance = objectBoundsSize.magnitude;

      var frustumDistance = camera.GetFrustumDistanceFromHeight(cameraToOrbitPointDistance) * focusDistanceFactor;

      // Raises the distance to the near clip plane. For example, 0.1 with a near plane of 0.3
      // becomes 0.3, so the target is not clipped.
      if (frustumDistance < camera.nearClipPlane)
      {
        frustumDistance += camera.nearClipPlane - frustumDistance;
      }

      var cameraTransform = camera.transform;

      Vector3 finalPosition;
      switch (focusMove)
      {
        case FocusMove.Camera:
          // Camera mode backs off from the bounds centre against the camera's forward axis. Object
          // mode picks a point ahead of the camera.
          finalPosition = focusBounds.Center - cameraTransform.forward * frustumDistance;
          break;
        case FocusMove.Object:
          finalPosition = cameraTransform.position + cameraTransform.forward * frustumDistance;
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(focusMove), focusMove, null);
      }

      return finalPosition;
    }

    private static IEnumerator DoSmoothFocus(Transform movingObjectTransform, Vector3 finalPosition,
      Quaternion finalRotation, float smoothTime = 1.5f)
    {
      var initialPosition = movingObjectTransform.position;

      // The direction is captured once. A dot product ≤ 0 with the remaining offset means the
      // target has been reached or passed. If the start equals the destination, Normalize gives a
      // zero vector, the dot is 0, and the loop stops after one step.
      var movObjDir = Vector3.Normalize(finalPosition - initialPosition);

      var elapsedTime = 0.0f;

      IsDoingFocus = true;
      // Caps the run at smoothTime + 1 seconds. Once elapsed reaches smoothTime, t ≥ 1 and Lerp
      // clamps to the destination.
      while (elapsedTime < smoothTime + 1)
      {
        // For example, smoothTime 1.5 and elapsed 0.75 give t=0.5, which covers half of the
        // remaining gap in that frame.
        var t = elapsedTime / smoothTime;
        movingObjectTransform.position =
            Vector3.Lerp(movingObjectTransform.position, finalPosition, t);
        movingObjectTransform.rotation =
            Quaternion.Lerp(movingObjectTransform.rotation, finalRotation, t);

        elapsedTime += Time.deltaTime;

        var dirRest = finalPosition - movingObjectTransform.position;
        var dot = Vector3.Dot(movObjDir, dirRest);
        if (dot <= 0)
        {
          // Only this exit snaps the pose. Ending by the time limit leaves the last lerped values.
          movingObjectTransform.position = finalPosition;
          movingObjectTransform.rotation = finalRotation;
          break;
        }

        yield return null;
      }

      IsDoingFocus = false;
    }

    private static IEnumerator DoSmoothFocusTwice(Transform movingObjectTransform,
      Vector3 finalPosition,
      Quaternion finalRotation,
      float smoothTime = 1.5f)
    {
      yield return DoSmoothFocus(movingObjectTransform, finalPosition, finalRotation, smoothTime);
    }

    /// <summary>
    /// Each step waits on Task.Yield. After the loop, the position is always snapped to the
    /// destination, whichever way the loop ended.
    /// </summary>
    private static async Task DoSmoothFocusAsync(Transform movingObjectTransform, Vector3 finalPosition,
      float smoothTime = 1.5f)
    {
      var initialPosition = movingObjectTransform.position;

      var movObjDir = Vector3.Normalize(finalPosition - initialPosition);

      var elapsedTime = 0.0f;

      IsDoingFocus = true;
      while (elapsedTime < smoothTime + 1)
      {
        var t = elapsedTime / smoothTime;
        movingObjectTransform.position =
            Vector3.Lerp(movingObjectTransform.position, finalPosition, t);

        elapsedTime += Time.deltaTime;

        var dirRest = finalPosition - movingObjectTransform.position;
        var dot = Vector3.Dot(movObjDir, dirRest);
        if (dot <= 0)
        {
          break;
        }

        await Task.Yield();
      }

      movingObjectTransform.position = finalPosition;
      IsDoingFocus = false;
    }

    /// <summary>
    /// Works like DoSmoothFocusAsync, but also lerps the rotation and snaps it to finalRotation at
    /// the end.
    /// </summary>
    private static async Task DoSmoothFocusAsyncWithRotation(
      Transform movingObjectTransform,
      Vector3 finalPosition,
      Quaternion finalRotation,
      float smoothTime = 1.5f)
    {
      var initialPosition = movingObjectTransform.position;

      var movObjDir = Vector3.Normalize(finalPosition - initialPosition);

      var elapsedTime = 0.0f;

      IsDoingFocus = true;
      while (elapsedTime < smoothTime + 1)
      {
        var t = elapsedTime / smoothTime;
        movingObjectTransform.position =
            Vector3.Lerp(movingObjectTransform.position, finalPosition, t);
        movingObjectTransform.rotation =
            Quaternion.Lerp(movingObjectTransform.rotation, finalRotation, t);

        elapsedTime += Time.deltaTime;

        var dirRest = finalPosition - movingObjectTransform.position;
        var dot = Vector3.Dot(movObjDir, dirRest);
        if (dot <= 0)
        {
          break;
        }

        await Task.Yield();
      }

      movingObjectTransform.position = finalPosition;
      movingObjectTransform.rotation = finalRotation;
      IsDoingFocus = false;
    }

    #endregion Focus utilities

  }
}
