/*
 * Keeps scene-wide handles and per-layer far cull distances in one static class. On first use, the
 * static constructor caches the main camera and the object named "MelveNex". Each cull-distance
 * setter stores its value and writes it into the shared array at its layer index. It then assigns
 * the whole array to the camera, so both layers' values reach it together.
 */
using UnityEngine;

namespace MelveNex.Core.PrimalAppState
{
    public static class MelveNexScene
    {
        public const int ContentLayer = 0;
        public const int HorizonLayer = 19;

        /// <summary>
        /// One slot for each of Unity's 32 layers; a slot left at 0 sets no per-layer distance.
        /// </summary>
        private static readonly float[] _layerFarCullDistances = new float[32];
        private static float _contentFarCullDistance = 100;
        private static float _horizonFarCullDistance = 1000;

        public static float ContentFarCullDistance
        {
            get => _contentFarCullDistance;
            set
            {
                _contentFarCullDistance = value;
                _layerFarCullDistances[ContentLayer] = value;
                MainCamera.layerCullDistances = _layerFarCullDistances;
            }
        }

        public static float HorizonFarCullDistance
        {
            get => _horizonFarCullDistance;
            set
            {
                _horizonFarCullDistance = value;
                _layerFarCullDistances[HorizonLayer] = value;
                MainCamera.layerCullDistances = _layerFarCullDistances;
            }
        }

        public static readonly GameObject MelveNexMainGameObject;
        public static readonly Camera MainCamera;

        static MelveNexScene()
        {
            MainCamera = Camera.main; // cache here so construction time is counted only once (Camera.main is unable to cache by property)
            MelveNexMainGameObject = GameObject.Find("MelveNex");

            // Field initializers have already run, so this stores 1000. The content slot stays 0
            // until its setter runs, and the array reaches the camera only through a setter.
            _layerFarCullDistances[HorizonLayer] = HorizonFarCullDistance;
        }
    }
}
