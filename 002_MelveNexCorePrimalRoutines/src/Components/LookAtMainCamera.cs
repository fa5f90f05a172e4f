/*
 * Turns this object every frame so its forward axis points straight away from the main camera, by
 * looking at the camera's position mirrored through the object.
 */
using System;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines.Components
{
    public class LookAtMainCamera : MonoBehaviour
    {
        private Transform _mainCameraTransform;

        void Start()
        {
            if (Camera.main == null) throw new Exception("Main camera is null.");

            _mainCameraTransform = Camera.main.transform;
        }

        void Update()
        {
            transform.LookAt(2 * transform.position - _mainCameraTransform.position);
        }
    }
}
