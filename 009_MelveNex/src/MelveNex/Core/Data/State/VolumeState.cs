/*
 * Volume state that serializes a time value, whether the cut plane is active, the cut plane
 * transform as floats, and linked mesh colours as strings. CutPlaneTransform is a plain field that
 * callers assign. UnityTransformsToSerializableObject copies it into CutPlaneTransformStore
 * without touching the update buffer or raising an event.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.State
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VolumeState : BaseState
    {
        [JsonProperty("state_type")]
        public const string StateType = "VolumeState";
        
        [JsonProperty("time")]
        public int DataTime;
        
        [JsonProperty("cut_plane_active")]
        public bool CutPlaneIsActive { get; set; }
        
        [JsonProperty("cut_plane_transform")]
        public float[] CutPlaneTransformStore;
        
        [JsonProperty("linked_meshes_color")]
        public List<string> LinkedMeshesColor;
        
        /// <summary>
        /// Not serialized; it must be assigned before UnityTransformsToSerializableObject runs.
        /// </summary>
        public Transform CutPlaneTransform;

        #region Serialize
        public VolumeState(MelveNexContentBase melveNexContent, DataHasher dataHasher) : base(melveNexContent)
        {
        }
        
        [JsonConstructor]
        VolumeState()
        {
        }

        #endregion
        #region Methods


        public override void UnityTransformsToSerializableObject()
        {
            SetCutPlaneTransformStore();
        }

        void SetCutPlaneTransformStore()
        {
            CutPlaneTransformStore = GameObjectsUtilities.SerializableObjectFromLocalTransform(CutPlaneTransform);
        }

        /// <summary>
        /// Reads the store as position (0–2), rotation quaternion x, y, z, w (3–6) and scale (7–9).
        /// Needs at least ten elements and an assigned CutPlaneTransform.
        /// </summary>
        void GetCutPlaneTransform()
        {
            float[] transform = CutPlaneTransformStore;
            CutPlaneTransform.position = new Vector3(transform[0], transform[1], transform[2]);
            CutPlaneTransform.rotation = new Quaternion(transform[3], transform[4], transform[5], transform[6]);
            CutPlaneTransform.localScale = new Vector3( transform[7], transform[8], transform[9]);
        }
        
        #endregion
    }
}
