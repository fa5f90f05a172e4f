/*
 * Base for the data blocks of a content item. It ties a block to its GameObject and components,
 * serializes its type with a modification stamp, and holds at most one pending update. Callers
 * queue an update with TrySetUpdateBuffer and later take it with ConsumeUpdateBuffer, which
 * empties the slot. SetupCoreComponents binds the block to a scene object, and subclasses override
 * UnityTransformsToSerializableObject to copy scene state into serialized fields.
 */
using UnityEngine;
using Newtonsoft.Json;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using System;

// ReSharper disable once CheckNamespace
namespace MelveNex.Core.Data.MelveNexContent
{
    // ReSharper disable once InconsistentNaming
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class BaseBlock
    {
        public static Action<BaseBlock> OnBaseBlockChanged;
        /// <summary>
        /// Only the first update is kept until it is consumed; any later update passed to
        /// TrySetUpdateBuffer is dropped.
        /// </summary>
        private MelveNex.Core.Data.Updates.Update _updateBuffer;
        public bool SyncingToServer;
        public static string LastModificationUser;
        public MelveNexContentBase ParentContent;
        public BlockType BlockType;
        public GameObject GameObject;
        public MelveNexWorldInteractableData WorldInteractable;

        /// <summary>
        /// The block's panel in the inspector, made by the UI when the block is shown.
        /// </summary>
        public UnityEngine.UIElements.VisualElement VisualElement { get; set; }

        /// <summary>
        /// Serialized as the enum name; if the name can't be parsed, TryParse leaves BlockType at
        /// the enum's default value.
        /// </summary>
        [JsonProperty("block_type")]
        public string BlockTypeStore
        {
            get => BlockType.ToString();
            set => Enum.TryParse(value, out BlockType);
        }

        public string Name;

        /// <summary>
        /// These are computed on each serialization from the static last user and the local clock,
        /// so every write carries the current time in culture-dependent formats.
        /// </summary>
        [JsonProperty("user")] public string User => LastModificationUser;
        [JsonProperty("last_modification_date")] public string Date => DateTime.Now.ToShortDateString();
        [JsonProperty("last_modification_time")] public string Time => DateTime.Now.ToLongTimeString();
        public bool IsDirty = true;

        private MelveNexBlockComponent _component;

        public abstract void Dispose();

        protected BaseBlock(BaseBlockArgs baseBlockArgs)
        {
            BlockType = baseBlockArgs.BlockType;
        }
        
        protected BaseBlock(){}
        
        internal void TrySetUpdateBuffer(MelveNex.Core.Data.Updates.Update value)
        {
            if (_updateBuffer == null)
            {
                _updateBuffer = value;
            }
        }

        public Update ConsumeUpdateBuffer()
        {
            var update = _updateBuffer;
            _updateBuffer = null;
            return update;
        }

        public bool HasPendingUpdate => _updateBuffer != null;

        /// <summary>
        /// A null object is ignored. Otherwise it reuses or adds the block component and points it
        /// at this block. WorldInteractable is filled only if unset, and stays null when the object
        /// lacks that component.
        /// </summary>
        public void SetupCoreComponents(GameObject blockGameObject)
        {
            if (blockGameObject is null)
            {
                return;
            }
            
            
            _component = blockGameObject.GetComponent<MelveNexBlockComponent>();
            if (_component == null)
            {
                _component = blockGameObject.AddComponent<MelveNexBlockComponent>();
            }
            _component.SetBlock(this);

            if (WorldInteractable is null)
            {
                WorldInteractable = blockGameObject.GetComponent<MelveNexWorldInteractableData>();
            }
        }

        public virtual void UnityTransformsToSerializableObject()
        {
        }

    }
}
