/*
 * State for a generic 3D object that keeps its object type and its local transform as a float
 * array. Each setter stores the value, offers an update through TrySetUpdateBuffer and raises the
 * static OnStateChanged. UnityTransformsToSerializableObject samples the linked content's
 * Transform through that same setter.
 */
using System;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.State
{
    public class Object3DState : BaseState
    {
        public static Action<Object3DState> OnStateChanged;
        [JsonProperty("state_type")]
        public const string StateType = "Object3DState";
        [JsonProperty("object_3d_type")]
        public Object3DType _object3DType;
        [JsonProperty("game_object_transform")]
        private float[] _gameObjectTransformStore;

        public void ApplyState()
        {
            OnStateChanged?.Invoke(this);
        }

        public Object3DType Object3DType => _object3DType;

        public void SetObject3DType(Object3DType value)
        {
            _object3DType = value;
            // TrySetUpdateBuffer keeps any update already pending, so this one is dropped if the
            // earlier update has not been consumed yet.
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateObject3DType(this));
            OnStateChanged?.Invoke(this);
        }

        public float[] GameObjectTransformStore => _gameObjectTransformStore;

        public void SetGameObjectTransformStore(float[] value)
        {
            _gameObjectTransformStore = value;
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateTransformContent(this));
            OnStateChanged?.Invoke(this);
        }

        public Object3DState(MelveNexContentBase melveNexContent) : base(melveNexContent)
        {
        }


        /// <summary>
        /// Needs ThisContent to be linked.
        /// </summary>
        Transform GameObjectTransform => ThisContent.Transform;


        /// <summary>
        /// Used by Json.NET, which fills the private stores without calling the setters, so no
        /// updates or events fire on load.
        /// </summary>
        [JsonConstructor]
        Object3DState()
        {
        }

        public override void UnityTransformsToSerializableObject()
        {
            // Goes through the setter, so each snapshot also tries to queue a transform update and
            // fires OnStateChanged.
            SetGameObjectTransformStore(GameObjectsUtilities.SerializableObjectFromLocalTransform(GameObjectTransform));
        }
    }
}
