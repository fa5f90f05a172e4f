/*
 * Each frame, points the object's forward axis directly away from the main camera.
 */
namespace MelveNex.Core.Components {
    using UnityEngine;
    using MelveNex.Core.PrimalAppState;

    public class LookAtMainCamera : MonoBehaviour {
        void Update() {
            transform.LookAt(2 * transform.position - MelveNexScene.MainCamera.transform.position);
        }
    }
}
