/*
 * Draws a two-point line whose width follows this object's world x scale. When both start and end
 * are set, it moves the two ends onto those transforms each frame in this object's local space.
 */
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines.Prefabs
{
    [RequireComponent(typeof(LineRenderer))]
    public class MelveNexLine : MonoBehaviour
    {
        public LineRenderer lineRenderer;
        public float localWidth = 0.01f;

        public Transform start;
        public Transform end;
        public bool clampToStartAndEndTransforms = true;

        private void Start()
        {
            // Turning clamping off keeps Update from reading null transforms; it is not turned
            // back on if they are assigned later.
            if (start == null || end == null)
            {
                clampToStartAndEndTransforms = false;
            }
        }

        private void Update()
        {
            lineRenderer.widthMultiplier = localWidth * transform.lossyScale.x;

            if (clampToStartAndEndTransforms)
            {
                lineRenderer.SetPosition(0, transform.InverseTransformPoint(start.position));
                lineRenderer.SetPosition(1, transform.InverseTransformPoint(end.position));
            }
        }
    }
}
