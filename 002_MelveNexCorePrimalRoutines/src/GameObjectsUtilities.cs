/*
 * Static helpers for Unity scene objects. They search a transform hierarchy by name, measure and
 * enclose the meshes under an object, copy, snap and scale transforms, animate a transform over
 * time, and pack a transform's local values into a flat float array and back. The name searches
 * and child listings all build on Children, which reads one level of a hierarchy; the recursive
 * searches call themselves on each child. The scale-around methods share one hidden pivot object:
 * they parent it to the target, move it, and detach it again, so they rely on it being free for
 * the whole of each call. SmoothlyMutateTransform connects a coroutine to an awaitable task.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;

namespace MelveNex.Core.PrimalRoutines {
   public static class GameObjectsUtilities
   {
      /// <summary>
      /// Created once when the class is first used. Every scale-around call reuses it as a marker:
      /// it is parented under the target, placed on the world pivot, and read back after the scale
      /// to see how far the pivot moved. It is left unparented between calls.
      /// </summary>
      private static readonly GameObject PivotGameObject = new GameObject("MelveNex.Core.Helpers.GameObjectsUtilities.Pivot");

      /// <summary>
      /// Length in seconds of the SmoothlyMutateTransform animation.
      /// </summary>
      private const float MoveDuration = 3f;

      public static GameObject FindFirstChild(GameObject parent, string name)
      {
         var transformResult = FindFirstChild(parent.transform, name);
         return transformResult == null ? null : transformResult.gameObject;
      }

      /// <summary>
      /// Checks only the direct children by name first. Only if none match does it recurse into
      /// each child in sibling order, returning the first hit found from there. Returns null when
      /// nothing under parent matches; parent itself is never compared.
      /// </summary>
      public static Transform FindFirstChild(Transform parent, string name) {
         var children = Children(parent);
         
         foreach (var _ in children.Where(child => child.name == name)) {
            return _;
         }
         
         return children
            .Select(child => FindFirstChild(child, name))
            .FirstOrDefault(transform => transform != null);
      }

      /// <summary>
      /// Lists direct children in sibling order. With onlyActive, a child is kept only when its own
      /// activeSelf flag is set, so a child under an inactive ancestor still counts.
      /// </summary>
      public static List<Transform> Children(Transform parent, bool onlyActive = false) {
         var children = new List<Transform>();
         for (var i = 0; i < parent.childCount; i++) {
            var child = parent.GetChild(i);
            if (!onlyActive || child.gameObject.activeSelf) {
               children.Add(child);
            }
         }
         return children;
      }

      public static List<GameObject> Children(GameObject parent, bool onlyActive = false)
      {
         return Children(parent.transform, onlyActive)
            .Select(childTransform => childTransform.gameObject)
            .ToList();
      }

      public static List<GameObject> FindAllChildren(GameObject parent, string name) {
         return FindAllChildren(parent.transform, name).Select(transform => transform.gameObject).ToList();
      }
      
      /// <summary>
      /// Collects every descendant named name: first the matching direct children, then each
      /// child's subtree results appended in sibling order. Each transform is visited once, so
      /// there are no duplicates, and an empty list means no match.
      /// </summary>
      public static List<Transform> FindAllChildren(Transform parent, string name)
      {         
         var children = Children(parent);
         var results = children
            .Where(child => child.name == name)
            .ToList();
         foreach (var child in children)
         {
            results.AddRange(FindAllChildren(child, name));
         }

         return results;
      }

      public static void DestroyGameObjectAndAllChildren(GameObject gameObject)
      {
         // GetComponentsInChildren includes gameObject itself, so the root is destroyed along with
         // its descendants. Object.Destroy takes effect at the end of the frame, not at once.
         foreach (var transform in gameObject.GetComponentsInChildren<Transform>())
         {
            Object.Destroy(transform.gameObject);
         }
      }

      /// <summary>
      /// GetComponentsInChildren skips inactive objects by default, so only active MeshRenderers
      /// are gathered; a renderer on the container itself is included.
      /// </summary>
      public static Bounds WorldBoundsOfAllMeshes(in GameObject container)
      {
         var renderers = container.GetComponentsInChildren<MeshRenderer>();
         return WorldBoundsOfAllMeshes(in renderers);
      }

      /// <summary>
      /// Averages the world-space centres of each filter's mesh bounds, and each mesh counts
      /// equally whatever its size. Example: centres at (0,0,0) and (2,0,4) give (1,0,2). An empty
      /// array returns the zero vector before any division.
      /// </summary>
      public static Vector3 WorldCenterOfAllMeshes(in MeshFilter[] filters)
      {
         var sum = Vector3.zero;
         if (filters.Length == 0)
         {
            return sum;
         }

         foreach (var filter in filters)
         {
            sum += filter.transform.TransformPoint(filter.sharedMesh.bounds.center);
         }

         return sum / filters.Length;
      }
      
      public static Bounds WorldBoundsOfAllMeshes(in MeshRenderer[] renderers)
      {
         // Starts from the first renderer's bounds, so the origin is only included when a renderer
         // covers it; an empty array gives a zero-size Bounds at the world origin.
         var bounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds();
         // The first renderer is encapsulated a second time, which leaves the bounds unchanged.
         foreach (var meshRenderer in renderers)
         {
            bounds.Encapsulate(meshRenderer.bounds);
         }

         return bounds;
      }

      public static Bounds WorldBoundsOfAllMeshes(in MeshCollider[] colliders)
      {
         // Starts from the first collider's bounds as well; an empty array gives a zero-size Bounds
         // at the world origin.
         var bounds = colliders.Length > 0 ? colliders[0].bounds : new Bounds();
         foreach (var meshRenderer in colliders)
         {
            bounds.Encapsulate(meshRenderer.bounds);
         }

         return bounds;
      }

      public static void AddBoxColliderContainingAllMeshes(ref GameObject container)
      {
         // The world-space bounds are converted into the container's local space.
         var totalBounds = WorldBoundsOfAllMeshes(in container);
         var collider = container.AddComponent<BoxCollider>();
         collider.center = container.transform.InverseTransformPoint(totalBounds.center);
         // InverseTransformVector applies the container's inverse rotation and scale, so a
         // negative or rotated scale can flip component signs; taking Abs keeps every box
         // dimension positive.
         var localSize = container.transform.InverseTransformVector(totalBounds.size);
         collider.size = new Vector3(Mathf.Abs(localSize.x), Mathf.Abs(localSize.y), Mathf.Abs(localSize.z));
      }
      
      /// <summary>
      /// Adds a MeshCollider on the object of every active MeshRenderer under the container,
      /// including the container itself.
      /// </summary>
      public static void AddCollidersToAllMeshes(ref GameObject container)
      {
         var renderers = container.GetComponentsInChildren<MeshRenderer>();
         foreach (var renderer in renderers)
         {
            renderer.gameObject.AddComponent<MeshCollider>();
         }
      }

      /// <summary>
      /// Puts the transform at its parent's origin with no rotation and unit scale.
      /// </summary>
      public static void ResetLocalTransform(Transform transformToReset)
      {
         transformToReset.localPosition = Vector3.zero;
         transformToReset.localRotation = Quaternion.identity;
         transformToReset.localScale = Vector3.one;
      }

      /**
       * Copy Local TRS values of a Transform onto another Transform.
       * 
       * This is helpful when you want to copy a Transform children that was predefined in the Editor,
       *    and is not child of the Transform that you're target to modify
       */
      public static void CopyLocalTransform(in Transform from, Transform to)
      {
         to.localPosition = from.localPosition;
         to.localRotation = from.localRotation;
         to.localScale = from.localScale;
      }
      
      /// <summary>
      /// A true flag takes that axis's coordinate from from; a false flag keeps the target's own.
      /// With all flags true, the target snaps to from's position.
      /// </summary>
      public static void SnapTransformPosition(in Transform from, Transform to, bool snapX = true, bool snapY = true, bool snapZ = true)
      {
         to.position = new Vector3(
            snapX ? from.position.x : to.position.x, 
            snapY ? from.position.y : to.position.y, 
            snapZ ? from.position.z : to.position.z);
      }

      /// <summary>
      /// Scales so that the world point pivotPosition stays put. The marker is parented to the
      /// transform and placed on the point, the scale changes and carries the child marker with it,
      /// and then the transform is shifted back by however far the marker moved. Example:
      /// scaleFactor 2 on a unit-scale object at the origin with the pivot at (1,0,0) moves the
      /// marker to (2,0,0), so the transform shifts by (-1,0,0).
      /// </summary>
      public static void ScaleAround(ref Transform transform, in Vector3 pivotPosition, in float scaleFactor)
      {
         PivotGameObject.transform.SetParent(transform);
         PivotGameObject.transform.position = pivotPosition;

         var globalScale = scaleFactor * transform.lossyScale;
         SetLocalScaleFromGlobal(ref transform, in globalScale);
         transform.position += pivotPosition - PivotGameObject.transform.position;
         PivotGameObject.transform.SetParent(null);
      }
      
      /// <summary>
      /// Extension-method form of the same pivot-preserving scale by a world-scale factor.
      /// </summary>
      public static void ScaleAround(this Transform transform, in Vector3 pivotPosition, in float scaleFactor)
      {
         PivotGameObject.transform.SetParent(transform);
         PivotGameObject.transform.position = pivotPosition;

         var globalScale = scaleFactor * transform.lossyScale;
         SetLocalScaleFromGlobal(ref transform, in globalScale);
         transform.position += pivotPosition - PivotGameObject.transform.position;
         PivotGameObject.transform.SetParent(null);
      }
      
      public static void LocalScaleAround(Transform transformToScale, in Transform pivotTransform, in Vector3 newScale)
      {
         var pivotPosition = pivotTransform.position;
         LocalScaleAround(transformToScale, in pivotPosition, in newScale);
      }

      /// <summary>
      /// Uses the same pivot correction as ScaleAround, but writes newScale straight to localScale
      /// instead of deriving it from a world-scale factor.
      /// </summary>
      public static void LocalScaleAround(Transform transform, in Vector3 pivotPosition, in Vector3 newScale)
      {
         PivotGameObject.transform.SetParent(transform);
         PivotGameObject.transform.position = pivotPosition;

         transform.localScale = newScale;
         transform.position += pivotPosition - PivotGameObject.transform.position;
         PivotGameObject.transform.SetParent(null);
      }


      /// <summary>
      /// Setting localScale to one first makes lossyScale equal the parents' combined scale, and
      /// dividing the wanted world scale by that gives the local scale. Example: a parent scale of
      /// (2,2,2) and a globalScale of (4,4,4) give a localScale of (2,2,2).
      /// </summary>
      public static void SetLocalScaleFromGlobal(ref Transform transform, in Vector3 globalScale)
      {
         transform.localScale = Vector3.one;
         transform.localScale = new Vector3(
            globalScale.x / transform.lossyScale.x,
            globalScale.y / transform.lossyScale.y,
            globalScale.z / transform.lossyScale.z);
      }

      /// <summary>
      /// Returns the existing T if there is one, otherwise adds one, so repeated calls do not add
      /// more of the same component.
      /// </summary>
      public static T AddComponentIfMissing<T>(ref GameObject gameObject) where T : Component
      {
         var component = gameObject.GetComponent<T>();
         if (component == null)
         {
            component = gameObject.AddComponent<T>();
         }

         return component;
      }
      
      /// <summary>
      /// Places the object offset units along the camera's forward direction from the camera
      /// position and leaves its rotation as it was.
      /// </summary>
      public static void PlaceGameObjectInFrontOfCamera(Camera camera, GameObject gameObject, float offset)
      {
         var transform = camera.transform;
         gameObject.transform.SetPositionAndRotation(transform.position + transform.forward * offset,
            gameObject.transform.rotation);
      }

      /// <summary>
      /// Reads endTransform's world position, world rotation and local scale once, at call time;
      /// later changes to endTransform are not followed.
      /// </summary>
      public static async Task SmoothlyMutateTransform(Transform transform, Transform endTransform)
      {
         await SmoothlyMutateTransform(transform, endTransform.position, endTransform.rotation, endTransform.localScale);
      }
      
      /// <summary>
      /// Each frame lerps from the transform's current values toward the targets by
      /// elapsed/MoveDuration, so the step fraction grows from 0 toward 1 over three seconds. The
      /// loop ends on the frame where elapsed time passes MoveDuration, and only then is the task
      /// completed. Position and rotation are world-space; scale is local.
      /// </summary>
      public static async Task SmoothlyMutateTransform(Transform transform, Vector3 endPosition, Quaternion endRotation, Vector3 endLocalScale)
      {
         var taskCompletionSource = new TaskCompletionSource<Task>();

         IEnumerator SmoothlyMoveTransformSegment()
         {
            var elapsedTime = 0f;

            while (true)
            {
               var percentComplete = elapsedTime / MoveDuration;
               transform.position = Vector3.Lerp(transform.position, endPosition, percentComplete);
               transform.rotation = Quaternion.Lerp(transform.rotation, endRotation, percentComplete);
               transform.localScale = Vector3.Lerp(transform.localScale, endLocalScale, percentComplete);
               elapsedTime += Time.deltaTime;
               var finished = elapsedTime > MoveDuration;
               if (finished)
               {
                  break;
               }

               yield return null;
            }

            taskCompletionSource.SetResult(null);
         }

         // StaticCoroutineManager runs the coroutine. The await resumes only after SetResult, so
         // if the coroutine stops before the end of the loop, the task never completes.
         StaticCoroutineManager.StartCoroutine(SmoothlyMoveTransformSegment());
         await taskCompletionSource.Task;
      }
      
      /// <summary>
      /// Applies a 10-float array, as made by SerializableObjectFromLocalTransform, as local
      /// position, rotation and scale. An array shorter than 10 throws on indexing, and the
      /// quaternion is used as stored.
      /// </summary>
      public static void SetTransformFromSerializedObject(Transform transform, float[] serializedObject) {
         var position = default(Vector3);
         var rotation = default(Quaternion);
         var localScale = default(Vector3);
         SetTransformFromSerializedObject(ref position, ref rotation, ref localScale, serializedObject);
         transform.localPosition = position;
         transform.localRotation = rotation;
         transform.localScale = localScale;
      }

      /// <summary>
      /// Layout: indices 0–2 hold position x, y, z; 3–6 hold rotation x, y, z, w; 7–9 hold scale x,
      /// y, z. Any entries past index 9 are ignored.
      /// </summary>
      public static void SetTransformFromSerializedObject(ref Vector3 position, ref Quaternion rotation, ref Vector3 localScale, float[] serializedObject) {
         position.x = serializedObject[0];
         position.y = serializedObject[1];
         position.z = serializedObject[2];
         rotation.x = serializedObject[3];
         rotation.y = serializedObject[4];
         rotation.z = serializedObject[5];
         rotation.w = serializedObject[6];
         localScale.x = serializedObject[7];
         localScale.y = serializedObject[8];
         localScale.z = serializedObject[9];
      }
      
      public static float[] SerializableObjectFromLocalTransform(Transform transform) {
         return SerializableObjectFromTransform(transform.localPosition, transform.localRotation, transform.localScale);
      }

      /// <summary>
      /// Writes the same 10-value layout; the Vector3 indexers 0..2 and the Quaternion indexers
      /// 0..3 map to x, y, z and x, y, z, w.
      /// </summary>
      public static float[] SerializableObjectFromTransform(Vector3 position, Quaternion rotation, Vector3 localScale) {
         return new [] {
            position[0],
            position[1],
            position[2],
            rotation[0],
            rotation[1],
            rotation[2],
            rotation[3],
            localScale[0],
            localScale[1],
            localScale[2]
         };
      }
      
      /// <summary>
      /// Two nulls mean unchanged; one null or differing lengths mean changed. Otherwise any pair
      /// differing by more than float.Epsilon, the smallest positive float, counts as changed, so
      /// [1, 2] against [1, 2.0001] is a change.
      /// </summary>
      public static bool ValueChanged(float[] newValue, float[] oldValue) {
         if (newValue == null && oldValue == null) {
            return false;
         }

         if (newValue == null || oldValue == null) {
            return true;
         }

         return newValue.Length != oldValue.Length || oldValue.Where((t, i) => Mathf.Abs(newValue[i] - t) > float.Epsilon).Any();
      }
      
      /// <summary>
      /// Walks upward from transform itself, checking at most levels transforms including the
      /// start, and returns the first T found. With the default of 12, the eleventh parent is the
      /// last one checked. Running past the root or using up levels logs a warning and returns
      /// null; levels of 0 or less checks nothing.
      /// </summary>
      public static T GetFirstComponentInAncestors<T>(this Transform transform, int levels = 12) where T : Component {
         var candidateTransform = transform;

         for (var i = 0; i < levels; i++) {
            if (candidateTransform == null) {
               break;
            }

            var overridable = candidateTransform.GetComponent<T>();
            if (overridable != null) {
               return overridable;
            }

            candidateTransform = candidateTransform.parent;
         }

         Debug.LogWarning($"Failed to find component of type {typeof(T).Name} in first {levels} ancestors of GameObject {transform.gameObject.name}");
         return null;
      }
      
      /// <summary>
      /// Tests each world axis on its own, with inclusive bounds in either order, so the two
      /// objects may be any opposite corners of an axis-aligned box. Example: the point (1,5,0)
      /// between (0,0,0) and (2,4,0) fails on y.
      /// </summary>
      public static bool PointIsBetween(this Vector3 pointInWorldSpace, GameObject boundsMin, GameObject boundsMax) {
         return MelveNexMath.IsBetween(pointInWorldSpace.x, boundsMin.transform.position.x, boundsMax.transform.position.x) &&
                MelveNexMath.IsBetween(pointInWorldSpace.y, boundsMin.transform.position.y, boundsMax.transform.position.y) &&
                MelveNexMath.IsBetween(pointInWorldSpace.z, boundsMin.transform.position.z, boundsMax.transform.position.z);
      }
   }
}
