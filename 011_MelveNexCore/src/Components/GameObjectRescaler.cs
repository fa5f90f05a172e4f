/*
 * Every frame, holds the object's world scale at worldScale on each axis whose flag is set,
 * keeping the current lossy scale on the others. Start caches the transform before the first
 * apply.
 */
namespace MelveNex.Core.Components {
    using MelveNex.Core.PrimalRoutines;
    using UnityEngine;

    public class GameObjectRescaler : MonoBehaviour {
        public bool scaleX = true;
        public bool scaleY = true;
        public bool scaleZ = true;

        private float _uniformWorldScale;
        /// <summary>
        /// Copies one value into all three worldScale components; editing worldScale directly
        /// afterward leaves this getter's stored value stale.
        /// </summary>
        public float  UniformWorldScale {
            set {
                _uniformWorldScale = value;
                worldScale.x = value;
                worldScale.y = value;
                worldScale.z = value;
            }
            get => _uniformWorldScale;
        }
        public Vector3 worldScale = Vector3.one;

        private Transform _transform;

        private void Start() {
            _transform = transform;
            ApplyScale();
        }

        private void Update() { ApplyScale(); }

        private void ApplyScale() {
            Vector3 scale = new Vector3(
                scaleX ? worldScale.x : _transform.lossyScale.x,
                scaleY ? worldScale.y : _transform.lossyScale.y,
                scaleZ ? worldScale.z : _transform.lossyScale.z
            );
            GameObjectsUtilities.SetLocalScaleFromGlobal(ref _transform, in scale);
        }
    }
}
