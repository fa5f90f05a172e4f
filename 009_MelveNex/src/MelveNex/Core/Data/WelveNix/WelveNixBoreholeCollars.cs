using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelveNex.Core.Data.WelveNix
{
    /// <summary>
    /// The collars (top points) of a space's wells (wells/collars/{id}): one vertex per well, and
    /// the well names, in the same order, from the header's meta data.
    /// </summary>
    public class WelveNixBoreholeCollars : WelveNixBase
    {
        private static readonly string[] WellNamesKeys = { "well_names", "wellNames", "names" };

        public readonly WelveNixMeshHeader Header;
        public readonly WelveNixMesh Mesh;
        public readonly List<string> WellNames;

        public override WelveNixDataType DataType => WelveNixDataType.Wells;

        /// <summary>
        /// A well the meta data does not name is called "Well {index + 1}".
        /// </summary>
        public WelveNixBoreholeCollars(WelveNixUnstructRawData rawData, string dataId) : base(dataId)
        {
            Header = rawData.Header;
            Mesh = rawData.Mesh;
            WellNames = ReadNames(Header);
            for (int i = WellNames.Count; i < Mesh.Vertices.Length; i++)
            {
                WellNames.Add($"Well {i + 1}");
            }
        }

        private static List<string> ReadNames(WelveNixMeshHeader header)
        {
            if (header?.MetaData == null)
            {
                return new List<string>();
            }
            foreach (string key in WellNamesKeys)
            {
                if (!header.MetaData.TryGetValue(key, out object value))
                {
                    continue;
                }
                switch (value)
                {
                    case JArray array:
                        return array.Select(token => token.ToString()).ToList();
                    case IEnumerable<string> names:
                        return names.ToList();
                }
            }
            return new List<string>();
        }
    }
}
