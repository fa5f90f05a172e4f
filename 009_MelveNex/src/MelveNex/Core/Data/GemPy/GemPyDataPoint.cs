/*
 * Holds one GemPy input point: its kind, surface name, id, scene object, position and gradient
 * vector.
 */
using MelveNex.Core.Data.Sketch;
using UnityEngine;

namespace MelveNex.Core.Data.GemPy
{
    public class GemPyDataPoint
    {
        public InputType type;
        public string surface;
        public int id;

        public GameObject gempyDataPointGO;

        private Vector3 _position;
        private Vector3 _gradient;

        public Vector3 Position
        {
            get => _position;
            // Stores the given vector's components; Gradient follows the same pattern.
            set => _position = new Vector3(value.x, value.y, value.z);
        }


        public Vector3 Gradient
        {
            get => _gradient;
            set => _gradient = new Vector3(value.x, value.y, value.z);
        }

    }
}
