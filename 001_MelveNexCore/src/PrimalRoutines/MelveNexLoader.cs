/*
 * Loads a fixed set of materials, prefabs, textures and UI templates from Addressables in the
 * static constructor and exposes them as static fields. Each load goes through Addressable<T>,
 * which blocks until the asset is ready and caches it by address in a shared dictionary. Failures
 * other than an unknown key are logged and leave the field at its default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UIElements;

// ReSharper disable InconsistentNaming

namespace MelveNex.Core.PrimalRoutines
{
	public static class MelveNexLoader
	{
		#region Prefabricated

		public static GameObject WaysInside;

		public static GameObject GpsPrefab;

		#endregion

		#region Resources

		public static readonly Material ShadeMaterial;
		public static Material TriangleEffectMaterial;

		public static readonly Material StandardMaterialVertexColor;
		public static readonly Material TexturedMeshMaterialForObj;

		public static readonly Texture2D SpaceIcon;
		public static readonly Texture2D WellsIcon;
		public static readonly Texture2D MeshIcon;
		public static readonly Texture2D VolumeIcon;
		public static readonly Texture2D AnnotationIcon;
		public static readonly Texture2D ProbeIcon;

		private static readonly Dictionary<string, object> LoadedAddressables;

		public static readonly VisualTreeAsset ClippingPrimitivesListItem;
		public static readonly VisualTreeAsset ModifiersListItem;
		public static readonly GameObject VectorParticles;

		#endregion

		static MelveNexLoader()
		{
			// Replaces the resource manager's exception handler with one that rethrows whatever it
			// receives.
			void CustomExceptionHandler(AsyncOperationHandle handle, Exception exception)
			{
				throw exception;
			}

			// Must be created before the first Addressable<T> call below, because that call reads
			// and fills this dictionary.
			LoadedAddressables = new Dictionary<string, object>();
			ResourceManager.ExceptionHandler = CustomExceptionHandler;

			TriangleEffectMaterial = Addressable<Material>("TriangleEffectMaterial.mat");
			StandardMaterialVertexColor = Addressable<Material>("StandardMaterialVertexColor.mat");
			ShadeMaterial = Addressable<Material>("Icon Material Shade.mat");
			TexturedMeshMaterialForObj = Addressable<Material>("TexturedMeshMaterialForObj.mat");

			WaysInside = Addressable<GameObject>("4 Ways Inside 1.prefab");
			GpsPrefab = Addressable<GameObject>("3D Prefabs/GPS.prefab");

			SpaceIcon = Addressable<Texture2D>("Icons/custom-icons/space2.png");
			WellsIcon = Addressable<Texture2D>("from_blender/wells.png");
			MeshIcon = Addressable<Texture2D>("Icons/custom-icons/mesh-curved.png");
			VolumeIcon = Addressable<Texture2D>("from_blender/volume.png");
			AnnotationIcon = Addressable<Texture2D>("from_blender/annotation.png");
			ProbeIcon = Addressable<Texture2D>("from_blender/probe.png");

			ClippingPrimitivesListItem = Addressable<VisualTreeAsset>("clipping-primitives-list-item.uxml");
			ModifiersListItem = Addressable<VisualTreeAsset>("modifiers-list-item.uxml");
			VectorParticles = Addressable<GameObject>("VectorParticles.prefab");
		}

		public static T Addressable<T>(string address)
		{
			// In the editor the cache is emptied on every call, so each request loads the asset
			// again.
			if (Application.isEditor)
			{
				LoadedAddressables.Clear();
			}

			// The cast assumes the address was first loaded with the same T; asking for another
			// type throws InvalidCastException.
			if (LoadedAddressables.ContainsKey(address))
			{
				return (T)LoadedAddressables[address];
			}

			T loaded;
			try
			{
				// WaitForCompletion blocks the calling thread until the load finishes; the asset
				// is cached only after it succeeds.
				loaded = Addressables.LoadAssetAsync<T>(address).WaitForCompletion();
				LoadedAddressables.Add(address, loaded);
			}
			catch (InvalidKeyException)
			{
				// An unknown address is rethrown; raised from the static constructor, it makes
				// initialization of this class fail.
				throw;
			}
			catch (NullReferenceException)
			{
				loaded = default;
				Debug.LogWarning("Addressables threw a NullReferenceException due to some internal nonsense.");
			}
			catch (Exception e)
			{
				loaded = default;
				Debug.LogException(e);
			}
			// Failed loads are never cached, so a later call with the same address tries again.
			return loaded;
		}
	}
}
