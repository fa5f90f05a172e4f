/*
 * Obsolete cross-section content whose space and state come from its parent volume, which is also
 * its breadcrumb parent.
 */
using System;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.State;
using JetBrains.Annotations;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    [PublicAPI]
    [Obsolete("Use the clipping block instead")]
    // ReSharper disable once InconsistentNaming
    public sealed class MelveNexCrossSection : MelveNexContentBase
    {
        public MeshRenderer MeshRenderer; 
        public VolumeState CrossSectionState;
        public override MelveNexContentType Type => MelveNexContentType.CrossSection;
        public MelveNexContentBase ParentContent => Breadcrumbs.ParentBreadcrumb;
        
        public MelveNexCrossSection(MelveNexVolume melveNexVolume, string dataId, int melveNexContentId = 0) : base("Here Probably the volume id", 0)
        {
            Space = melveNexVolume.Space;
            CrossSectionState = new VolumeState(this, DataHasher);
            Breadcrumbs.ParentBreadcrumb = melveNexVolume;
            // This replaces the VolumeState created above with the volume's own state, so the
            // cross-section and the volume share one state object. The cast in the setter requires
            // that state to be a VolumeState.
            BaseState = melveNexVolume.BaseState;
        }

        /// <summary>
        /// The setter casts to VolumeState, so assigning any other BaseState throws an
        /// InvalidCastException.
        /// </summary>
        public sealed override BaseState BaseState { get => CrossSectionState; protected set => CrossSectionState = (VolumeState) value; }
    }
}
