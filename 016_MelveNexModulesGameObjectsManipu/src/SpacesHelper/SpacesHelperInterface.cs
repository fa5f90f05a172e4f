using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.RemoteContent;
using UnityEngine;

namespace MelveNex.Modules.SpacesHelper
{
    /// <summary>
    /// Space bookkeeping: which spaces are loaded, where their boxes are, and their names and
    /// extents. Extents hold six values, xmin, xmax, ymin, ymax, zmin, zmax, in data coordinates.
    /// </summary>
    public static class SpacesHelperInterface
    {
        /// <summary>
        /// Fetches a space's thumbnail by file name, space id and image type; set once the image
        /// store is ready.
        /// </summary>
        public static Func<string, string, ImageType, Task<Texture2D>> GrabTexture;

        public static bool SpaceIsAlreadyLoaded(MelveNexSpace userSpace, SpaceMetaData spaceMetaData)
            => LoadedSpace(userSpace, spaceMetaData) != null;

        /// <summary>
        /// The loaded space under the user space with the meta's id, or null.
        /// </summary>
        public static MelveNexSpace LoadedSpace(MelveNexSpace userSpace, SpaceMetaData spaceMetaData)
            => userSpace.DownTreeSpaces.FirstOrDefault(space => space.SpaceId == spaceMetaData.SpaceId);

        /// <summary>
        /// True when the world point lies within the space's box, taken between its two corner
        /// objects.
        /// </summary>
        public static bool PointIsInside(Vector3 positionInWorldSpace, MelveNexSpace space)
        {
            if (space.BoundsMin == null || space.BoundsMax == null)
                return false;

            var a = space.BoundsMin.transform.position;
            var b = space.BoundsMax.transform.position;
            var min = Vector3.Min(a, b);
            var max = Vector3.Max(a, b);
            return positionInWorldSpace.x >= min.x && positionInWorldSpace.x <= max.x
                   && positionInWorldSpace.y >= min.y && positionInWorldSpace.y <= max.y
                   && positionInWorldSpace.z >= min.z && positionInWorldSpace.z <= max.z;
        }

        /// <summary>
        /// The world height of the bottom of the space's box; 0 for a space without a box.
        /// </summary>
        public static float GetValueLowerPointOfProject(MelveNexSpace space)
        {
            if (space.BoundsMin == null || space.BoundsMax == null)
                return 0f;
            return Mathf.Min(space.BoundsMin.transform.position.y, space.BoundsMax.transform.position.y);
        }

        /// <summary>
        /// The extent of the mesh's vertices in data coordinates. Vertices are taken from the
        /// WelveNix mesh when there is one, otherwise from the scene mesh scaled back with the
        /// space's scaling. A mesh without vertices gives six NaN values.
        /// </summary>
        public static async Task<float[]> UpdateExtentFromMelveNexMesh(MelveNexSpace space, MelveNexStaticMeshData mesh)
        {
            Vector3[] vertices;
            if (mesh.FullWelveNixMesh != null)
            {
                vertices = mesh.FullWelveNixMesh.VerticesWorld;
            }
            else
            {
                var scaling = space.ScalingParam;
                vertices = mesh.UnityMesh.vertices.Select(scaling.ScaleAndShiftInverted).ToArray();
            }

            return await Task.Run(() => ExtentOf(vertices));
        }

        /// <summary>
        /// Widens the extent in place to take in the new one. NaN slots on either side are
        /// ignored, so a NaN extent takes the new values.
        /// </summary>
        public static void CompareNewExtentBoundariesWithPrevious(float[] extent, float[] newExtent)
        {
            for (var i = 0; i < 6; i++)
            {
                if (float.IsNaN(newExtent[i]))
                    continue;
                if (float.IsNaN(extent[i]))
                {
                    extent[i] = newExtent[i];
                    continue;
                }

                // Even slots hold minimums, odd slots maximums.
                extent[i] = i % 2 == 0 ? Mathf.Min(extent[i], newExtent[i]) : Mathf.Max(extent[i], newExtent[i]);
            }
        }

        public static void RenameProject(SpaceMetaData spaceMetaData, string newProjectName)
        {
            spaceMetaData.RemoteName = newProjectName;
            spaceMetaData.UserProjectItemIsDirty = UserProjectItemDirtinessEnum.DirtyNeedToPush;
        }

        /// <summary>
        /// Sets one slot of the extent from text. Text that is not a number leaves the extent as
        /// it is.
        /// </summary>
        public static void SetExtentItem(SpaceMetaData spaceMetaData, int extentElement, string newExtentValue)
        {
            if (!float.TryParse(newExtentValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                return;

            var extent = (float[])spaceMetaData.SpaceExtent.ServerExtent.Clone();
            extent[extentElement] = value;
            // Assigned as a new array so the bounds and scaling are worked out again.
            spaceMetaData.SpaceExtent.ServerExtent = extent;
            spaceMetaData.UserProjectItemIsDirty = UserProjectItemDirtinessEnum.DirtyNeedToPush;
        }

        public static void SetExtentToDefault(SpaceMetaData spaceMetaData)
        {
            spaceMetaData.SpaceExtent.ServerExtent = new[] { 0f, 1f, 0f, 1f, 0f, 1f };
            spaceMetaData.UserProjectItemIsDirty = UserProjectItemDirtinessEnum.DirtyNeedToPush;
        }

        private static float[] ExtentOf(Vector3[] vertices)
        {
            if (vertices.Length == 0)
                return new[] { float.NaN, float.NaN, float.NaN, float.NaN, float.NaN, float.NaN };

            var min = vertices[0];
            var max = vertices[0];
            foreach (var vertex in vertices)
            {
                min = Vector3.Min(min, vertex);
                max = Vector3.Max(max, vertex);
            }

            return new[] { min.x, max.x, min.y, max.y, min.z, max.z };
        }
    }
}
