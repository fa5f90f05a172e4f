/*
 * A value type that groups a mesh's body and texture streams, header JSON, master flag and
 * resource id. Copying it copies the stream references, not the streams.
 */
using System.IO;

namespace MelveNex.Core.Data.MelveNexContent.GeologicalData
{
    public struct SerializedMelveNexStaticMeshData
    {
        public MemoryStream WelveNixBody;
        public MemoryStream WelveNixTexture;
        public string WelveNixHeaderJson;
        public bool IsMaster;
        public string ResourceId;
    }
}
