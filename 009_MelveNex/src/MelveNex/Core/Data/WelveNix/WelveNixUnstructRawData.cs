using System.IO;
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;
using Vec2=System.Numerics.Vector2;

namespace MelveNex.Core.Data.WelveNix 
{
    /// <summary>
    /// Pairs a mesh with its header, whose MetaData drives the master, slave and name properties
    /// below.
    /// </summary>
    public class WelveNixUnstructRawData
    {
        public readonly WelveNixMeshHeader Header;
        public readonly WelveNixMesh Mesh;
        public MemoryStream TextureMemoryStream;

        /// <summary>
        /// used to know if the mesh needs to be linked with a Streamline API if tagged as master
        /// </summary>
        public bool IsMaster
        {
            get
            {
                var d = this.Header.MetaData;
                return d.ContainsKey("isMaster") && (bool) d["isMaster"];
            }
        }
        /// <summary>
        /// If tagged as slave, will be linked with a Streamline API
        /// </summary>
        public bool AreSlaves
        {
            // Only the presence of the key counts; its value is not read.
            get { return Header.MetaData.ContainsKey("slaveResources") ; }
        }

        public string Name
        {
            get
            {
                // Falls back to "Unnamed" when the metadata holds no name.
                return !Header.MetaData.ContainsKey("name") ? "Unnamed" : (string) Header.MetaData["name"];
            }
        }
        
        /// <summary>
        /// simply points to header and mesh
        /// </summary>
        /// <param name="header"></param>
        /// <param name="mesh"></param>
        public WelveNixUnstructRawData(WelveNixMeshHeader header, WelveNixMesh mesh)
        {
            // TextureMemoryStream is not set here and stays null until assigned.
            Mesh = mesh;
            Header = header;
        }
    }
}
