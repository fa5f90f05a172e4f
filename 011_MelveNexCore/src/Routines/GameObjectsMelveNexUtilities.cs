using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using JetBrains.Annotations;
using UnityEngine;

namespace MelveNex.Core.Routines
{
    /// <summary>
    /// Converts between geo-located (real-world) positions and scene-local positions of content,
    /// walking up nested spaces to the root.
    /// </summary>
    public static class GameObjectsMelveNexUtilities
    {
        [PureAttribute]
        public static Vector3 GetMelveNexContentGeoLocatedPosition(MelveNexContentBase content)
        {
            // For a space the box position is used; for meshed content the mesh bounds centre is
            // added so the result is the visual centre, not the pivot.
            static Vector3 GetDataPos(MelveNexContentBase x)
            {
                if (x is MelveNexSpace melveNexSpace)
                {
                    return melveNexSpace.Box.transform.localPosition;
                }

                var meshFilter = x.GameObject.GetComponent<MeshFilter>();
                // Content without a mesh falls back to its transform's local position.
                if (meshFilter == null || meshFilter.mesh == null)
                {
                    return x.Transform.localPosition;
                }

                var meshCenter = meshFilter.mesh.bounds.center;
                return x.GameObject.transform.localPosition + meshCenter;
            }

            // Content not placed in any space has no geo reference, so the origin is returned.
            if (content.Space == null)
                return Vector3.zero;

            var transformSpace = GetDataPos(content);
            // Nested offsets must be accumulated before unscaling, because ScaleAndShiftInverted
            // works in the root space's frame.
            MiddleStepSpaceTransform(content.Space, ref transformSpace);
            return content.Space.ScalingParam.ScaleAndShiftInverted(transformSpace);
        }

        /// <summary>
        /// Maps a geo-located position back to a local position. A round value of -1 means no
        /// rounding; any other value is passed to RoundedVector3.
        /// </summary>
        public static Vector3 GeoLocatedToUnityLocalPosition(Vector3 geoLocatedPos, MelveNexContentBase content, int round = -1)
        {
            Vector3 scaledPos = content.Space.ScalingParam.ScaleAndShift(geoLocatedPos);


            // Spaces have no mesh-centre offset, matching GetDataPos, which reads a space's box
            // position directly.
            if (content is not MelveNexSpace)
            {
                var meshFilter = content.GameObject.GetComponent<MeshFilter>();
                if (meshFilter != null && meshFilter.mesh != null)
                {
                    var meshCenter = meshFilter.mesh.bounds.center;
                    // Undoes the mesh-centre offset added in GetDataPos, so a round trip returns
                    // the transform position rather than the bounds centre.
                    scaledPos -= meshCenter;
                }
            }

            inverseMiddleStepSpaceTransform(content.Space, ref scaledPos);

            if (round != -1)
            {
                scaledPos = scaledPos.RoundedVector3(round);
            }

            return scaledPos;
        }

        /// <summary>
        /// A space that is not loaded always counts as not containing the point, whatever its
        /// bounds say.
        /// </summary>
        public static bool PointIsInside(this MelveNexSpace melveNexSpace, Vector3 pointInWorldSpace)
        {
            if (!LoadedSpaces.IsLoaded(melveNexSpace)) return false;

            var bMin = melveNexSpace.BoundsMin;
            var bMax = melveNexSpace.BoundsMax;

            return pointInWorldSpace.PointIsBetween(bMin, bMax);
        }

        // <summary>
        // This function takes the position of the "content" gameObject in the "space" and uses that to "modify" the transform.
        // Recursively modifies the transform using both the "content" and the "space"'s position and forwards it to the super space
        // until it reaches the root space.
        // This transform can then be used with ScalingParams Scale and Sh
        // </summary>
        internal static void MiddleStepSpaceTransform(MelveNexSpace space, ref Vector3 finalTransform)
        {
            // If the space is the root space, we don't need to do anything else
            if (space.IsRootSpace)
                return;

            //  modifies transform before using scale
            finalTransform += space.GameObject.transform.localPosition; // Position of the content in parent space
            // Both the content's position and its parent's pivot are added at each level, so a
            // space nested two deep contributes four offsets.
            finalTransform += space.Space.PivotTransform.localPosition; // Position of the parent space. Pivot is important.
            MiddleStepSpaceTransform(space.ParentSpace, ref finalTransform);
        }

        internal static void inverseMiddleStepSpaceTransform(MelveNexSpace space, ref Vector3 finalTransform)
        {
            // If the space is the root space, we don't need to do anything else
            if (space.IsRootSpace)
                return;

            //  modifies transform before using scale
            finalTransform -= space.GameObject.transform.localPosition; // Position of the content in parent space
            // This uses PivotGameObject's transform, while the forward walk uses PivotTransform.
            finalTransform -= space.Space.PivotGameObject.transform.localPosition; // Position of the parent space. Pivot is important.
            inverseMiddleStepSpaceTransform(space.ParentSpace, ref finalTransform);
        }
    }
}
