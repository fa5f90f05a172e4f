/*
 * Probe block that reads a value at the probe's snapped index from the content the probe is
 * attached to. The constructor inspects that content: static meshes and wells store a mesh and
 * take its first vertex attribute, volumes store a grid, take the first grid attribute and switch
 * to Voxel mode, and other content is only logged and leaves both sources null. SensorValue and
 * AttributesList switch on SelectedAttributeLocation to read from the mesh or the grid, so the
 * location must match the stored source. SensingIndex is not stored here; it is forwarded to the
 * probe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using Humanizer;
using Microsoft.MixedReality.Toolkit;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.MelveNexContent.Probes
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ProbeSensor : ProbeBaseBlock
    {
        public enum AttributesLocation
        {
            Vertex,
            Triangle,
            Voxel
        };

        /// <summary>
        /// Defaults to Vertex; of the constructor's branches, only the volume branch changes it, to
        /// Voxel.
        /// </summary>
        public AttributesLocation SelectedAttributeLocation = AttributesLocation.Vertex;

        /// <summary>
        /// Set by the constructor for static mesh and well content; it stays null for volumes and
        /// unsupported content.
        /// </summary>
        WelveNixMesh _welveNixMesh;

        /// <summary>
        /// Set only for volume content, and null even then when the volume has no WelveNixVolume.
        /// </summary>
        WelveNixGrid _welveNixGrid;


        static GameObject SensorPrefab => MelveNexLoader.WaysInside;


        /// <summary>
        /// FirstOrDefault leaves this null when the content has no attributes, and a null key makes
        /// the SortedDictionary lookup in Vertex mode throw ArgumentNullException.
        /// </summary>
        [JsonProperty("sensing_attribute")] public string SensingAttribute { get; set; }


        public float SensorValue
        {
            get
            {
                float value;
                switch (SelectedAttributeLocation)
                {
                    case AttributesLocation.Vertex:
                        // Example: with SensingAttribute "depth" and SensingIndex 12, this returns
                        // element 12 of the array stored under "depth". A missing key throws
                        // KeyNotFoundException, and an index past the array end throws
                        // IndexOutOfRangeException.
                        value = _welveNixMesh.VertexAttributes[SensingAttribute][SensingIndex];
                        break;

                    case AttributesLocation.Triangle:
                        // Reading in Triangle mode throws, although AttributesList returns cell
                        // attribute names for that mode.
                        throw new NotImplementedException();

                    case AttributesLocation.Voxel:
                        // The cast throws InvalidCastException unless the probed content is a
                        // MelveNexVolume. The voxel value comes from the volume's active time
                        // slice.
                        var activeTimeSlice = ((MelveNexVolume)Probe.ProbedContent).ActiveTimeSlice;
                        // RawData is indexed first by time slice and then by voxel index;
                        // SensingAttribute is not used on this path.
                        value = _welveNixGrid.RawData[activeTimeSlice][SensingIndex];
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return value;
            }
        }

        /// <summary>
        /// Both shorthands throw NullReferenceException when no mesh was stored, as happens for
        /// volume content.
        /// </summary>
        SortedDictionary<string, float[]> VertexAttributes => _welveNixMesh.VertexAttributes;

        SortedDictionary<string, float[]> CellAttributes => _welveNixMesh.CellAttributes;


        /// <summary>
        /// Attribute names for the current location. Vertex and Triangle copy the mesh's
        /// SortedDictionary keys with ToList, so those names come out in sorted key order.
        /// </summary>
        public List<string> AttributesList
        {
            get
            {
                List<string> list;
                switch (SelectedAttributeLocation)
                {
                    case AttributesLocation.Vertex:
                        list = VertexAttributes.Keys.ToList();
                        break;

                    case AttributesLocation.Triangle:
                        list = CellAttributes.Keys.ToList();
                        break;

                    case AttributesLocation.Voxel:
                        list = _welveNixGrid.GridAttrNames;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return list;
            }
        }


        /// <summary>
        /// Reads and writes Probe.SnappedIdx, so the probe and the sensor always share one index.
        /// </summary>
        public int SensingIndex
        {
            get => Probe.SnappedIdx;
            set => Probe.SnappedIdx = value;
        }

        /// <summary>
        /// Used by JSON deserialization; it sets neither mesh nor grid, so SensorValue and
        /// AttributesList throw until a source is assigned.
        /// </summary>
        [JsonConstructor]
        private ProbeSensor()
        {
        }


        public ProbeSensor(BaseBlockArgs baseBlockArgs, MelveNexProbe probe) :
            base(baseBlockArgs, probe)
        {
            var probedContent = probe.ProbedContent;

            switch (probedContent)
            {
                case MelveNexStaticMeshData melveNexStaticMeshData:
                    _welveNixMesh = melveNexStaticMeshData.FullWelveNixMesh;
                    SensingAttribute = _welveNixMesh.VertexAttributes.Keys.FirstOrDefault();
                    break;
                case MelveNexWell melveNexWell:
                    _welveNixMesh = melveNexWell.TubeMesh;
                    SensingAttribute = _welveNixMesh.VertexAttributes.Keys.FirstOrDefault();
                    break;
                case MelveNexVolume melveNexVolume:
                    // The null-conditional leaves the grid null when the volume has no
                    // WelveNixVolume, while the attribute name is still taken from the volume
                    // itself.
                    _welveNixGrid = melveNexVolume.WelveNixVolume?.Grid;
                    SensingAttribute = melveNexVolume.GridAttrNames.FirstOrDefault();
                    SelectedAttributeLocation = AttributesLocation.Voxel;
                    break;
                default:
                    // Unsupported content is only logged, and the sensor is still constructed with
                    // no source and a null SensingAttribute. A null probedContent also reaches
                    // this branch and throws on .Type.
                    UserLog.AddMessage($"ProbeSensor: Cannot be attached to {probedContent.Type.Humanize()}", null);
                    
                    break;
            }
        }
    }
}
