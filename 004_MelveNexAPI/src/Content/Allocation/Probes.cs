/*
 * Provides static entry points that create, load and remove probes attached to content in a space,
 * passing most of the work to ProbesInterface. Loading first reuses a probe already found in the
 * space's DownTreeContents. Otherwise it reads the probe's metadata from the server and finds the
 * attached content in the space. It then rebuilds the probe and its blocks from that metadata, and
 * pulls and applies the stored state. Awake ties content position saving to the end of snapper
 * drags.
 */
using System;
using System.Threading.Tasks;
using MelveNex.API.AppStateChangeCallbacks;
using MelveNex.API.Content.Modification;
using MelveNex.API.Selection;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Helpers;
using static MelveNex.Core.PrimalRoutines.Random;
using RandomNameGenerator = MelveNex.Core.PrimalRoutines.Random;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.WelveNixClient.ContentState;
using MelveNex.Modules.Probes;
using MelveNex.Modules.Probes.GameObjects;
using MelveNex.Modules.RuntimeLevelDesign;
using JetBrains.Annotations;
using UnityEngine;

namespace MelveNex.API.Content.Allocation
{
    /// <summary>
    /// API for probes.
    /// </summary>
    public static class Probes
    {
        internal static void Awake()
        {
            // Each call adds another handler, so SetContentPosition runs after a snapper drag once
            // for every call made here.
            SnapperComponent.PostDraggingAction +=  GameObjectManipulation.SetContentPosition;
        }
        
        /// <summary>
        /// Add new probe on the provided <see cref="MelveNexContentBase"/>.
        /// This method will save the new probe a default position. Make sure
        /// to call <see cref="GameObjectManipulation.SetContentPosition"/> to set new position of content. 
        /// </summary>
        public static MelveNexProbe NewProbe(MelveNexContentBase probedContent, bool syncWithServer=false)
        {
            // When the check returns true, no probe is created and null is returned. Otherwise the
            // probe is built from a random number rendered as text and a random animal name.
            if (ProbesInterface.CheckIfProbedContentIsValidType(probedContent)) return null;
            return  ProbesInterface.NewProbe(probedContent, SystemRandom.Next().ToString(), RandomNameGenerator.GetRandomAnimalName(), true);
        }

        public static void SetIsSnapping(MelveNexProbe probe, bool isSnapping)
        {
            ProbesInterface.SetIsSnapping(probe, isSnapping);
        }

        public static async Task<MelveNexProbe> LoadProbeAndAddInteractions(MelveNexSpace space, string probeId)
        {
            // A probe already present in DownTreeContents under this id is returned without
            // contacting the server.
            if (space.DownTreeContents.ContainsKey(probeId))
                return (MelveNexProbe)space.DownTreeContents[probeId];
            return await LoadProbe(space, probeId);
        }
        internal static async Task<MelveNexProbe> LoadProbe(MelveNexSpace space, string probeId)
        {
            MelveNexProbe melveNexProbe = null;
            try
            {
                // Missing metadata means the server has no such probe. This is logged and null is
                // returned.
                var probesMeta = await WelveNixClientInterface.ReadProbesMeta(probeId, space.MetaData.SpaceId);
                if(probesMeta == null)
                {
                    Debug.LogError($"Probe not found on server: {probeId}");
                    return null;
                }
                var spaceContents = space.Contents.Dictionary;
                // The probe is rebuilt only if the content it is attached to is already in the
                // space. If not, only a warning is logged and null is returned.
                if (spaceContents.ContainsKey(probesMeta.AttachedContentId))
                    {
                        MelveNexContentBase probedContent = spaceContents[probesMeta.AttachedContentId];
                        melveNexProbe = ModifyContentToMatchMeta(probedContent, probesMeta);
                        // State is pulled from the server before it is applied, so the probe takes
                        // on its stored state.
                        await StatePuller.PullAndSetMelveNexData(melveNexProbe);
                        StateApplier.ApplyState(melveNexProbe, melveNexProbe.ProbeState);
                    }
                else
                    Debug.LogWarning($"Probe: {probesMeta.BlockClassId} ({probesMeta.OriginalBlockClassName}), did not found annotatedcontent " + probesMeta.AttachedContentId);
            }
            catch (Exception e)
            {
                // Any exception is logged and whatever was built so far is returned, so a probe
                // created before a failing pull or apply still comes back.
                Debug.LogException(e);
            }
            return melveNexProbe;
        }
        
        public static void RemoveProbe([NotNull] MelveNexProbe probe, bool syncWithServer=false)
        {
            // If the probe is the selected content, selection moves to its probed content before
            // the probe is removed.
            if (GlobalSelector.SelectedContent == probe)
                SelectionAPI.SelectContent(probe.ProbedContent);
            
            ProbesInterface.RemoveProbe(probe);
            Debug.Log($"Deleted probe {probe.Title} on content {probe.ProbedContent.Name}");
        }

        /// <summary>
        /// An unknown id returns null. A known id is cast to MelveNexProbe, which throws if the
        /// content is not a probe. The probe is then marked with the given flag and removed through
        /// the overload above.
        /// </summary>
        public static MelveNexProbe RemoveProbe(MelveNexSpace space, string melveNexContentId, bool hasBeenAlreadyRemoved = false)
        {
            if(!space.Contents.Dictionary.ContainsKey(melveNexContentId))
                return null;
            var probe = (MelveNexProbe)space.Contents.Dictionary[melveNexContentId];
            probe.HasBeenRemoved = hasBeenAlreadyRemoved;
            RemoveProbe(probe);
            return probe;
        }
        
        /// <summary>
        /// Builds the probe from the meta's BlockClassId and OriginalBlockClassName with false,
        /// where NewProbe passes true. It then adds one block for each address in BlocksAddresses.
        /// </summary>
        internal static MelveNexProbe ModifyContentToMatchMeta(MelveNexContentBase annotatedContent, ProbesMeta meta)
        {
            MelveNexProbe probe = ProbesInterface.NewProbe(annotatedContent, meta.BlockClassId, meta.OriginalBlockClassName,
                false);
            meta.BlocksAddresses.ForEach(blockAddress => ProbesBlocksAPI.AddBlock(probe, blockAddress));
            
            return probe;
        }
    }
}
