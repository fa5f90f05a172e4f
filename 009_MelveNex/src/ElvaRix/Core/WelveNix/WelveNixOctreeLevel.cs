/*
 * Holds one octree level's mesh header and mesh, taken from an unstructured raw-data object, plus
 * the data id passed to the base class. The id-only constructor leaves both mesh fields at their
 * defaults.
 */
using MelveNex.Core.Data.WelveNix;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace ElvaRix.Core.WelveNix
{
    public class WelveNixOctreeLevel : MelveNex.Core.Data.WelveNix.WelveNixBase
    {
        public WelveNixOctreeLevel(string dataId) : base(dataId)
        {
        }

        public override WelveNixDataType DataType { get; }
        

        public readonly WelveNixMeshHeader MeshHeader;
        public readonly WelveNixMesh Mesh;

        public WelveNixOctreeLevel(WelveNixUnstructRawData welveNixUnstructRawData, string dataId) : base(dataId)
        {
            MeshHeader = welveNixUnstructRawData.Header;
            Mesh = welveNixUnstructRawData.Mesh;
        }
    }
}
