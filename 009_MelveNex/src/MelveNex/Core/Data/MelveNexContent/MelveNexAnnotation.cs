/*
 * An annotation attached to another content item. It holds an ordered list of annotation blocks, a
 * dictionary of the same blocks keyed by content id, and one optional active block that drives its
 * name and world interactable. It reports the annotated content's id as its own and links back to
 * that content through LinkedAnnotation. Its AnnotationMeta points at the live block list, so
 * serialized addresses follow the current blocks. Adding and removing blocks keeps the list and
 * dictionary in step and sets the static GUI dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.State;
using MelveNex.Core.PrimalRoutines;
using JetBrains.Annotations;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace MelveNex.Core.Data.MelveNexContent
{
    [PublicAPI]
    // ReSharper disable once InconsistentNaming
    public sealed class MelveNexAnnotation : MelveNexContentBase
    {
        public BaseState AnnotationState;
        private MelveNexContentBase _annotatedContent;
        [CanBeNull] public AnnotationBaseBlock ActiveBlock;
        private readonly AnnotationMeta _meta;
        private readonly List<AnnotationBaseBlock> _listOfBlocks = new List<AnnotationBaseBlock>();
        public readonly Dictionary<string, AnnotationBaseBlock> DictionaryBlocks = new Dictionary<string, AnnotationBaseBlock>();


        public override MelveNexContentType Type => MelveNexContentType.Annotation;
        public sealed override BaseState BaseState { get => AnnotationState; protected set => AnnotationState = value; }
        /// <summary>
        /// Setting this also links the content back to this annotation; the constructor sets it
        /// before anything reads AnnotatedContent.
        /// </summary>
        public MelveNexContentBase AnnotatedContent { get => _annotatedContent; private set
        {
            _annotatedContent = value;
            value.LinkedAnnotation = this;
        }}
        /// <summary>
        /// Overrides the base id so this annotation reports the id of the content it annotates.
        /// </summary>
        public override string MelveNexContentId => AnnotatedContent.MelveNexContentId;

        /// <summary>
        /// Each call returns a new read-only view that wraps the live list without copying it.
        /// </summary>
        public ReadOnlyCollection<AnnotationBaseBlock> Blocks => new ReadOnlyCollection<AnnotationBaseBlock>(_listOfBlocks);

        public void ResetActiveBlock()
        {
            ActiveBlock = null;
        }

        public bool IsBlockActive => ActiveBlock != null;
        /// <summary>
        /// With no active block the name is "Block ERROR"; an active block with a null name gives
        /// an empty string.
        /// </summary>
        public override string Name => ActiveBlock == null ? "Block ERROR" : ActiveBlock.Name ?? "";

        /// <summary>
        /// Only callout, clip, view and sketch blocks expose a world interactable here; any other
        /// block, or no active block, gives null.
        /// </summary>
        public MelveNexWorldInteractableData WorldInteractableData =>
            ActiveBlock switch
            {
                AnnotationCalloutBlock annotationCalloutBlock => annotationCalloutBlock.WorldInteractable,
                AnnotationClipBlock annotationClipBlock => annotationClipBlock.WorldInteractable,
                AnnotationViewBlock annotationViewBlock => annotationViewBlock.WorldInteractable,
                AnnotationSketchBlock annotationSketchBlock => annotationSketchBlock.WorldInteractable,
                _ => null
            };

        public override void Dispose()
        {
            Debug.LogWarning("Disposing of annotation blocks is not yet implemented.");
            
            foreach (var block in Blocks)
            {
                block.Dispose();
            }
        }

        public string Title
        {
            get => _meta.OriginalBlockClassName;
            set => _meta.OriginalBlockClassName = value;
        }

        /// <summary>
        /// Static, so one flag covers every annotation; adding and removing blocks sets it.
        /// </summary>
        public static bool BlocksGUIIsDirty = true;

        /// <summary>
        /// Before returning the meta, the getter also copies the current block addresses into its
        /// stored list.
        /// </summary>
        public AnnotationMeta Meta
        {
            get
            {
                _meta.BlocksAddresses = _listOfBlocks.Select(block => block.Address).ToList();
                return _meta;
            }
        }

        /// <summary>
        /// Order matters: AnnotatedContent must be set first, because Space, the breadcrumb and the
        /// meta all read from it.
        /// </summary>
        public MelveNexAnnotation(MelveNexContentBase annotatedContent, string dataId, string title, bool newContent = false) :
            base($"annotation/{dataId}", 0)
        {
            AnnotatedContent = annotatedContent;
            Space = annotatedContent.Space;
            Name = title;
            IsNew = newContent;

            Breadcrumbs.ParentBreadcrumb = AnnotatedContent;
            
            _meta = new AnnotationMeta
            {
                BlockClassId = dataId,
                SpaceId = annotatedContent.Space.SpaceId,
                AttachedContentId = annotatedContent.MelveNexContentId,
                OriginalBlockClassName = title,
                BlocksPointer = _listOfBlocks
            };
            
            AnnotationState = new BaseState(this);
        }
        

        /// <summary>
        /// The dictionary overwrites a repeated content id while the list appends, so adding the
        /// same block twice leaves two list entries and one key.
        /// </summary>
        public void AddBlockToAnnotation(AnnotationBaseBlock block)
        {
            _listOfBlocks.Add(block);
            BlocksGUIIsDirty = true;
            DictionaryBlocks[block.MelveNexContentId] = block;
        }

        public void RemoveBlockFromAnnotation(AnnotationBaseBlock block)
        {
            // List.Remove drops only the first matching entry.
            _listOfBlocks.Remove(block);
            DictionaryBlocks.Remove(block.MelveNexContentId);
            BlocksGUIIsDirty = true;
        }

        // ReSharper disable once InconsistentNaming
        public void SortList()
        {
            // Sorts with the default comparer of the block type.
            _listOfBlocks.Sort();
        }
    }
}
