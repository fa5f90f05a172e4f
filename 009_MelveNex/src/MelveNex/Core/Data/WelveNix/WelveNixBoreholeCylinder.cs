namespace MelveNex.Core.Data.WelveNix
{
    /// <summary>
    /// The well tubes of a space: one mesh holding every borehole trajectory as runs of connected
    /// points (wells/cylinders/{id}).
    /// </summary>
    public class WelveNixBoreholeCylinder : WelveNixBase
    {
        public readonly WelveNixMeshHeader Header;
        public readonly WelveNixMesh Mesh;

        public override WelveNixDataType DataType => WelveNixDataType.WellTubes;

        public WelveNixBoreholeCylinder(WelveNixUnstructRawData rawData, string dataId) : base(dataId)
        {
            Header = rawData.Header;
            Mesh = rawData.Mesh;
        }
    }
}
