using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.State;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Modules.GeoModeling
{
    /// <summary>
    /// The geological model of a space and its input: surface points and orientations, each
    /// belonging to one structural element (surface). The inputs are kept both per element and in
    /// the model's GemPy input schema that is sent for computing.
    /// </summary>
    public static class GeoModelingInterface
    {
        /// <summary>
        /// The space's model, added to its contents with its box under the space's container.
        /// </summary>
        public static MelveNexGeoModel NewGeoModel(MelveNexSpace space)
        {
            var geoModel = new MelveNexGeoModel($"geomodel/{space.SpaceId}")
            {
                Space = space
            };
            geoModel.GameObject.transform.SetParent(space.ContainerTransform, false);
            space.Contents.Add(geoModel);
            return geoModel;
        }

        /// <summary>
        /// Takes the names and colours of the stored structural elements (adding the elements the
        /// model lacks, in the first group), the stored interpolation options and surface points,
        /// then points the state at the model's own frame and schema.
        /// </summary>
        public static void UpdateGeoModelState(GeoModelState state)
        {
            if (state?.ThisContent is not MelveNexGeoModel geoModel) return;

            StructuralFrame frame = geoModel.StructuralFrame;
            StructuralFrame stored = state.StructuralFrameStore;
            if (stored != null && stored != frame)
            {
                foreach (StructuralElement storedElement in stored.StructuralFeatures)
                {
                    if (storedElement == null) continue;
                    StructuralElement element = frame.StructuralFeatures.Find(e => e.Id == storedElement.Id)
                                                ?? frame.AddStructuralElement(frame.StructuralGroups[0], storedElement.Name);
                    element.Name = storedElement.Name;
                    element.ColorStore = storedElement.ColorStore;
                }
            }

            if (state.GemPyInputSchemaStore != null && state.GemPyInputSchemaStore != geoModel.GemPyInputSchema &&
                state.GemPyInputSchemaStore.InterpolationOptionsSchema != null)
            {
                geoModel.GemPyInputSchema.InterpolationOptionsSchema = state.GemPyInputSchemaStore.InterpolationOptionsSchema;
            }

            // The stored surface points (the schema's coordinates: x, z, y of their local positions, counted per surface
            // id) placed again on a model that has none yet, as on a load.
            var storedSchema = state.GemPyInputSchemaStore;
            float[][] coords = storedSchema?.InterpolatorInputSchema?.SurfacePointsSchema?.SurfacePointsCoords;
            int[] perSurface = storedSchema?.InputDataDescriptorSchema?.NumberOfPointsPerSurface;
            if (coords != null && perSurface != null && storedSchema != geoModel.GemPyInputSchema &&
                geoModel.GemPyInputSchema.InterpolatorInputSchema.SurfacePointsSchema.SurfacePoints.Count == 0)
            {
                int next = 0;
                for (int surface = 0; surface < perSurface.Length; surface++)
                {
                    StructuralElement element = frame.StructuralFeatures.Find(e => e.Id == surface);
                    for (int i = 0; i < perSurface[surface] && next < coords.Length; i++, next++)
                    {
                        if (element != null)
                            AddNewSurfacePoint(element).GameObject.transform.localPosition = new Vector3(coords[next][0], coords[next][2], coords[next][1]);
                    }
                }
            }

            state.StructuralFrameStore = frame;
            state.GemPyInputSchemaStore = geoModel.GemPyInputSchema;
        }

        /// <summary>
        /// A new surface point of the element, spawned at the model's origin and made the active
        /// block.
        /// </summary>
        public static SurfacePoint AddNewSurfacePoint(StructuralElement structuralElement)
        {
            MelveNexGeoModel geoModel = structuralElement.LinkedGeoModel;
            GameObject gameObject = Object.Instantiate(MelveNexLoader.SurfacePointPrefab, geoModel.GameObject.transform, false);
            var surfacePoint = new SurfacePoint(new BaseBlockArgs(BlockType.SurfacePoint), gameObject, structuralElement)
            {
                ParentContent = geoModel
            };
            surfacePoint.SetupCoreComponents(gameObject);

            structuralElement.InterpolationInputPerElement._surfacePoints.Add(surfacePoint);
            geoModel.GemPyInputSchema.InterpolatorInputSchema.SurfacePointsSchema.SurfacePoints.Add(surfacePoint.InputPoint);
            surfacePoint.SetThisBlockAsActive();
            return surfacePoint;
        }

        /// <summary>
        /// A new orientation of the element, spawned at the model's origin and made the active
        /// block.
        /// </summary>
        public static Orientation AddNewOrientation(StructuralElement structuralElement)
        {
            MelveNexGeoModel geoModel = structuralElement.LinkedGeoModel;
            GameObject gameObject = Object.Instantiate(MelveNexLoader.OrientationPrefab, geoModel.GameObject.transform, false);
            var orientation = new Orientation(new BaseBlockArgs(BlockType.Orientation), gameObject, structuralElement)
            {
                ParentContent = geoModel
            };
            orientation.SetupCoreComponents(gameObject);

            structuralElement.InterpolationInputPerElement._orientations.Add(orientation);
            geoModel.GemPyInputSchema.InterpolatorInputSchema.OrientationPointSchema.Orientations.Add(orientation.InputPoint);
            geoModel.ActiveBlock = orientation;
            return orientation;
        }

        public static void RemoveSurfacePoint(SurfacePoint surfacePoint)
        {
            MelveNexGeoModel geoModel = surfacePoint.LinkedGeoModel;
            surfacePoint.InputPoint.StructuralElement.InterpolationInputPerElement._surfacePoints.Remove(surfacePoint);
            geoModel.GemPyInputSchema.InterpolatorInputSchema.SurfacePointsSchema.SurfacePoints.Remove(surfacePoint.InputPoint);
            if (geoModel.ActiveBlock == surfacePoint) geoModel.ResetActiveBlock();
            surfacePoint.Dispose();
        }

        public static void RemoveOrientation(Orientation orientation)
        {
            MelveNexGeoModel geoModel = orientation.LinkedGeoModel;
            orientation.InputPoint.StructuralElement.InterpolationInputPerElement._orientations.Remove(orientation);
            geoModel.GemPyInputSchema.InterpolatorInputSchema.OrientationPointSchema.Orientations.Remove(orientation.InputPoint);
            if (geoModel.ActiveBlock == orientation) geoModel.ResetActiveBlock();
            orientation.Dispose();
        }
    }
}
