/*
 * Loads a fixed set of materials, prefabs, icons and UI templates through Addressables when the
 * class is first touched, and exposes them as static fields. The static constructor installs an
 * exception handler, creates the cache, then fetches each asset by address through Addressable.
 * Addressable blocks until the load completes and stores the result keyed by address. Other code
 * can call it directly for further assets, sharing the same cache outside the editor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.ResourceManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UIElements;

namespace MelveNex.Core.PrimalRoutines {
   public static class MelveNexLoader
   {
      /// <summary>
      /// WaysInside, GpsPrefab and TriangleEffectMaterial are not readonly, so other code can
      /// replace them after loading; the readonly fields are fixed once the static constructor
      /// finishes.
      /// </summary>
      public static GameObject WaysInside;
      public static GameObject GpsPrefab;

      public static readonly GameObject SpacePrefab;
      public static readonly GameObject GeoModelBoxPrefab;
      public static readonly GameObject SurfacePointPrefab;
      public static readonly GameObject OrientationPrefab;
      public static readonly GameObject Object3DSpherePrefab;
      public static readonly GameObject Object3DPagePrefab;

      public static readonly Material ShadeMaterial;
      public static Material TriangleEffectMaterial;
      public static readonly Material StandardMaterialVertexColor;
      public static readonly Material TexturedMeshMaterialForObj;
      public static readonly Material GeoModelingBaseMaterial;
      public static readonly Material WireframeMaterial;
      public static readonly Material GeoModelingSpriteMaterial;

      public static readonly Texture2D DefaultUserImage;
      public static readonly Texture2D SpaceIcon;
      public static readonly Texture2D WellsIcon;
      public static readonly Texture2D MeshIcon;
      public static readonly Texture2D VolumeIcon;
      public static readonly Texture2D AnnotationIcon;
      public static readonly Texture2D ProbeIcon;
      public static readonly Texture2D Object3DIcon;

      static MelveNexLoader()
      {
         // Assigned as ResourceManager.ExceptionHandler, so each exception the resource manager
         // reports to it is thrown again from inside the handler.
         void CustomExceptionHandler(AsyncOperationHandle handle, Exception exception)
         {
            throw exception;
         }
         // The cache has to exist before the first Addressable call below, because Addressable
         // reads it without a null check.
         LoadedAddressables = new();
   
         
         ResourceManager.ExceptionHandler = CustomExceptionHandler;
         
         TriangleEffectMaterial = Addressable<Material>("TriangleEffectMaterial.mat");
         StandardMaterialVertexColor = Addressable<Material>("StandardMaterialVertexColor.mat");
         ShadeMaterial = Addressable<Material>("Icon Material Shade.mat");
         TexturedMeshMaterialForObj = Addressable<Material>("TexturedMeshMaterialForObj.mat");
         GeoModelingBaseMaterial = Addressable<Material>("GeoModelingBaseMaterial.mat");
         WireframeMaterial = Addressable<Material>("WireframeMaterial.mat");
         GeoModelingSpriteMaterial = Addressable<Material>("GeoModelingSpriteMaterial.mat");

         WaysInside = Addressable<GameObject>("4 Ways Inside 1.prefab");
         GpsPrefab = Addressable<GameObject>("3D Prefabs/GPS.prefab");
         DefaultUserImage = Addressable<Texture2D>("icons-white/user.png");
         SpaceIcon = Addressable<Texture2D>("Icons/custom-icons/space2.png");
         WellsIcon = Addressable<Texture2D>("from_blender/wells.png");
         MeshIcon = Addressable<Texture2D>("Icons/custom-icons/mesh-curved.png");
         VolumeIcon = Addressable<Texture2D>("from_blender/volume.png");
         AnnotationIcon = Addressable<Texture2D>("from_blender/annotation.png");
         ProbeIcon = Addressable<Texture2D>("from_blender/probe.png");
         Object3DIcon = Addressable<Texture2D>("icons-white/file-text.png");
         ClippingPrimitivesListItem = Addressable<VisualTreeAsset>("clipping-primitives-list-item.uxml");
         ModifiersListItem = Addressable<VisualTreeAsset>("modifiers-list-item.uxml");
         
         // Each address must match the key registered with Addressables; this prefab uses a full
         // asset path, while the others use short names.
         SpacePrefab = Addressable<GameObject>("Assets/MelveNex/Core/GameObjects/Space/Space.prefab");
         GeoModelBoxPrefab = Addressable<GameObject>("GeoModelBox.prefab");
         VectorParticles = Addressable<GameObject>("VectorParticles.prefab");
         SurfacePointPrefab = Addressable<GameObject>("SurfacePoint.prefab");
         OrientationPrefab = Addressable<GameObject>("Orientation.prefab");
         Object3DSpherePrefab = Addressable<GameObject>("Object3DSphere.prefab");
         Object3DPagePrefab = Addressable<GameObject>("Object3DPage.prefab");
      }

      /// <summary>
      /// Maps each address to its loaded asset, stored as object. The key ignores T, so asking for
      /// a cached address as a different type fails at the cast.
      /// </summary>
      private static readonly Dictionary<string, object> LoadedAddressables;
      /// <summary>
      /// Returns the cached asset for address, or loads it synchronously and caches it. In the
      /// editor the cache is cleared on every call, so each call loads again. An unknown address
      /// rethrows InvalidKeyException; during the static constructor this makes the whole class
      /// fail to initialise. Any other exception yields default(T) after logging and caches
      /// nothing, so a later call tries again.
      /// </summary>
      public static T Addressable<T>(string address)
      {

         if (Application.isEditor) {
            LoadedAddressables.Clear();
         }
         
         T result;
         if (LoadedAddressables.ContainsKey(address))
         {
            result = (T)LoadedAddressables[address];
         }
         else
         {
            try
            {
               // WaitForCompletion blocks the calling thread until the asset has loaded. Because
               // this runs from the static constructor, the first use of MelveNexLoader can stall.
               result = Addressables.LoadAssetAsync<T>(address).WaitForCompletion();
               LoadedAddressables.Add(address, result);
            }
            catch (InvalidKeyException)
            {
               // Rethrown as-is, so a missing address propagates to the caller instead of becoming
               // a null asset.
               throw;
            }
            catch (NullReferenceException)
            {
               result = default;
               Debug.LogWarning("Addressables threw a NullReferenceException due to some internal nonsense.");
            }
            catch (Exception e)
            {
               result = default;
               Debug.LogException(e);
            }
         }

         return result;
      }

      public static readonly VisualTreeAsset ClippingPrimitivesListItem;
      public static readonly VisualTreeAsset ModifiersListItem;

      public static readonly GameObject VectorParticles;
   }
}
