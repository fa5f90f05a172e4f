/*
 * Serializable metadata for a block class: the ids of the class, its space and its attached
 * content, plus the addresses of its blocks. Addresses come from the live blocks when
 * BlocksPointer is set, and otherwise from the list read from JSON. AnnotationMeta filters those
 * addresses by block kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace MelveNex.Core.Data.MelveNexContent
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BlockClassMeta
    {
        [JsonProperty("id")] public string BlockClassId;
        [JsonProperty("project")] public string SpaceId;
        [JsonProperty("attached_content_id")] public string AttachedContentId;
        [Obsolete][JsonProperty("title")] public string OriginalBlockClassName;

        [CanBeNull] public IEnumerable<AnnotationBaseBlock> BlocksPointer;

        private List<string> _blocksAddressesStored;

        /// <summary>
        /// Write-only hook for the older annotated_content_id key. It fills AttachedContentId only
        /// while that is empty, so when both keys are present the attached_content_id value wins
        /// whichever is read first.
        /// </summary>
        [JsonProperty("annotated_content_id")]
        // ReSharper disable once InconsistentNaming
        private string _legacyAnnotatedContentId
        {
            set
            {
                if (string.IsNullOrEmpty(AttachedContentId))
                {
                    AttachedContentId = value;
                }
            }
        }

        [JsonProperty("block_address")]
        public List<string> BlocksAddresses
        {
            get
            {
                if (BlocksPointer == null)
                {
                    return _blocksAddressesStored;
                }

                return BlocksPointer.Select(block => block.Address).ToList();
            }
            set => _blocksAddressesStored = value;
        }

        /// <summary>
        /// Addresses have the form kind/id. For example, with "Note", the addresses ["Note/42",
        /// "Image/7"] yield ["42"].
        /// </summary>
        protected List<string> GrabDataTypeDataAddress(string dataType)
        {
            return BlocksAddresses.Select(dataItem => dataItem.Split('/'))
                .Where(subs => subs[0] == dataType)
                .Select(subs => subs[1]).ToList();
        }

        private bool _isGarbage;

        /// <summary>
        /// Write-only: reading JSON with is_garbage set to true logs an error and throws, which
        /// aborts deserialization of this object.
        /// </summary>
        [JsonProperty("is_garbage")]
        public bool IsGarbage
        {
            set
            {
                _isGarbage = value;
                
                if (!_isGarbage)
                {
                    return;
                }

                Debug.LogError($"Garbage state detected: {this} - {BlockClassId}");
                throw new Exception("Garbage state detected: " + this);
            }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationMeta : BlockClassMeta
    {
        /// <summary>
        /// Each of these properties builds a new list on every read.
        /// </summary>
        public List<string> CalloutBlockAddresses => GrabDataTypeDataAddress("Callout");
        public List<string> ImageBlockAddresses => GrabDataTypeDataAddress("Image");
        public List<string> NoteBlockAddresses => GrabDataTypeDataAddress("Note");
        public List<string> ViewBlockAddresses => GrabDataTypeDataAddress("View");
        public List<string> VideoBlockAddresses => GrabDataTypeDataAddress("Video");
    }
}
