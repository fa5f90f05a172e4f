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
        omf
    }
}
