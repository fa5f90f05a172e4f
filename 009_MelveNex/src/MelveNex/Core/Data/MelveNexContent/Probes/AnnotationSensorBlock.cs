/*
 * Annotation block that reads one attribute value from the mesh, the well tube mesh or the volume
 * grid behind its annotation. The constructor picks the data source and a default attribute from
 * the annotated content's type, and SensorValue and AttributesList switch on the attribute
 * location to read from that source.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;


namespace MelveNex.Core.Data.MelveNexContent.Probes
{
    /// <summary>
    /// Serialization is opt-in, so only members marked JsonProperty, such as SensingAttribute, are
    /// written and read.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationSensorBlock : AnnotationBaseBlock
    {
        private static GameObject SensorPrefab => MelveNexLoader.WaysInside;
        public AttributesLocation SelectedAttributeLocation;

        [JsonProperty("sensing_attribute")] public string SensingAttribute { get; set; }

        /// <summary>
        /// Reads the selected attribute at SensingIndex, taking vertex values from the mesh's
        /// vertex attribute arrays and voxel values from the grid's raw data at the volume's active
        /// time slice. Triangle reads throw NotImplementedException.
        /// </summary>
        public float SensorValue
        {
            get
            {
                return SelectedAttributeLocation switch
                {
                    AttributesLocation.Vertex => _welveNixMesh.VertexAttributes[SensingAttribute][SensingIndex],
                    AttributesLocation.Triangle => throw new NotImplementedException(),
                    AttributesLocation.Voxel => _welveNixGrid.RawData[((MelveNexVolume)Annotation.AnnotatedContent).ActiveTimeSlice][SensingIndex],
                    _ => throw new ArgumentOutOfRangeException()
                };
            }
            
        }

        private WelveNix.WelveNixMesh _welveNixMesh;
        private WelveNix.WelveNixGrid _welveNixGrid;
        public int SensingIndex;


        private SortedDictionary<string, float[]> VertexAttributes => _welveNixMesh.VertexAttributes;
        private SortedDictionary<string, float[]> CellAttributes => _welveNixMesh.CellAttributes;

        /// <summary>
        /// The Triangle location lists the mesh's cell attribute names.
        /// </summary>
        public List<string> AttributesList
        {
            get
            {
                return SelectedAttributeLocation switch
                {
                    AttributesLocation.Vertex => VertexAttributes.Keys.ToList(),
                    AttributesLocation.Triangle => CellAttributes.Keys.ToList(),
                    AttributesLocation.Voxel => _welveNixGrid.GridAttrNames,
                    _ => throw new ArgumentOutOfRangeException()
                };
            }
        }


        /// <summary>
        /// Deserialization uses this constructor, which skips the content switch, so mesh, grid and
        /// location are not set up here.
        /// </summary>
        [JsonConstructor]
        private AnnotationSensorBlock()
        {
        }

        /// <summary>
        /// Meshes and wells keep the default Vertex location, while volumes switch to Voxel. The
        /// default attribute is the first name, or null when there are none, and other content
        /// types leave both mesh and grid unset.
        /// </summary>
        public AnnotationSensorBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation) :
            base(baseBlockArgs, annotation)
        {
            switch (Annotation.AnnotatedContent)
            {
                case MelveNexStaticMeshData staticMeshData:
                    _welveNixMesh = staticMeshData.FullWelveNixMesh;
                    SensingAttribute = VertexAttributes.Keys.FirstOrDefault();
                    break;
                case MelveNexWell well:
                    _welveNixMesh = well.TubeMesh;
                    SensingAttribute = VertexAttributes.Keys.FirstOrDefault();
                    break;
                case MelveNexVolume volume:
                    // The grid is null when the volume has no WelveNixVolume.
                    _welveNixGrid = volume.WelveNixVolume?.Grid;
                    SensingAttribute = volume.GridAttrNames.FirstOrDefault();
                    SelectedAttributeLocation = AttributesLocation.Voxel;
                    break;
            }
        }


        public enum AttributesLocation : int
        {
            Vertex,
            Triangle,
            Voxel,
        }
    }
}
