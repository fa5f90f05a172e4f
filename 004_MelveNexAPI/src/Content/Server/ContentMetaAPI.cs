/*
 * Adds and removes content modifiers, and reads or pushes a content's ContentMeta through the
 * WelveNix client. Each push sends a new ContentMeta built from the given one and then triggers
 * the annotation action on all clients.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Modules.ContentAdditionalData;
using MelveNex.Modules.WelveNixClient;
using JetBrains.Annotations;

namespace MelveNex.API.Content.Server
{
    public static class ContentMetaAPI
    {
        /// <summary>
        /// The client-wide trigger runs only after the push task completes.
        /// </summary>
        static async Task PushContentToServerAndAllClients(ContentMeta contentMeta)
        {
            var contentCopy = new ContentMeta(contentMeta);
            
            await Task.WhenAll(
                new List<Task>
                {
                    WelveNixClientInterface.Push(contentCopy)
                }
            );
            
            MultiplayerAPI.TriggerAnnotationActionOnAllClients();
        }

        /// <summary>
        /// The modifier is added first, then optionally pushed. Only FixAnchorClosest then
        /// recomputes the space extent and reloads the space. Returns the content that was passed
        /// in, or the selected content (which gets the modifier) when none was.
        /// </summary>
        public static async Task<MelveNexContentBase> AddNewModifierToContent(ModifierBase modifier, [CanBeNull] MelveNexContentBase content = null, bool syncWithServer = true)
        {
            content ??= MelveNex.Core.GlobalAppState.GlobalSelector.SelectedContent;
            // The modifier is added before any push, so the pushed ContentMeta already holds it.
            ContentGeolocation.AddModifierToContent(modifier, content);

            if (syncWithServer)
            {
                await PushContentToServerAndAllClients(content.ContentMeta);
            }

            switch (modifier.Type)
            {
                case ModifierType.FixAnchorClosest:
                    await Projects.CalculateProjectExtentAndReload(content.Space);
                    break;
            }
            
            return content;
        }

        /// <summary>
        /// The modifier is removed locally in every case; when syncing, the push is started and the
        /// method returns without waiting for it.
        /// </summary>
        public static void RemoveModifer(ModifierBase modifier, ContentMeta contentMeta, bool syncWithServer = true)
        {
            ContentGeolocation.RemoveModifer(modifier, contentMeta);
            
            if(syncWithServer)
            {
                PushContentToServerAndAllClients(contentMeta);
            }
        }

        /// <summary>
        /// Reads the ContentMeta by content id and space id. When the read returns null, the
        /// content keeps its current ContentMeta; otherwise it gets a new one built from the
        /// result.
        /// </summary>
        public static async Task GetContentMetaAndSetItToContent(MelveNexContentBase melveNexMesh)
        {
            var contentMetaUID = melveNexMesh.MelveNexContentId;
            var spaceId = melveNexMesh.SpaceId;

            var readingContentMeta = await WelveNixClientInterface.ReadContentMeta(contentMetaUID, spaceId);

            if (readingContentMeta != null)
            {
                melveNexMesh.ContentMeta = new ContentMeta(readingContentMeta);
            }                
        }
    }
}
