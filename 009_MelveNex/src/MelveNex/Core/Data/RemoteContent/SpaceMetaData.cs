/*
 * Holds what is stored about one space besides its content: the AvailableProjectItem listing
 * entry, the content extent and the lists of content addresses, all written and read as JSON
 * through opt-in properties. Owner, id and mode are read through from the listing entry, and
 * setting RemoteName or ProjectAttribution also refreshes the explorer project list. Addresses are
 * "type/path" strings; the typed getters and DataAddressesFunctions split them by type prefix,
 * diff old and new lists, and check their types against a fixed allowed set. SpaceExtent turns the
 * six-number extent into Unity Bounds and a scaling parameter.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.Modifiers;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.RemoteContent
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class SpaceMetaData
    {
        [JsonProperty("available_project_item")]
        public AvailableProjectItem AvailableProjectItem;
        /// <summary>
        /// Get-only, so it is written to JSON but taken from AvailableProjectItem rather than read
        /// back. It throws if that item is null, which the JSON constructor allows.
        /// </summary>
        [JsonProperty("owner")]
        public string OriginalOwnerId => AvailableProjectItem.OriginalOwnerId;
        [JsonProperty("id")]
        public string SpaceId => AvailableProjectItem.SpaceId;
        [JsonProperty("welvenix_version")]
        public string WelveNixVersion => Application.version.Split('.').Length != 3 ? throw new System.Exception("The version of the application is not in the correct format. The version must be in the format X.X.X") : Application.version;
        [JsonProperty("content_meta")]
        public SpaceExtent SpaceExtent;
        [JsonProperty("content_addresses")]
        public SpaceContentDataAddresses Addresses { get; set; }

        public WelveNixMods SpaceMod => AvailableProjectItem.SpaceMod;

        /// <summary>
        /// Defaults to -1. The JSON constructor keeps that default when ttl is 0, which is also
        /// what an absent key binds to.
        /// </summary>
        [JsonProperty("ttl")]
        public int TimeToLive = -1;

        /// <summary>
        /// The setter renames the listing entry and then refreshes the explorer list so the new
        /// name shows.
        /// </summary>
        public string RemoteName
        {
            get => AvailableProjectItem.Name;
            set
            {
                AvailableProjectItem.Name = value;
                UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
            }
        }
        
        public string ProjectAttribution
        {
            get => AvailableProjectItem.ProjectAttribution;
            set
            {
                // Null or empty input falls back to the same default text that
                // AvailableProjectItem starts with, so this setter never leaves the attribution
                // blank.
                AvailableProjectItem.ProjectAttribution = string.IsNullOrEmpty(value) ? "Copyright All Rights Reserved By The Creator" : value;
                UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
            }
        }

        public MelveNexSpace Space { get; internal set; }

        public UserProjectItemDirtinessEnum UserProjectItemIsDirty;

        public LoadingToken loadingToken;

        public bool Is2023MerryChristmasSpace => SpaceId == "8b9883d848cb4401b42edde16ae6578e";

        /// <summary>
        /// Each typed getter below filters its store by a "type/" prefix and strips that prefix, so
        /// "wells/a/b" yields "a/b". All of them throw if Addresses is null. Annotations and probes
        /// come from their own stores, not from DataAddresses.
        /// </summary>
        public List<string> WellsDataAddresses => DataAddressesFunctions.GrabDataTypeDataAddress(Addresses.DataAddresses, "wells");

        public List<string> StaticMeshesDataAddresses => DataAddressesFunctions.GrabDataTypeDataAddress(Addresses.DataAddresses, "static_mesh");
        public List<string> ScanDataAddresses => DataAddressesFunctions.GrabDataTypeDataAddress(Addresses.DataAddresses, "scan_mesh");
        public List<string> VolumeAddresses => DataAddressesFunctions.GrabDataTypeDataAddress(Addresses.DataAddresses, "volumes");
        public List<string> ParticleVolumeAddresses => DataAddressesFunctions.GrabDataTypeDataAddress(Addresses.DataAddresses, "particle_volumes");
        public List<string> Object3DAddresses => DataAddressesFunctions.GrabDataTypeDataAddress(Addresses.DataAddresses, "object_3d");
        public List<string> AnnotationAddresses => DataAddressesFunctions.GrabDataTypeDataAddress(Addresses.AnnotationsAddressesStore, "annotation");
        public List<string> ProbesAddresses => DataAddressesFunctions.GrabDataTypeDataAddress(Addresses.ProbesAddressesStore, "probe");


        public SpaceMetaData(AvailableProjectItem availableProjectItem)
        {
            this.AvailableProjectItem = availableProjectItem;
            SpaceExtent = new SpaceExtent();
            Addresses = new SpaceContentDataAddresses();
        }
        
        /// <summary>
        /// Only available_project_item, content_meta, content_addresses and ttl are used; the other
        /// parameters are bound but ignored. A missing content_meta or content_addresses leaves
        /// SpaceExtent or Addresses null.
        /// </summary>
        [JsonConstructor]
        public SpaceMetaData([CanBeNull] AvailableProjectItem available_project_item, string welvenix_version, [CanBeNull] SpaceExtent content_meta, [CanBeNull] SpaceContentDataAddresses content_addresses, int ttl,  string remote_name, string id, string owner, float[] extent, List<string> static_data_address, List<string> annotation_address, List<string> probes_address, List<string> children_spaces_id)
        {
            this.AvailableProjectItem = available_project_item;
            
            this.SpaceExtent = content_meta;
            this.Addresses = content_addresses;
            if (ttl != 0)
            {
                this.TimeToLive = ttl;
            }
        }

        public bool CheckModelValidity()
        {
            return true;
        }
    }
    
    [JsonObject(MemberSerialization.OptIn)]
    public class SpaceExtent
    {
        /// <summary>
        /// The six numbers are pairs per axis: x at 0 and 1, y at 2 and 3, z at 4 and 5. Within
        /// each pair, the second minus the first gives that axis's size.
        /// </summary>
        private float[] _serverExtent = {0, 1, 0, 1, 0, 1};
        
        /// <summary>
        /// True when the extent still holds the unit-cube default, including after the setter
        /// replaced a null or wrong-length array.
        /// </summary>
        public bool ExtentIsDefault => ServerExtent.SequenceEqual(new[] {0f, 1f, 0f, 1f, 0f, 1f});

        [JsonProperty("extent")]
        public float[] ServerExtent
        {
            get => _serverExtent;
            set
            {
                // Anything other than exactly six numbers is replaced by the unit-cube default
                // rather than rejected.
                if (value == null || value.Length != 6)
                {
                    value = new[] {0f, 1f, 0f, 1f, 0f, 1f};
                }
            
                _serverExtent = value;

                // For example, {0,10,0,20,0,4} gives size (10,20,4) and center (5,10,2). The
                // size's length is about 22.72, so Scale is about 0.044 and Shift is (5,10,2).
                Vector3 size = new Vector3(value[1] - value[0], value[3] - value[2], value[5] - value[4]);
                Vector3 center = new Vector3((value[1] + value[0])/2, (value[3] + value[2])/2, (value[5] + value[4])/2);

                Bounds = new Bounds(center, size);

                // Float division, so a zero-size extent makes Scale infinite rather than throwing.
                ScalingParam.Scale = 1/Bounds.size.magnitude;
                ScalingParam.Shift = Bounds.center;
            }
        }
        
        public ScalingParam ScalingParam = new ScalingParam(Vector3.zero, 1f);
        
        //Bounds of the space in unity coordinates. Product of ServerExtent
        public Bounds Bounds = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>
        /// Field initializers have already run, so this pushes the default array through the
        /// setter. A new extent therefore starts with Shift (0.5,0.5,0.5) and Scale about 0.577,
        /// not the initial zero and 1.
        /// </summary>
        internal SpaceExtent()
        {
            ServerExtent = _serverExtent;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class SpaceContentDataAddresses
    {
        [JsonProperty("children_spaces_id")] public List<string> ChildrenSpacesId = new List<string>();

        [JsonProperty("static_data_address")] public List<string> DataAddresses = new List<string>();

        [JsonProperty("annotation_address")] 
        public List<string> AnnotationsAddressesStore = new List<string>();
        
        /// <summary>
        /// Has no JsonProperty, so under opt-in serialization this list is never saved or loaded,
        /// and Equals ignores it too.
        /// </summary>
        public List<string> GeoModelAddressesStore = new List<string>();

        [JsonProperty("probe_address")] 
        public List<string> ProbesAddressesStore = new List<string>();
        
        [JsonProperty("clipping_primitive_address")] 
        public List<string> ClippingPrimitivesAddressesStore = new List<string>();

        internal SpaceContentDataAddresses()
        {
        }

        /// <summary>
        /// Compares five lists element by element in order, so the same addresses in a different
        /// order are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            SpaceContentDataAddresses other = obj as SpaceContentDataAddresses;
            if (other is null)
            {
                return false;
            }
            
            return ChildrenSpacesId.SequenceEqual(other.ChildrenSpacesId)
                                            && DataAddresses.SequenceEqual(other.DataAddresses)
                                            && AnnotationsAddressesStore.SequenceEqual(other.AnnotationsAddressesStore)
                                            && ProbesAddressesStore.SequenceEqual(other.ProbesAddressesStore)
                                            && ClippingPrimitivesAddressesStore.SequenceEqual(other.ClippingPrimitivesAddressesStore);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    
    public static class DataAddressesFunctions
    {
        /// <summary>
        /// Removes duplicates first, keeps addresses that start with the type name plus a slash,
        /// and drops that first segment, so "static_mesh/x/y" gives "x/y". The slash keeps "wells"
        /// from matching "wells2/…", and "static_mesh/" alone yields an empty string.
        /// </summary>
        public static List<string> GrabDataTypeDataAddress(List<string> addressesList, string dataType)
        {
            var dataTypeAddressesList = addressesList.Distinct().ToList().Where(address => address.StartsWith(dataType + "/"))
                .Select(address =>
                {
                    var split = address.Split('/');
                    return split.Length > 1 ? string.Join("/", split.Skip(1)) : null;
                }).Where(address => address != null).ToList();
            return dataTypeAddressesList;
        }

        /// <summary>
        /// Set differences over DataAddresses only, ignoring duplicates: old [a,b] and new [b,c]
        /// give added [c] and removed [a]. Annotation, probe and other stores are not compared.
        /// </summary>
        public static List<string> AddedAddresses(SpaceContentDataAddresses oldAddresses, SpaceContentDataAddresses newAddresses)
        {
            return newAddresses.DataAddresses.Except(oldAddresses.DataAddresses).ToList();
        }
        
        public static List<string> RemovedAddresses(SpaceContentDataAddresses oldAddresses, SpaceContentDataAddresses newAddresses)
        {
            return oldAddresses.DataAddresses.Except(newAddresses.DataAddresses).ToList();
        }
        
        /// <summary>
        /// Splits the addresses by type, as the SpaceMetaData getters do. Returns false as soon as
        /// a type with at least one address is missing from the allowed set; an empty address set
        /// returns true.
        /// </summary>
        public static bool DataTypesAddressesCompatibleWithLicense(SpaceContentDataAddresses spaceContentDataAddresses)
        {
            List<MelveNexContentType> availableElements = new List<MelveNexContentType>();
            availableElements.AddRange(new[]
                {MelveNexContentType.StaticMesh, MelveNexContentType.ParticleVolume, MelveNexContentType.Volume});
            
            //Warning : Ensure that the data types fetched are the same as the data addresses key
            
            // List of data addresses by data type
            var wellsDataAddresses = GrabDataTypeDataAddress(spaceContentDataAddresses.DataAddresses, "wells");
            var staticMeshesDataAddresses = GrabDataTypeDataAddress(spaceContentDataAddresses.DataAddresses, "static_mesh");
            var scanDataAddresses = GrabDataTypeDataAddress(spaceContentDataAddresses.DataAddresses, "scan_mesh");
            var volumeAddresses = GrabDataTypeDataAddress(spaceContentDataAddresses.DataAddresses, "volumes");
            var particleVolumeAddresses = GrabDataTypeDataAddress(spaceContentDataAddresses.DataAddresses, "particle_volumes");
            var annotationAddresses = GrabDataTypeDataAddress(spaceContentDataAddresses.AnnotationsAddressesStore, "annotation");
            var probesAddresses = GrabDataTypeDataAddress(spaceContentDataAddresses.ProbesAddressesStore, "probe");
            
            // Check if there is a mismatch between data addresses and available elements
            if (wellsDataAddresses.Count > 0 && !availableElements.Contains(MelveNexContentType.Well))
                return false;

            // Scan meshes are checked against the StaticMesh entry. With the set built above, any
            // wells, annotation or probe address makes the result false.
            if (staticMeshesDataAddresses.Count > 0 && !availableElements.Contains(MelveNexContentType.StaticMesh))
                return false;
            
            if (scanDataAddresses.Count > 0 && !availableElements.Contains(MelveNexContentType.StaticMesh))
                return false;

            if (volumeAddresses.Count > 0 && !availableElements.Contains(MelveNexContentType.Volume))
                return false;

            if (particleVolumeAddresses.Count > 0 && !availableElements.Contains(MelveNexContentType.ParticleVolume))
                return false;

            if (annotationAddresses.Count > 0 && !availableElements.Contains(MelveNexContentType.Annotation))
                return false;

            if (probesAddresses.Count > 0 && !availableElements.Contains(MelveNexContentType.Probe))
                return false;

            return true;
        }
    }
}
