/*
 * Undefined (0) is what an unset field holds; None (1) is a separate value.
 */
namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    public enum PolylineRenderingMode
    {
        Undefined,
        None,
        RibbonMesh,
        TubeMesh,
        TubeVFX,
        LineRenderer,
        Mesh,
        OptimizedMesh
    }
}
