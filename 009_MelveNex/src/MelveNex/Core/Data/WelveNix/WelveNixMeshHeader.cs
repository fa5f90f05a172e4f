using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.WelveNix
{
    /// <summary>
    /// The .json part of an unstructured WelveNix mesh: the shapes of the arrays stored in the .le
    /// body, the names of the attributes in body order, and free meta data (name, isMaster,
    /// slaveResources, ...).
    /// </summary>
    public class WelveNixMeshHeader
    {
        /// <summary>[vertex count, 3]</summary>
        [JsonProperty("vertex_shape")] public int[] VertexShape;

        /// <summary>[rows, indices per row]; the body holds rows × indices cell indices.</summary>
        [JsonProperty("cell_shape")] public int[] CellShape;

        /// <summary>[vertex count, attribute count]</summary>
        [JsonProperty("vertex_attr_shape")] public int[] VertexAttrShape;

        [JsonProperty("vertex_attr_names")] public string[] VertexAttrNames;

        /// <summary>[cell count, attribute count]</summary>
        [JsonProperty("cell_attr_shape")] public int[] CellAttrShape;

        [JsonProperty("cell_attr_names")] public string[] CellAttrNames;

        [JsonProperty("meta_data")] public Dictionary<string, object> MetaData = new Dictionary<string, object>();
    }
}
