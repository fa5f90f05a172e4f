namespace MelveNex.Core.Data.GUI
{
    /// <summary>
    /// File filters; the lowercase names are kept as is.
    /// </summary>
    public enum FileExplorerType
    {
        image,
        obj,
        dxf,
        all,
        gltf,
        omf,
        FileMaster,
        ImageMaster,
        MeshMaster,
        DxfWell,
        /// <summary>
        /// Same value as obj, by the name ObjImporter uses.
        /// </summary>
        Obj = obj
    }
}
