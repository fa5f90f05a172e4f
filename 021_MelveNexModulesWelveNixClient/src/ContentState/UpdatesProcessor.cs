using System;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.ContentState
{
    public static class UpdatesProcessor
    {

        public static Action<MelveNexAnnotation, string, string> AddBlock;
        public static Action<AnnotationBaseBlock> RemoveBlock;
        public static Action<AnnotationBaseBlock> LoadBlock;

        public static Func<MelveNexContentBase, MelveNexAnnotation> NewAnnotation;

        /// <summary>
        /// Applies one remote update to the local space; content updates re-read the full state
        /// from the server, annotation updates add, load or remove a block.
        /// </summary>
        internal static async Task ProcessUpdate(MelveNexSpace rootSpace, Update update)
        {
            //Update this upadate as processed, to avoid being processed again
            update.updateIsProcessed = true;

            // Text, comment and info updates are only marked processed; unknown types throw after
            // the flag is already set.
            switch (update.SubjectContentType)
            {
                ////For General Content
                case UpdatesContentType.Content:
                case UpdatesContentType.State: // every state change is made as a State update (UpdatesFactory)

                    var hasherToContent =
                        new FireAndForgetDataHasher(update.SubjectWelveNixResourceId,
                            rootSpace.SpaceId);

                    //All in the content updates will me defined as done by current client
                    var melveNexContent = LookForContentInSpaceDict(hasherToContent, rootSpace);

                    //Only content that was found is pulled
                    if (melveNexContent != null)
                        await PullAndApplyState(melveNexContent);

                    break;

                ////For Annotations
                case UpdatesContentType.Annotation:
                case UpdatesContentType.AnnotationBlock: // block updates (UpdatesFactory): add, delete, modify

                    var parentId = update.SubjectParentId;
                    var id = update.SubjectId;

                    // Uses the parent space's tree dictionary, so an unknown parent id throws
                    // instead of skipping the update.
                    var parentContent = rootSpace.ParentSpace.DownTreeContents[parentId];

                    // Creates the annotation when the content has none yet; NewAnnotation must be
                    // assigned before annotation updates arrive.
                    var annotation = parentContent.LinkedAnnotation ?? NewAnnotation(parentContent);

                    //All in the content updates will me defined as done by current client
                    switch (update.ActionType)
                    {
                        case ActionType.Load:
                        case ActionType.Modify: // a modified block is loaded again from the server

                            // Throws if the block id is not in the annotation.
                            var block = annotation.DictionaryBlocks[id];
                            LoadBlock?.Invoke(block);

                            break;

                        case ActionType.Add:
                            var name = update.SubjectName;

                            AddBlock?.Invoke(annotation, id, name);

                            break;

                        case ActionType.Remove:
                            var removedBlock = annotation.DictionaryBlocks[id];
                            RemoveBlock?.Invoke(removedBlock);

                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;


                case UpdatesContentType.Text:
                case UpdatesContentType.Comment:
                case UpdatesContentType.Info:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Looks for the Ids in the Dictionaries 
        /// </summary>
        private static MelveNexContentBase LookForContentInSpaceDict(DataHasher localDataHasher,
            MelveNexSpace space)
        {
            // Lookups go through the parent space's dictionary; a missing id is logged and returns
            // null so the update is skipped.
            var downcContentsDict = space.ParentSpace.Contents.DownTreeContentDictionary;
            if (downcContentsDict.ContainsKey(localDataHasher.Id))
                return downcContentsDict[localDataHasher.Id];

            Debug.LogWarning($"State id: {localDataHasher.Id} " +
                             $"({localDataHasher.SpaceId}, " +
                             $"{localDataHasher.DataContainerId}, " +
                             $"{localDataHasher.MelveNexContentId}) " +
                             $"is not found in the DownTreeContent dictionary.");

            return null;
        }
        
        /// <summary>
        /// Reads the server state that matches the content's type and applies it as the content's
        /// state and its root (stored under the content's id, where its changes are written).
        /// </summary>
        private static async Task PullAndApplyState(MelveNexContentBase melveNexContent)
        {
            switch (melveNexContent)
            {
                //// Content States:

                case MelveNexSpace space:
                    space.SetState(await
                            WelveNixClientInterface.ReadContentState<SpaceState>(space.MelveNexContentId, space.SpaceId),
                        true);
                    break;
                case MelveNexStaticMeshData staticMesh:
                    staticMesh.SetState(await
                            WelveNixClientInterface.ReadContentState<StaticMeshState>(staticMesh.MelveNexContentId,
                                staticMesh.SpaceId),
                            true);
                    break;

                case MelveNexGeoModel geoModel:
                    geoModel.SetState(await
                            WelveNixClientInterface.ReadContentState<GeoModelState>(geoModel.MelveNexContentId, geoModel.SpaceId),
                        true);
                    break;
                
                case MelveNexObject3D object3D:
                    object3D.SetState(await WelveNixClientInterface.ReadContentState<Object3DState>(object3D.MelveNexContentId, object3D.SpaceId), true);
                    break;

                // Volume and well updates are not supported and throw; well tubes are ignored.
                case MelveNexVolume _:
                    throw new NotSupportedException();
                //Plan to add updates to well
                case MelveNexWell _:
                    throw new NotSupportedException();
                case MelveNexWellTubes _:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
