using UnityEngine;

namespace MelveNex.Core.Components
{
    /// <summary>
    /// Each frame it shifts this object so that the chosen corner of one renderer's bounds meets
    /// the chosen corner of the other's.
    /// </summary>
    public class ClampMesh : MonoBehaviour
    {
        public MeshRenderer fromMeshRenderer;
        public MeshRenderer toMeshRenderer;

        public ClampNode fromNode;
        public ClampNode toNode;

        private void Update()
        {
            // Get the position of the bounding box from the parent object
            var parentBoundingBox = fromMeshRenderer.bounds;
            // Any ClampNode other than TopLeft or BottomLeft maps to the origin, which would move
            // the object by an absolute position.
            var parentPosition = fromNode switch
            {
                ClampNode.TopLeft => new Vector3(parentBoundingBox.min.x, parentBoundingBox.max.y, parentBoundingBox.min.z),
                ClampNode.BottomLeft => parentBoundingBox.min,
                _ => Vector3.zero
            };

            // Get the current position of the bounding box from the child object
            var childBoundingBox = toMeshRenderer.bounds;
            // Bounds are in world space but the offset is added to localPosition, so the two agree
            // only under an unscaled, unrotated parent.
            var childPosition = toNode switch
            {
                ClampNode.TopLeft => new Vector3(childBoundingBox.min.x, childBoundingBox.max.y, childBoundingBox.min.z),
                ClampNode.BottomLeft => childBoundingBox.min,
                _ => Vector3.zero
            };

            // Calculate the offset between the bounding boxes
            var offset = parentPosition - childPosition;

            // Apply the offset to the child object
            transform.localPosition += offset;
        }
    }
}
