/*
 * Attaches a Polyline object to a scene GameObject so it can be reached from there.
 */
using UnityEngine;

namespace MelveNex.Core.Data.Sketch
{
    public class PolylineComponent : MonoBehaviour
    {
        public Polyline Polyline;
    }
}
