namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Values are explicit and 1 is skipped; keep them if stored numbers depend on them.
    /// </summary>
    public enum Object3DType
    {
        None = 0,
        MelveNexObject3D = 1,
        StructuralElement = 2,
        SurfacePoint = 3,
        Orientation = 4,
        Generic = 5,
        Sphere = 6,
        Page = 7,
        Surface = 8,
        /// <summary>
        /// The explorer's sphere button drags this: a 3D object the spawner makes as a MelveNexObject3D.
        /// </summary>
        Capsule = MelveNexObject3D
    }
}
