using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.Core.Data.WelveNix
{
    /// <summary>
    /// A static surface made of one or more textured meshes: the master mesh, the parts composed
    /// with it (the master first) and their textures, keyed "texture{index}" in part order.
    /// </summary>
    public class WelveNixTexturedSurface : WelveNixBase
    {
        public readonly WelveNixUnstructRawData Master;
        public readonly List<WelveNixUnstructRawData> Parts;
        public readonly WelveNixTextureHeader TextureHeader;
        public readonly Dictionary<string, Texture2D> Textures;

        public override WelveNixDataType DataType => WelveNixDataType.StaticMesh;

        /// <summary>
        /// A single mesh with its texture (which may be null).
        /// </summary>
        public WelveNixTexturedSurface(WelveNixUnstructRawData rawData, string dataId, Texture2D texture)
            : this(rawData, new List<WelveNixUnstructRawData> { rawData }, new WelveNixTextureHeader(),
                new Dictionary<string, Texture2D> { { "texture0", texture } }, dataId)
        {
        }

        public WelveNixTexturedSurface(WelveNixUnstructRawData master, List<WelveNixUnstructRawData> parts,
            WelveNixTextureHeader textureHeader, Dictionary<string, Texture2D> textures, string dataId) : base(dataId)
        {
            Master = master;
            Parts = parts ?? new List<WelveNixUnstructRawData>();
            TextureHeader = textureHeader;
            Textures = textures ?? new Dictionary<string, Texture2D>();
        }
    }
}
