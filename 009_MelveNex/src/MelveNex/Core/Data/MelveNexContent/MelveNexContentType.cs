/*
 * Content kinds run from Unassigned (0) to None (16), followed by aliases that reuse those values.
 */
using MelveNex.Core.PrimalRoutines;

namespace MelveNex.Core.Data.MelveNexContent
{
    public enum MelveNexContentType
    {
        Unassigned,
        Annotation,
        CrossSection,
        RootSpace,
        Space,
        StaticMesh,
        Volume,
        ParticleVolume,
        Well,
        WellTubes,
        Workspace,
        ClippingPrimitive,
        Probe,
        Object3D,
        RemoteSpace,
        GeoModel,
        None,
        Annotations = Annotation,
        Probes = Probe,
        Objects3D = Object3D,
        GeoObject3D = Object3D,
        Surface = StaticMesh,
        Surface3D = StaticMesh,
        Volume3D = Volume,
        WellTrajectory = WellTubes,
        /// <summary>
        /// Set to 17 because an implicit value would follow WellTrajectory (WellTubes, 9) and
        /// repeat Workspace's 10. Analysis and Space2D follow as 18 and 19.
        /// </summary>
        WellFluidAllocation = 17,
        Analysis,
        Space2D,
    }
}
