/*
 * A clipping block that keeps its object's local transform as ten floats, plus enabled and visible
 * flags, all serialized. Every change queues an update through TrySetUpdateBuffer and raises the
 * static OnValuesChanged. SpawnClippingGameObject instantiates the prefab under the space's pivot.
 * UnityTransformsToSerializableObject copies the object's local transform into the store, and
 * RebuildBlock writes the store back onto the object. Enabling one block disables every other
 * block in this class's static list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Blocks;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit.Utilities;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Blocks
{
    [JsonObject(MemberSerialization.OptIn)]
    public class
        AnnotationClipBlock : AnnotationBaseBlock
    {
        /// <summary>
        /// Hides the base AllInstances inside this class, so the name here means clip blocks only.
        /// The base Dispose removes a clip block from both lists.
        /// </summary>
        public static readonly List<AnnotationClipBlock> AllInstances = new List<AnnotationClipBlock>();
        public ClippingPrimitive MixedRealityClippingPrimitive;

        /// <summary>
        /// Indices 0 to 2 hold position, 3 to 6 rotation and 7 to 9 scale; the default scale is 0.1
        /// on each axis.
        /// </summary>
        [JsonProperty("point_local_transform")]
        private float[] _transformStore =
        {
            0f, 0f, 0f, // position
            0f, 0f, 0f, 0f, // rotation
            0.1f, 0.1f, 0.1f // scale
        };

        [JsonProperty("IsEnabled")] private bool _isEnabled;

        [JsonProperty("IsVisible")] private bool _isVisible = true;

        public static Action<AnnotationClipBlock> OnValuesChanged;

        public AnnotationClipBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation) : base(baseBlockArgs,
            annotation)
        {
        }

        [JsonConstructor]
        private AnnotationClipBlock()
        {
        }

        // should only be called by the clip block itself!
        public ClipBlockControl Control => (ClipBlockControl) VisualElement;

        public float[] TransformStore => _transformStore;

        /// <summary>
        /// Keeps the given array itself, not a copy, and queues an update on every call, even when
        /// the values are equal.
        /// </summary>
        public void SetTransformStore(float[] value)
        {
            _transformStore = value;
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateBlockClipTransform(this));
            OnValuesChanged?.Invoke(this);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // Returning on an equal value stops the cascade below. Blocks that are already off
                // return here at once, while each block that gets turned off queues its own update
                // before this block's. With A on, enabling B turns A off and queues A's update,
                // then B's.
                if (value == _isEnabled) return;

                _isEnabled = value;

                // we only ever want ONE clippingPlane active at a time
                if (_isEnabled)
                    foreach (var clipBlockToDisable in
                             AllInstances.Where(block => block is var blockAsClipBlock && blockAsClipBlock != this))
                        clipBlockToDisable.IsEnabled = false;

                TrySetUpdateBuffer(UpdatesFactory.CreateUpdateBlockClipEnabled(this));
                OnValuesChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Unlike IsEnabled, this queues an update and raises the event on every write.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            [UsedImplicitly]
            set
            {
                _isVisible = value;

                TrySetUpdateBuffer(UpdatesFactory.CreateUpdateBlockClipIsVisible(this));
                OnValuesChanged?.Invoke(this);
            }
        }

        // Need to spawn the object before the block
        public override void RebuildGUI()
        {
            // There is nothing to fill when no control is bound.
            if (VisualElement == null) return;
            Control.BlockName.value = Name;
        }

        /// <summary>
        /// Parents the copy under the space's PivotTransform and takes its
        /// MelveNexWorldInteractableData as WorldInteractable. That value is null if the prefab
        /// lacks the component. The copy is returned rather than stored here.
        /// </summary>
        public GameObject SpawnClippingGameObject(GameObject clippingPlanePrefab,
            MelveNexSpace spaceWhereClippingPlaneIsSpawned)
        {
            var beforeProcessingClippingGameObject =
                UnityEngine.Object.Instantiate(clippingPlanePrefab, spaceWhereClippingPlaneIsSpawned.PivotTransform);
            WorldInteractable = beforeProcessingClippingGameObject.GetComponent<MelveNexWorldInteractableData>();
            return beforeProcessingClippingGameObject;
        }

        /// <summary>
        /// Goes through SetTransformStore, so every capture queues a transform update.
        /// </summary>
        public override void UnityTransformsToSerializableObject()
        {
            SetTransformStore(GameObjectsUtilities.SerializableObjectFromLocalTransform(GameObject.transform));
        }

        /// <summary>
        /// Needs GameObject to be set. It applies the stored floats to the object's transform, then
        /// raises the event and refills the control.
        /// </summary>
        public override void RebuildBlock()
        {
            GameObjectsUtilities.SetTransformFromSerializedObject(GameObject.transform, TransformStore);
            OnValuesChanged?.Invoke(this);
            RebuildGUI();
        }
    }
}
