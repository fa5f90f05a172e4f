using MelveNex.Core.Data.Sketch.GameObjectControllers;
using UnityEngine;

namespace MelveNex.Core.Data.Sketch
{
    public class PolylineComponent : MonoBehaviour
    {
        public Polyline Polyline;
    }
}
