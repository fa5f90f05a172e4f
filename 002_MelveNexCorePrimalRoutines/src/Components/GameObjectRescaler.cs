/*
 * Keeps this object's world scale at worldScale on each flagged axis by dividing by the parent's
 * lossy scale, once in Start and again every frame. Unflagged axes keep whatever local scale they
 * already have.
 */
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines.Components
{
    public class GameObjectRescaler : MonoBehaviour
    {
        public bool scaleX = true;
        public bool scaleY = true;
        public bool scaleZ = true;

        public Vector3 worldScale = new(1, 1, 1);

        private float _uniformWorldScale;

        public float UniformWorldScale
        {
            get => _uniformWorldScale;
            // Setting this overwrites all three worldScale components even on axes whose flag is
            // off; the getter returns only the last value set, not worldScale.
            set
            {
                _uniformWorldScale = value;

                worldScale.x = value;
                worldScale.y = value;
                worldScale.z = value;
            }
        }

        private Transform _transform;

        void Start()
        {
            _transform = transform;
            ApplyScale();
        }

        void Update()
        {
            ApplyScale();
        }

        private void ApplyScale()
        {
            var parentScale = _transform.parent != null ? _transform.parent.lossyScale : Vector3.one;
            // Example: worldScale.x 1 under a parent whose lossy x scale is 4 gives local x 0.25;
            // without a parent, local scale equals worldScale.
            var newScale = new Vector3(scaleX ? worldScale.x / parentScale.x : _transform.localScale.x,
                scaleY ? worldScale.y / parentScale.y : _transform.localScale.y,
                scaleZ ? worldScale.z / parentScale.z : _transform.localScale.z);
            _transform.localScale = newScale;
        }
    }
}
