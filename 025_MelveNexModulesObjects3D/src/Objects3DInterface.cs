/*
 * Creates 3D objects inside a space: the type picks a loader prefab, which is instantiated under
 * the space's pivot, and the new object sets up its core components on that instance.
 * NewGenericObject3D always builds a Page and adds it to the space's Contents, while NewObject3D
 * leaves adding to the caller.
 */
using System;
using MelveNex.Core.Data.MelveNexContent;
using UnityEngine;
using MelveNex.Core.PrimalRoutines;
using static MelveNex.Core.PrimalRoutines.Random;

namespace MelveNex.Modules.Objects3D
{
    public static class Objects3DInterface
    {
        /// <summary>
        /// These prefabs are read from the loader on each access, not cached here.
        /// </summary>
        static GameObject SurfacePointToSpawn => MelveNexLoader.SurfacePointPrefab;
        static GameObject OrientationToSpawn => MelveNexLoader.OrientationPrefab;
        static GameObject SphereToSpawn => MelveNexLoader.Object3DSpherePrefab;
        static GameObject PageToSpawn => MelveNexLoader.Object3DPagePrefab;
        
        public static MelveNexObject3D NewGenericObject3D(MelveNexSpace lastSelectedSpace, string dataId= null)
        {
            var newObject3D=NewObject3D(lastSelectedSpace,Object3DType.Page,dataId??SystemRandom.Next().ToString());
            lastSelectedSpace.Contents.Add(newObject3D);
            return newObject3D;
        }
        
        public static MelveNexObject3D NewObject3D(MelveNexSpace selectedSpace,Object3DType object3DType, string dataId= null)
        {
            if(dataId==null)dataId=SystemRandom.Next().ToString();
            
            // The name is the lowercased type, a slash, then the id, so Sphere with id "7" gives
            // "sphere/7".
            var newMelveNexObject3D = new MelveNexObject3D($"{object3DType.ToString().ToLower()}/{dataId}");

            // Parenting to the pivot places the instance in the space's local coordinates.
            var gameObject = UnityEngine.Object.Instantiate(GameObjectToSpawn(object3DType),selectedSpace.PivotGameObject.transform);
            newMelveNexObject3D.SetupCoreComponents(gameObject);
            
            return newMelveNexObject3D;
        }

        static GameObject GameObjectToSpawn(Object3DType object3DType)
        {
            // An undefined enum value throws here, before anything is instantiated.
            return object3DType switch
            {
                Object3DType.Surface => SurfacePointToSpawn,
                Object3DType.Orientation => OrientationToSpawn,
                Object3DType.Sphere => SphereToSpawn,
                Object3DType.Page => PageToSpawn,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
