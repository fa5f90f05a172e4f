using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
	/// <summary>
	/// The scaling helpers share one pivot object, so calls must run one at a time on Unity's main
	/// thread.
	/// </summary>
	public static class GameObjectsUtilities
	{
		/// <summary>
		/// This object is created the first time the class is used. ScaleAround and
		/// LocalScaleAround parent it to their target and detach it again before returning.
		/// </summary>
		private static readonly GameObject PivotGameObject = KeepAcrossScenes(new GameObject("MelveNex.Core.Helpers.GameObjectsUtilities.Pivot"));

		private static GameObject KeepAcrossScenes(GameObject gameObject)
		{
			if (Application.isPlaying)
			{
				Object.DontDestroyOnLoad(gameObject);
			}
			return gameObject;
		}

		private static Bounds TransformBounds(Transform transform, Bounds localBounds)
		{
			var worldBounds = new Bounds(transform.TransformPoint(localBounds.center), Vector3.zero);
			var extents = localBounds.extents;
			for (var i = 0; i < 8; ++i)
			{
				var corner = new Vector3(
					(i & 1) == 0 ? -extents.x : extents.x,
					(i & 2) == 0 ? -extents.y : extents.y,
					(i & 4) == 0 ? -extents.z : extents.z);
				worldBounds.Encapsulate(transform.TransformPoint(localBounds.center + corner));
			}
			return worldBounds;
		}

	#region Hierarchal searches

		/// <summary>
		/// Find the FIRST instance of a child by name.
		/// </summary>
		/// <param name="parent">The parent object to search and search all children.</param>
		/// <param name="name">The name of the child to search for.</param>
		/// <returns>The matching GameObject.</returns>
		[PublicAPI]
		public static GameObject FindFirstChild(GameObject parent, string name)
		{
			var _transform = FindFirstChild(parent.transform, name);
			return _transform?.gameObject;
		}

		/// <summary>
		/// Find the FIRST instance of a child by name.
		/// </summary>
		/// <param name="parent">The parent object to search and search all children.</param>
		/// <param name="name">The name of the child to search for.</param>
		/// <returns>The matching GameObject.</returns>
		[PublicAPI]
		public static Transform FindFirstChild(Transform parent, string name)
		{
			// Direct children are checked before any deeper level. A same-named direct child
			// therefore wins over a match deeper in an earlier sibling's subtree. The parent
			// itself is never matched.
			var _children = Children(parent);

			// Fast check for immediate children
			foreach (var _child in _children.Where(_child => _child.name == name))
			{
				return _child;
			}

			// Slow, full tree search
			return _children
				.Select(_child => FindFirstChild(_child, name))
				.FirstOrDefault(_transform => _transform != null);
		}

		/// <summary>
		/// Lists the immediate children of a transform.
		/// </summary>
		/// <param name="parent">The transform whose children are listed.</param>
		/// <returns>The immediate children, in order.</returns>
		public static List<Transform> Children(Transform parent)
		{
			// The children are copied into a list so callers can enumerate them more than once.
			var _children = new List<Transform>();
			for (var i = 0; i < parent.childCount; ++i)
			{
				_children.Add(parent.GetChild(i));
			}
			return _children;
		}

		/// <summary>
		/// Find ALL instances by name.
		/// </summary>
		/// <param name="parent">The parent object to search all children.</param>
		/// <param name="name">The name of the child to search for.</param>
		/// <returns>A list of all transforms that match.</returns>
		public static List<GameObject> FindAllChildren(GameObject parent, string name)
		{
			var _transforms = FindAllChildren(parent.transform, name);
			return _transforms.Select(transform => transform.gameObject).ToList();
		}

		/// <summary>
		/// Find ALL instances by name.
		/// </summary>
		/// <param name="parent">The parent object to search all children.</param>
		/// <param name="name">The name of the child to search for.</param>
		/// <returns>A list of all transforms that match.</returns>
		public static List<Transform> FindAllChildren(Transform parent, string name)
		{
			var _children = Children(parent);

			// Fast check for immediate children
			var _namedChildren = _children.Where(child => child.name == name).ToList();

			// Slow, full tree search
			foreach (var child in _children)
			{
				_namedChildren.AddRange(FindAllChildren(child, name));
			}

			return _namedChildren;
		}

		/// <summary>
		/// Destroys a GameObject and all of its children, recursively.
		/// </summary>
		/// <param name="gameObject">The GameObject to destroy.</param>
		public static void DestroyGameObjectAndAllChildren(GameObject gameObject)
		{
			// The array includes gameObject itself. Destroy takes effect at the end of the frame,
			// so these objects stay usable until then.
			var transforms = gameObject.GetComponentsInChildren<Transform>();
			foreach (var child in transforms)
			{
				Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Gathers the bounds of all MeshFilter children of a GameObject.
		/// </summary>
		/// <param name="container">The GameObject to gather the bounds of.</param>
		/// <returns>A Bounds that encompasses all MeshFilters.</returns>
		[PublicAPI]
		public static Bounds BoundsOfAllMeshes(in GameObject container)
		{
			// The box starts from the first mesh. With no meshes, it is an empty box at the origin.
			var bounds = new Bounds();
			var hasBounds = false;
			foreach (var meshFilter in container.GetComponentsInChildren<MeshFilter>())
			{
				// Reading .mesh gives each filter its own mesh instance. mesh.bounds is in that
				// mesh's local space, so it is converted to world space.
				var meshBounds = TransformBounds(meshFilter.transform, meshFilter.mesh.bounds);
				if (hasBounds)
				{
					bounds.Encapsulate(meshBounds);
				}
				else
				{
					bounds = meshBounds;
					hasBounds = true;
				}
			}
			return bounds;
		}

		/// <summary>
		/// Gathers the bounds of all MeshRenderer children of a GameObject.
		/// </summary>
		/// <param name="container">The GameObject to gather the bounds of.</param>
		/// <returns>A Bounds that encompasses all MeshRenderers.</returns>
		[PublicAPI]
		public static Bounds BoundsOfAllMeshRenderers(in GameObject container)
		{
			// The box starts from the first renderer, as in BoundsOfAllMeshes. Renderer
			// bounds are in world space.
			var bounds = new Bounds();
			var hasBounds = false;
			foreach (var meshRenderer in container.GetComponentsInChildren<MeshRenderer>())
			{
				if (hasBounds)
				{
					bounds.Encapsulate(meshRenderer.bounds);
				}
				else
				{
					bounds = meshRenderer.bounds;
					hasBounds = true;
				}
			}
			return bounds;
		}

		/// <summary>
		/// Adds a <see cref="BoxCollider"/> that encompasses the <see cref="MeshRenderer"/>s of the given GameObject's children.
		/// </summary>
		/// <param name="container">The GameObject to add the collider to.</param>
		public static void AddBoxColliderContainingAllMeshes(ref GameObject container)
		{
			var bounds = BoundsOfAllMeshRenderers(container);
			// The world-space bounds are converted into the container's local space.
			var boxCollider = container.AddComponent<BoxCollider>();
			boxCollider.center = container.transform.InverseTransformPoint(bounds.center);
			var localSize = container.transform.InverseTransformVector(bounds.size);
			boxCollider.size = new Vector3(Mathf.Abs(localSize.x), Mathf.Abs(localSize.y), Mathf.Abs(localSize.z));
		}

		/// <summary>
		/// Gather all child Meshes and add MeshCollider to them.
		/// </summary>
		[PublicAPI]
		public static void AddCollidersToAllMeshes(ref GameObject container)
		{
			var meshRenderers = container.GetComponentsInChildren<MeshRenderer>();
			foreach (var meshRenderer in meshRenderers)
			{
				// This adds another collider even if the object already has one, so calling it
				// twice doubles them.
				meshRenderer.gameObject.AddComponent<MeshCollider>();
			}
		}

	#endregion

	#region Transformations

		/// <summary>
		/// Resets the local position, rotation, and scale of a transform.
		/// </summary>
		/// <param name="transformToReset">The transform to reset the local values of.</param>
		[PublicAPI]
		public static void ResetLocalTransform(Transform transformToReset)
		{
			transformToReset.localPosition = Vector3.zero;
			transformToReset.localRotation = Quaternion.identity;
			transformToReset.localScale = Vector3.one;
		}

		/// <summary>
		/// Copies the local position, rotation, and scale of a transform to another.
		/// </summary>
		/// <param name="from">The source transform providing position, rotation, and scale.</param>
		/// <param name="to">The target transform to be updated.</param>
		[PublicAPI]
		public static void CopyLocalTransform(in Transform from, Transform to)
		{
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
		}

		/// <summary>
		/// For each axis, a true flag takes `from`'s coordinate and a false flag keeps `to`'s.
		/// With every flag true, `to` moves to `from`'s position.
		/// </summary>
		[PublicAPI]
		public static void SnapTransformPosition(in Transform from, Transform to,
			bool snapX = true, bool snapY = true, bool snapZ = true)
		{
			to.position = new Vector3(
				snapX ? from.position.x : to.position.x,
				snapY ? from.position.y : to.position.y,
				snapZ ? from.position.z : to.position.z);
		}

		/// <summary>
		/// Scales the transform given a global point of reference.
		/// </summary>
		/// <param name="transform">The transform to scale.</param>
		/// <param name="pivotPosition">The pivot position to scale around.</param>
		/// <param name="scaleFactor">The scale factor to apply.</param>
		[PublicAPI]
		public static void ScaleAround(ref Transform transform, in Vector3 pivotPosition, in float scaleFactor)
		{
			// The pivot rides along as a child while scaling. Moving the transform by how far the
			// pivot drifted keeps the pivot's world point fixed. Example: with the transform at
			// the origin, pivot (1,0,0) and factor 2, the child lands at (2,0,0), so the transform
			// moves to (-1,0,0).
			PivotGameObject.transform.SetParent(transform);
			PivotGameObject.transform.position = pivotPosition;
			// The factor multiplies the current world scale, so factor 2 on lossyScale (1,1,1)
			// requests (2,2,2).
			SetLocalScaleFromGlobal(ref transform, scaleFactor * transform.lossyScale);

			transform.position += pivotPosition - PivotGameObject.transform.position;
			// Detaching prevents the shared pivot from being destroyed along with the target's
			// hierarchy.
			PivotGameObject.transform.SetParent(null);
			KeepAcrossScenes(PivotGameObject);
		}

		/// <summary>
		/// Scales the transform given a global point of reference.
		/// </summary>
		/// <param name="transform">The transform to scale.</param>
		/// <param name="pivotPosition">The pivot position to scale around.</param>
		/// <param name="scaleFactor">The scale factor to apply.</param>
		public static void ScaleAround(Transform transform, in Vector3 pivotPosition, in float scaleFactor)
		{
			PivotGameObject.transform.SetParent(transform);
			PivotGameObject.transform.position = pivotPosition;
			// Same steps as the ref overload. The ref here only applies to this local parameter.
			SetLocalScaleFromGlobal(ref transform, scaleFactor * transform.lossyScale);

			transform.position += pivotPosition - PivotGameObject.transform.position;
			PivotGameObject.transform.SetParent(null);
			KeepAcrossScenes(PivotGameObject);
		}

		/// <summary>
		/// Scales the transform's localScale to newScale around the position of a pivot transform.
		/// </summary>
		/// <param name="transformToScale">The transform to scale.</param>
		/// <param name="pivotTransform">The transform whose position is the pivot.</param>
		/// <param name="newScale">The local scale factor to apply.</param>
		[PublicAPI]
		public static void LocalScaleAround(Transform transformToScale, in Transform pivotTransform, in Vector3 newScale)
		{
			LocalScaleAround(transformToScale, pivotTransform.position, newScale);
		}

		/// <summary>
		/// Scales the transform's localScale to newScale around a pivot point.
		/// </summary>
		/// <param name="transform">The transform to scale.</param>
		/// <param name="pivotPosition">The pivot point to scale around.</param>
		/// <param name="newScale">The local scale factor to apply.</param>
		[PublicAPI]
		public static void LocalScaleAround(Transform transform, in Vector3 pivotPosition, in Vector3 newScale)
		{
			PivotGameObject.transform.SetParent(transform);
			PivotGameObject.transform.position = pivotPosition;
			// newScale replaces the local scale outright rather than multiplying it.
			transform.localScale = newScale;
			transform.position += pivotPosition - PivotGameObject.transform.position;
			PivotGameObject.transform.SetParent(null);
			KeepAcrossScenes(PivotGameObject);
		}

		/// <summary>
		/// Mutates a transform so that its global lossyScale is approximately the desired scale.
		/// </summary>
		/// <param name="transform">The transform to change the scale of.</param>
		/// <param name="globalScale">The desired lossyScale.</param>
		[PublicAPI]
		public static void SetLocalScaleFromGlobal(ref Transform transform, in Vector3 globalScale)
		{
			// start from 1 since we know that's a well-defined scale
			transform.localScale = Vector3.one;

			// With localScale at one, lossyScale equals the parent chain's scale. So a parent of
			// (2,2,2) and a wanted (4,4,4) give local (2,2,2). A zero parent axis gives infinity
			// or NaN. Under rotation or skew the match is only approximate.
			transform.localScale = LocalScaleFromGlobal(transform, globalScale);
		}

		/// <summary>
		/// Computes what the local scale of a transform should be to match the global scale.
		/// </summary>
		/// <param name="transform">The GameObject's transform to base the calculation on.</param>
		/// <param name="globalScale">A scale you wish a GameObject had, globally.</param>
		/// <returns>The local scale that is necessary to make the GameObject have that scale.</returns>
		public static Vector3 LocalScaleFromGlobal(in Transform transform, in Vector3 globalScale)
		{
			// lossyScale includes this transform's own localScale. Callers wanting the parent-only
			// ratio reset localScale to one first, as SetLocalScaleFromGlobal does.
			return new Vector3(
				globalScale.x / transform.lossyScale.x,
				globalScale.y / transform.lossyScale.y,
				globalScale.z / transform.lossyScale.z);
		}

	#endregion

		/// <summary>
		/// Gets a component if it already exists, or adds it to the GameObject if it didn't already exist.
		/// "Get or add" for a <see cref="Component">component</see>.
		/// </summary>
		/// <param name="gameObject">The GameObject to get or add a component to.</param>
		/// <typeparam name="T">The type of Component to get or add.</typeparam>
		/// <returns>The instance of the <see cref="Component">component</see>.</returns>
		public static T AddComponentIfMissing<T>(ref GameObject gameObject) where T : Component
		{
			// Unity's overloaded == treats destroyed components as null, so those count as missing
			// too.
			var component = gameObject.GetComponent<T>();
			if (component == null)
			{
				component = gameObject.AddComponent<T>();
			}
			return component;
		}

		/// <summary>
		/// Place a GameObject in front of a Camera, preserving orientation.
		/// </summary>
		/// <param name="camera">The Camera to locate the point in front of.</param>
		/// <param name="gameObject">The object to place.</param>
		/// <param name="offset">The offset in meters along the camera's viewing vector.</param>
		public static void PlaceGameObjectInFrontOfCamera(Camera camera, GameObject gameObject, float offset)
		{
			var _cameraTransform = camera.transform;
			var _viewerPosition = _cameraTransform.position;
			var _forward = _cameraTransform.forward;
			// Only the position changes, and the rotation is written back as it was. An offset of
			// 2 places the object 2 units along the camera's forward vector.
			gameObject.transform.SetPositionAndRotation(_viewerPosition + _forward * offset, gameObject.transform.rotation);
		}

		/// <summary>
		/// Smoothly mutates the position, scale, and orientation of a <see cref="Transform">transform</see> to a given <see cref="Transform">end transform</see>.
		/// </summary>
		/// <param name="transform">The transform to change.</param>
		/// <param name="endTransform">The transform to end up with.</param>
		/// <returns>A Task that can be waited on.</returns>
		[PublicAPI]
		public static async Task SmoothlyMutateTransform(
			Transform transform,
			Transform endTransform)
		{
			// The coroutine completes this source when it ends, which lets callers await a
			// frame-driven animation.
			var taskCompletionSource = new TaskCompletionSource<Task>();

			IEnumerator SmoothlyMutateTransform()
			{
				var elapsedTime = 0.0f;
				var duration = 3.0f;
				// The end position is captured once. Rotation and scale are read from endTransform
				// every frame, so they follow it if it changes.
				var endPosition = endTransform.position;
				while (true)
				{
					// Each step blends from the current value toward the end by a fraction that
					// grows over the 3 seconds. Motion is fast early and slows near the end.
					var t = elapsedTime / duration;

					transform.position = Vector3.Lerp(transform.position, endPosition, t);
					transform.rotation = Quaternion.Lerp(transform.rotation, endTransform.rotation, t);
					transform.localScale = Vector3.Lerp(transform.localScale, endTransform.localScale, t);

					elapsedTime += Time.deltaTime;

					var transitionIsComplete = elapsedTime > duration;
					if (transitionIsComplete)
					{
						break;
					}

					// Yielding null resumes once per frame, and Time.deltaTime advances the
					// elapsed time to match.
					yield return null;
				}
				taskCompletionSource.SetResult(null);
			}

			StaticCoroutineManager.StartCoroutine(SmoothlyMutateTransform());

			await taskCompletionSource.Task;
		}

		/// <summary>
		/// Sets a transform's position, rotation, and local scale given a serialized object.
		/// </summary>
		/// <param name="transform">The transform to set.</param>
		/// <param name="serializedObject">A serialized object that describes the desired position, rotation, and local scale.</param>
		[PublicAPI]
		public static void SetTransformFromSerializedObject(Transform transform, float[] serializedObject)
		{
			// The values are applied as local position, rotation and scale.
			var position = new Vector3();
			var rotation = new Quaternion();
			var localScale = new Vector3();

			SetTransformFromSerializedObject(ref position, ref rotation, ref localScale, serializedObject);

			transform.localPosition = position;
			transform.localRotation = rotation;
			transform.localScale = localScale;
		}

		/// <summary>
		/// Sets a position, rotation, and local scale given a serialized object.
		/// </summary>
		/// <param name="position">The position to set.</param>
		/// <param name="rotation">The rotation to set.</param>
		/// <param name="localScale">The local scale to set.</param>
		/// <param name="serializedObject">A serialized object that describes the desired position, rotation, and local scale.</param>
		[PublicAPI]
		public static void SetTransformFromSerializedObject(
			ref Vector3 position,
			ref Quaternion rotation,
			ref Vector3 localScale,
			float[] serializedObject)
		{
			// Layout: [0..2] position, [3..6] quaternion x, y, z, w, [7..9] scale. Fewer than 10
			// elements throws IndexOutOfRangeException. Extra elements are ignored, and the
			// quaternion is used as given.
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

		/// <summary>
		/// Gets the serialized (float array) representation of a transform's local position, rotation, and local scale.
		/// </summary>
		/// <param name="transform">The transform to serialize.</param>
		/// <returns>A float array representing the current state of a transform's local position, rotation, and local scale.</returns>
		[PublicAPI]
		public static float[] SerializableObjectFromLocalTransform(Transform transform)
		{
			return SerializableObjectFromTransform(transform.localPosition, transform.localRotation, transform.localScale);
		}

		/// <summary>
		/// Gets the serialized (float array) representation of a position, rotation, and local scale.
		/// </summary>
		/// <param name="position">The desired position.</param>
		/// <param name="rotation">The desired rotation.</param>
		/// <param name="localScale">The desired local scale.</param>
		/// <returns>A float array containing the serialized object of the transform description.</returns>
		[PublicAPI]
		public static float[] SerializableObjectFromTransform(Vector3 position, Quaternion rotation, Vector3 localScale)
		{
			// This is the same 10-float layout the reader expects. The indexers map 0..2 to x, y,
			// z and 3 to w.
			return new[] { position[0], position[1], position[2], rotation[0], rotation[1], rotation[2], rotation[3], localScale[0], localScale[1], localScale[2] };
		}

		/// <summary>
		/// Gets the first component of type <typeparamref name="T"/> amongst ancestors and logs a warning if not found.
		/// </summary>
		/// <param name="transform">The <see cref="Transform"/> to begin searching at.</param>
		/// <param name="levels">The number of levels up the tree to search.</param>
		/// <typeparam name="T">The type of <see cref="Component"/> to search for.</typeparam>
		/// <returns>An instance of type <typeparamref name="T"/>.</returns>
		public static T GetFirstComponentInAncestors<T>(Transform transform, int levels = 12) where T : Component
		{
			var currentTransform = transform;
			// The start transform counts as the first level, so levels = 1 checks only it. The
			// walk also stops at the root.
			for (var i = 0; i < levels && currentTransform != null; ++i)
			{
				var component = currentTransform.GetComponent<T>();
				if (component != null)
				{
					return component;
				}

				currentTransform = currentTransform.parent;
			}

			// This is reached when levels run out, when the root is passed, or when levels is 0 or
			// less. Returns null.
			Debug.LogWarning($"Failed to find component of type {typeof(T).Name} in first {levels} ancestors of GameObject {transform.gameObject.name}");
			return default;
		}

		/// <summary>
		/// Determines whether a given point in world space is within both a minimum and maximum point (in world space).
		/// <para>
		/// This is currently used for checking if a point is within both the positions of 2 GameObjects.
		/// </para>
		/// </summary>
		/// <param name="pointInWorldSpace">A point in 3D space to determine if it's between both <paramref name="boundsMin"/> and <paramref name="boundsMax"/>.</param>
		/// <param name="boundsMin">One of the 2 bounds to use for checking if a point is inbetween.</param>
		/// <param name="boundsMax">Another bounds to use for checking if a point is inbetween.</param>
		/// <returns>True if <paramref name="pointInWorldSpace"/> is inbetween <paramref name="boundsMin"/> and <paramref name="boundsMax"/> (inclusive), otherwise false.</returns>
		[PublicAPI]
		public static bool PointIsBetween(Vector3 pointInWorldSpace, GameObject boundsMin, GameObject boundsMax)
		{
			var xPoint = pointInWorldSpace.x;
			var yPoint = pointInWorldSpace.y;
			var zPoint = pointInWorldSpace.z;
			var min = boundsMin.transform.position;
			var max = boundsMax.transform.position;
			// The single & evaluates every axis. IsBetween accepts either order, so boundsMin may
			// exceed boundsMax on any axis.
			return MelveNexMath.IsBetween(xPoint, min.x, max.x) & MelveNexMath.IsBetween(yPoint, min.y, max.y) &
			       MelveNexMath.IsBetween(zPoint, min.z, max.z);
		}
	}
}
