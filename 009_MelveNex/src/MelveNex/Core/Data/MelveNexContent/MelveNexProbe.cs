using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.State;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// A measuring probe placed on a content (mesh, well, volume): holds its probe blocks (sensor,
    /// orientation, GPS, tape measure) and the index of the point it is snapped to.
    /// </summary>
    public sealed class MelveNexProbe : MelveNexContentBase
    {
        public ProbeState ProbeState;
        public ProbesChildrenGameObjects ChildrenGameObjects = new();

        /// <summary>
        /// Index of the vertex or voxel of the probed content the probe sits on.
        /// </summary>
        public int SnappedIdx;

        private readonly List<ProbeBaseBlock> _listOfBlocks = new();
        private readonly ProbesMeta _meta;

        public override MelveNexContentType Type => MelveNexContentType.Probe;

        public override BaseState BaseState
        {
            get => ProbeState;
            protected set => ProbeState = (ProbeState)value;
        }

        public MelveNexContentBase ProbedContent { get; }

        public ReadOnlyCollection<ProbeBaseBlock> Blocks => new(_listOfBlocks);

        public string Title
        {
            get => _meta.OriginalBlockClassName;
            set => _meta.OriginalBlockClassName = value;
        }

        /// <summary>
        /// The meta with the current block addresses, as stored on the server.
        /// </summary>
        public ProbesMeta Meta
        {
            get
            {
                _meta.BlocksAddresses = _listOfBlocks.Select(block => block.Address).ToList();
                return _meta;
            }
        }

        public MelveNexProbe(MelveNexContentBase probedContent, string dataId, string title, bool newContent = false) :
            base($"probe/{dataId}", 0)
        {
            ProbedContent = probedContent;
            Space = probedContent.Space;
            Name = title;
            IsNew = newContent;
            Breadcrumbs.ParentBreadcrumb = probedContent;

            _meta = new ProbesMeta
            {
                BlockClassId = dataId,
                SpaceId = probedContent.SpaceId,
                AttachedContentId = probedContent.MelveNexContentId,
                OriginalBlockClassName = title,
                BlocksAddresses = new List<string>()
            };

            ProbeState = new ProbeState(this, DataHasher);
            RootState = ProbeState;
        }

        public void AddBlockToProbe(ProbeBaseBlock block)
        {
            _listOfBlocks.Add(block);
        }

        public void RemoveBlockFromProbe(ProbeBaseBlock block)
        {
            _listOfBlocks.Remove(block);
        }

        public override void Dispose()
        {
            foreach (var block in _listOfBlocks.ToList())
            {
                block.Dispose();
            }

            _listOfBlocks.Clear();
            if (GameObject != null)
            {
                Object.Destroy(GameObject);
            }
        }
    }
}
