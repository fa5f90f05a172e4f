// Stand-in for Freya Holmér's Shapes (Shapes.Torus, Shapes.Line): components on prefabs that the
// program only finds; nothing is drawn.
using UnityEngine;

namespace Shapes
{
    public class Torus : MonoBehaviour
    {
        public float Radius { get; set; } = 1f;
    }

    public class Line : MonoBehaviour
    {
    }
}
