/*
 * Creates, loads and removes annotations attached to contents of a space, keeping the space's
 * content collections and, when asked, the server in step. A new annotation is added to its
 * annotated content's space, optionally with a default message block. Loading first looks in the
 * space's down-tree contents and only otherwise reads the annotation meta from the server,
 * rebuilds the annotation with its blocks on the already-loaded attached content, and pulls its
 * data. Removal moves the selection off the annotation before handing it to the annotations
 * interface. Server pushes happen only when both the caller's flag and
 * AppConfig.GlobalPushToServer are true.
 */
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Annotations;
using MelveNex.Modules.Multiplayer;
using MelveNex.Modules.WelveNixClient.ContentState;
using MelveNex.API.Content.Server;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Core.Routines;
using MelveNex.API.Selection;
using JetBrains.Annotations;
using MelveNex;


namespace MelveNex.API.Content.Allocation.Annotations
{

    public static class Annotations
    {

        /// <summary>
        /// Returns the annotation at once; the results of the default block add and the server push
        /// are discarded with _, so this method does not wait for either.
        /// </summary>
        public static MelveNexAnnotation NewAnnotation(MelveNexContentBase annotatedContent, bool addDefault = false,  bool syncWithServer = false)
        {

            var annotation = AnnotationsModule.NewAnnotation(annotatedContent);
            annotatedContent.Space.AddContent(annotation);
            if(addDefault)
            {
                var baseBlockArgs = new BaseBlockArgs(BlockType.ContentMessage);
                _ = AnnotationsBlocksAPI.AddBlock(baseBlockArgs, annotation);

            }
            if (syncWithServer && AppConfig.GlobalPushToServer)
            {
                _ = BlocksServer.PushAnnotationToServerAndAllClients(annotation);
            }
            return annotation;
        }

        /// <summary>
        /// A hit in DownTreeContents is cast and returned with no server read, so the id must name
        /// an annotation there; only a miss goes to the server.
        /// </summary>
        public static async Task<MelveNexAnnotation> LoadAnnotationAndAddInteractions(MelveNexSpace space, string annotationId)
        {
            if (space.DownTreeContents.ContainsKey(annotationId))
            {
                return (MelveNexAnnotation)space.DownTreeContents[annotationId];
            }
            else
            {
            return await LoadAnnotation(space, annotationId);
             
            }
            
        }


        /// <summary>
        /// Returns null when the server has no meta, when the attached content is not local, or
        /// when a step throws before the annotation is built. If building succeeds but adding or
        /// pulling throws, the exception is logged and the partly set-up annotation is still
        /// returned.
        /// </summary>
        internal static async Task<MelveNexAnnotation> LoadAnnotation(MelveNexSpace space, string annotationId)
        {
            MelveNexAnnotation annotation = null;
            try
            {
                var annotationMeta = await WelveNixClientInterface.ReadAnnotationMeta(annotationId, space.MetaData.SpaceId);
                if (annotationMeta == null)
                {
                    UnityEngine.Debug.LogError("Annotation not found on server: " + annotationId);
                    return null;
                }
                var localContents = space.Contents.Dictionary;
                
                // Only the space's own Contents are searched, so the annotated content has to be
                // loaded before its annotation can be.
                if (localContents.ContainsKey(annotationMeta.AttachedContentId))
                {
                    var annotatedContent = localContents[annotationMeta.AttachedContentId];
                    annotation = InstantiateAnnotationWithContentAndSave(annotatedContent, annotationMeta);
                    space.Contents.Add(annotation);
                    await StatePuller.PullAndSetMelveNexData(annotation);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("Annotation: " + annotationMeta.BlockClassId 
                    + " (" + annotationMeta.OriginalBlockClassName  + ")" 
                    +", did not found annotatedcontent " + annotationMeta.AttachedContentId);
                }
   
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            return annotation;
        }

        public static void RemoveAnnotation([NotNull] MelveNexAnnotation annotation,  bool syncWithServer = false)
        {
            // The selection moves to the annotated content first, so nothing stays selected on the
            // annotation being removed.
            if (GlobalSelector.LastSelectedMelveNexContent == annotation)
                SelectionAPI.Select(annotation.AnnotatedContent);
            AnnotationsInterface.RemoveAnnotation(annotation);
            UnityEngine.Debug.Log("Deleted annotation " + annotation.Title + " on content " + annotation.AnnotatedContent.Name);
            if (syncWithServer && AppConfig.GlobalPushToServer)
            {
                _ = BlocksServer.PushAnnotationToServerAndAllClients(annotation);
            }
        }
        

        /// <summary>
        /// Returns null for an unknown id; otherwise sets HasBeenRemoved from the flag and removes
        /// the annotation without a server push, because the inner call leaves syncWithServer at
        /// false.
        /// </summary>
        public static MelveNexAnnotation RemoveAnnotation(MelveNexSpace space, string melveNexContentId, bool hasBeenAlreadyRemoved = false)
        {
            if(!space.DownTreeContents.ContainsKey(melveNexContentId))
                return null;
            var annotation = (MelveNexAnnotation)space.DownTreeContents[melveNexContentId];
            annotation.HasBeenRemoved = hasBeenAlreadyRemoved;
            RemoveAnnotation(annotation);
            return annotation;
        }
        
        #region Internal Functions
        internal static MelveNexAnnotation InstantiateAnnotationWithContentAndSave(MelveNexContentBase annotatedContent, AnnotationMeta meta)
        {
            var annotation = AnnotationsModule.NewAnnotation
            (annotatedContent, meta.BlockClassId, meta.OriginalBlockClassName);
            // Each stored block address becomes a block on the new annotation, in list order.
            meta.BlocksAddresses.ForEach(
                blockAddress => AnnotationsBlocksAPI.AddBlock(annotation, blockAddress)
            );
            return annotation;
        }
        #endregion

    }

}
