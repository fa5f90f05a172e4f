/*
 * Base for annotation blocks. The public constructor builds a block's id, name, address and
 * type-specific control, attaches the block to a MelveNexAnnotation and records it in a static
 * list, from which Dispose removes it. Newtonsoft serializes only the members marked JsonProperty:
 * name, id, project, annotationId and block_index. Changing Name or Order queues an update from
 * UpdatesFactory through TrySetUpdateBuffer and raises OnBaseBlockChanged. Subclasses override
 * RebuildGUI and RebuildBlock to push stored values into their control and scene objects, and the
 * temporary exchange methods can bind a substitute control for a while.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using static MelveNex.Core.PrimalRoutines.Random;
using WelveNia.Container.Blocks;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Blocks
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationBaseBlock : BaseBlock, IComparable<AnnotationBaseBlock>
    {
        /// <summary>
        /// Written only through Annotation, which also sets ContentBase, so Space, SpaceId and
        /// AnnotationId follow the annotation.
        /// </summary>
        private MelveNexAnnotation _annotation;

        /// <summary>
        /// The constructor writes this field directly, so creating a block queues no name update.
        /// </summary>
        [JsonProperty("name")]
        protected string _name;

        /// <summary>
        /// When this is not null, the VisualElement getter returns it instead of the block's own
        /// control.
        /// </summary>
        private WelveNia.WelveNixVisualElement _tempVisualElementForBindingBecauseOOPIsEvil;
        /// <summary>
        /// Set once in the constructor as the block type's name, a slash and the id. Later id
        /// changes leave it as it was.
        /// </summary>
        public string Address;
        public string DataContainerId;
        public bool IsNew;

        public MelveNexAnnotation Annotation
        {
            get => _annotation;
            set
            {
                _annotation = value;
                ContentBase = value;
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                TrySetUpdateBuffer(UpdatesFactory.CreateUpdateBlockName(this));
                OnBaseBlockChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Declared with new, so code that holds the block as a BaseBlock reads the base control
        /// and never sees the temporary one.
        /// </summary>
        public new WelveNia.WelveNixVisualElement VisualElement
        {
            get
            {
                if (_tempVisualElementForBindingBecauseOOPIsEvil != null) return _tempVisualElementForBindingBecauseOOPIsEvil;
                return (WelveNia.WelveNixVisualElement) base.VisualElement;
            }
            set => base.VisualElement = value;
        }

        public string MelveNexContentId => Address;

        /// <summary>
        /// Serialized as id; it reads and writes DataContainerId. The constructor fills that field
        /// with the text of SystemRandom.Next() when the args carry no id.
        /// </summary>
        [JsonProperty("id")]
        public string WelveNixResourceId
        {
            get => DataContainerId;
            set => DataContainerId = value;
        }

        /// <summary>
        /// Null until ContentBase is set, as in a block made by the JSON constructor.
        /// </summary>
        public MelveNexSpace Space => ContentBase?.Space;

        /// <summary>
        /// Returns the space's id once there is a space, else the value stored here. The setter
        /// only writes that stored value, so it has no visible effect while a space is set.
        /// </summary>
        [JsonProperty("project")]
        public string SpaceId
        {
            get => Space == null ? _spaceId : Space.SpaceId;
            set => _spaceId = value;
        }

        public string AnnotationWelveNixResourceId => Annotation?.WelveNixResourceId;

        /// <summary>
        /// Same pattern: the annotation's id once Annotation is set, else the stored ContentId that
        /// the setter writes.
        /// </summary>
        [JsonProperty("annotationId")]
        public string AnnotationId
        {
            get => Annotation == null ? ContentId : AnnotationWelveNixResourceId;
            set => ContentId = value;
        }

        /// <summary>
        /// Stays -1 until the constructor sets it to the annotation's block count.
        /// </summary>
        [JsonProperty("block_index")]
        protected int _order = -1;

        /// <summary>
        /// Shared by every block type. The public constructor adds to it and Dispose removes from
        /// it; the JSON constructor adds nothing.
        /// </summary>
        public static List<AnnotationBaseBlock> AllInstances = new List<AnnotationBaseBlock>();
        protected MelveNexContentBase ContentBase;
        private string _spaceId;
        protected string ContentId;
        public bool HasBeenRemoved;

        /// <summary>
        /// Steps are ordered. Annotation is set before its block count is read, and the count is
        /// read before AddBlockToAnnotation, so with 2 blocks already present the new block gets
        /// index 2. A null annotation throws at annotation.Blocks.
        /// </summary>
        public AnnotationBaseBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation) : base(baseBlockArgs)
        {
            AllInstances.Add(this);

            var dataContainerId = baseBlockArgs.DataContainerId;
            var blockType = baseBlockArgs.BlockType;

            // Only null takes the random fallback; an empty id is kept.
            DataContainerId = dataContainerId ?? $"{SystemRandom.Next()}";

            IsNew = baseBlockArgs.IsNew;

            // Falls back to a random animal name, then to an empty string.
            _name = baseBlockArgs.BlockName ?? GetRandomAnimalName() ?? "";

            Address = $"{blockType}/{WelveNixResourceId}";

            // Only six types get a control. Any other type, such as Image or Video, throws
            // NotImplementedException.
            VisualElement = blockType switch
            {
                BlockType.Note => new NoteBlockControl(),
                BlockType.View => new ViewBlockControl(),
                BlockType.Clip => new ClipBlockControl(),
                BlockType.Callout => new CalloutBlockControl(),
                BlockType.Sketch => new SketchBlockControl(),
                BlockType.Sensor => new SensorBlockControl(),
                _ => throw new NotImplementedException($"Block type {blockType} is not implemented.")
            };

            Annotation = annotation;

            _order = annotation.Blocks.Count;

            annotation.AddBlockToAnnotation(this);
        }

        /// <summary>
        /// Setting the same index returns before anything is queued. Name works differently: its
        /// setter queues an update and raises the event on every write.
        /// </summary>
        public int Order
        {
            get => _order;
            set
            {
                if (value == _order) return;

                _order = value;

                MelveNexAnnotation.BlocksGUIIsDirty = true;

                TrySetUpdateBuffer(UpdatesFactory.CreateUpdateMoveBlock(this));

                OnBaseBlockChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Used by Newtonsoft. It runs none of the public constructor's steps, so the block gets no
        /// list entry, control, annotation or address.
        /// </summary>
        [JsonConstructor]
        protected AnnotationBaseBlock() { }

        /// <summary>
        /// Throws a NullReferenceException while Annotation is null.
        /// </summary>
        public void SetThisBlockAsActive() => Annotation.ActiveBlock = this;

        // Block rebuilding
        public virtual void RebuildBlock()
        {
            RebuildGUI();
        }

        public virtual void RebuildGUI() { }

        // Implementation of IComparable
        public int CompareTo(AnnotationBaseBlock other)
        {
            if (this == other)
                return 0;
            if (other == null)
                return 1;

            return Order.CompareTo(other.Order);
        }


        public override void Dispose()
        {
            AllInstances.Remove(this);

            // Special cases for removal
            switch (this)
            {
                case AnnotationClipBlock:
                    AnnotationClipBlock.AllInstances.Remove((AnnotationClipBlock) this);
                    break;

                case AnnotationViewBlock annotationViewBlock:
                    UnityEngine.Object.Destroy(annotationViewBlock.GameObject);
                    break;
            }

            if (GameObject != null) 
                GameObjectsUtilities.DestroyGameObjectAndAllChildren(GameObject);
            UnityEngine.Object.Destroy(GameObject);

            VisualElement.RemoveFromHierarchy();
        }

        /// <summary>
        /// Binds a substitute control and rebuilds, so the subclass fills that control. The Undo
        /// method below only clears it and does not rebuild.
        /// </summary>
        public void TemporaryExchangeOfVisualElementForBindingBecauseOOPIsEvil(
            WelveNia.WelveNixVisualElement newVisualElement)
        {
            _tempVisualElementForBindingBecauseOOPIsEvil = newVisualElement;
            RebuildGUI();
        }

        public void UndoTemporaryExchangeOfVisualElementForBindingBecauseOOPIsEvil()
        {
            _tempVisualElementForBindingBecauseOOPIsEvil = null;
        }
    }
}
