/*
 * State for a static mesh: local transform floats, colour, mesh reversal, topography clipping and
 * translucency. Setters store the value, offer an update via TrySetUpdateBuffer (the first pending
 * update wins) and raise the static OnStateChanged. SetMeshReversed and IsTranslucent skip all of
 * this when the value is unchanged. Colour goes to JSON as four floats through ColorStore.
 */
using System;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.State
{
    [JsonObject(MemberSerialization.OptIn)]
    public class StaticMeshState : BaseState
    {
        public static Action<StaticMeshState> OnStateChanged;
        [JsonProperty("state_type")]
        public const string StateType = "StaticMeshState";
        [JsonProperty("game_object_transform")]
        private float[] _gameObjectTransformStore;
        /// <summary>
        /// Not serialized itself; ColorStore carries it.
        /// </summary>
        internal Color _color;
        [JsonProperty("mesh_reversed")]
        private bool _meshReversed;
        [JsonProperty("topo_clipping")]
        [Obsolete("This is not terrible but probably we need a better way of dealing with the topography")]
        public bool IsTopoClipping;
        [JsonProperty("is_translucent")]
        private bool _isTranslucent;

        public void ApplyState()
        {
            OnStateChanged?.Invoke(this);
        }

        #region Color
        public Color Color => _color;

        public void SetColor(Color value)
        {
            _color = value;
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateColorToMesh(this));
            OnStateChanged?.Invoke(this);
        }


        /// <summary>
        /// Meant for initialization
        /// </summary>
        [JsonProperty("color")]
        public float[] ColorStore
        {
            // Order is r, g, b, a. For example, opaque red gives [1, 0, 0, 1].
            get => new[] { Color.r, Color.g, Color.b, Color.a };
            // Writes the field directly with no update or event, so deserialization queues
            // nothing. Needs at least four elements.
            set
            {
                _color.r = value[0];
                _color.g = value[1];
                _color.b = value[2];
                _color.a = value[3];
            }
        }
        #endregion

        public float[] GameObjectTransformStore => _gameObjectTransformStore;

        /// <summary>
        /// Private, and called here only from UnityTransformsToSerializableObject.
        /// </summary>
        void SetGameObjectTransformStore(float[] value)
        {
            _gameObjectTransformStore = value;
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateTransformContent(this));
            OnStateChanged?.Invoke(this);
        }
        
        /// <summary>
        /// Needs ThisContent to be linked.
        /// </summary>
        Transform GameObjectTransform => ThisContent.Transform;

        #region MeshReversed
        
        public bool MeshReversed => _meshReversed;

        public void SetMeshReversed(bool value)
        {
            // An unchanged value returns early, with no update and no event.
            if (_meshReversed == value)
            {
                return;
            }

            _meshReversed = value;
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateInvertMesh(this));
            OnStateChanged?.Invoke(this);
        }

        #endregion
        
        #region IsTranslucent
        
        public bool IsTranslucent
        {
            get => _isTranslucent;
            set
            {
                if (_isTranslucent == value)
                {
                    return;
                }
                _isTranslucent = value;
                TrySetUpdateBuffer(UpdatesFactory.CreateUpdateIsTranslucent(this));
                OnStateChanged?.Invoke(this);
            }
        }

        #endregion

        #region Serialize
        
        public StaticMeshState(MelveNexContentBase melveNexContent) : base((MelveNexContentBase)melveNexContent)
        {
        }
        [JsonConstructor]
        StaticMeshState()
        {
            
        }

        #endregion
        #region Methods

        public override void UnityTransformsToSerializableObject()
        {
            // Each snapshot goes through the setter, so it queues a transform update if the slot
            // is empty and fires OnStateChanged.
            SetGameObjectTransformStore(GameObjectsUtilities.SerializableObjectFromLocalTransform(GameObjectTransform));
        }
        
        #endregion
    }
}
