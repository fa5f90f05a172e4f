/*
 * Snapshots and restores versioned states of content items. CloneAndSetState deep-copies a
 * content's active state in CloneActiveState, installs the copy on the content and stamps it with
 * the new commit id. For spaces it also adds the commit to the root state's versioning list,
 * linked to the previous commit. The two Set…State methods match stored states to content by
 * MelveNexContentId and apply them, reusing the version id in each content's buffer versioning
 * data. SearchIfAnyOfSpaceCommitIdsAreInContent walks a space's commit chain backward to find the
 * nearest commit that a content's own versioning list also holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.State;
using Newtonsoft.Json;

namespace MelveNex.Modules.StateVersioning
{
    /// <summary>
    /// This module is responsible for saving a state of a content and space so that it can be restored later.
    /// </summary>

    public static class StateVersioningMain
    {
        public static BaseState CloneAndSetState(MelveNexContentBase melvenexContent, BaseState activeState,
            long commitId, BaseState rootState = null)
        {
            // The clone is taken before SetState, so the content receives a new object and later
            // changes to it do not alter activeState, the committed version.
            BaseState stateClone = CloneActiveState(activeState);

            // if melvenexcontent is a space
            if (melvenexContent is MelveNexSpace)
            {
                // Add to VersioningDataList
                rootState.VersioningDataList.Add(new VersioningData()
                {
                    VersionId = commitId,
                    BackupVersionId = rootState.ActiveVersioningData?.BackupVersionId ?? -1,
                    PreviousCommit = activeState.VersionId
                });
            }

            melvenexContent.SetState(stateClone);

            // The returned clone carries commitId, while activeState keeps its old VersionId, the
            // value recorded above as PreviousCommit.
            stateClone.VersionId = commitId;

            return stateClone;
        }

        public static BaseState CloneActiveState(BaseState activeState)
        {
            // A JSON round trip builds new objects throughout, and the switch deserializes to the
            // concrete type so the copy keeps the original's runtime type.
            var serializedStateString = JsonConvert.SerializeObject(activeState);
            BaseState clonedSerializedState;

            // Only static mesh, 3D object and space states are cloned here; every other state type
            // throws, so none of those can be committed through CloneAndSetState.
            switch (activeState)
            {
                case StaticMeshState _:
                    clonedSerializedState = JsonConvert
                        .DeserializeObject<StaticMeshState>(serializedStateString);
                    break;
                case Object3DState _:
                    clonedSerializedState = JsonConvert.DeserializeObject<Object3DState>(serializedStateString);
                    break;
                case SpaceState _:
                    clonedSerializedState = JsonConvert.DeserializeObject<SpaceState>(serializedStateString);
                    break;
                case GeoModelState _:
                    throw new NotImplementedException("GeoModelState is not implemented yet");
                case VolumeState _:
                case WellState _:
                case WellTubesState _:
                    throw new NotImplementedException();
                case AnnotationState _:
                    throw new ArgumentOutOfRangeException(nameof(activeState));
                default:
                    throw new ArgumentOutOfRangeException(nameof(activeState));
            }

            return clonedSerializedState;
        }

        /// <summary>
        /// Returns the content items that had no state with a matching MelveNexContentId; those are
        /// left unchanged.
        /// </summary>
        public static List<TContent> TryToSetAndApplyState<TContent, TState>(List<TContent> allContentToQuery, List<TState> listOfStates)
            where TContent : MelveNexContentBase
            where TState : BaseState
        {
            var notFoundStates = new List<TContent>();
            foreach (var content in allContentToQuery.ToList())
            {
                // Each content takes the first state with its MelveNexContentId; any later states
                // with the same id are ignored.
                var state = listOfStates.FirstOrDefault(x => x.MelveNexContentId == content.MelveNexContentId) as BaseState;
                if (state == null)
                {
                    notFoundStates.Add(content);
                    continue;
                }

                // The stored state's own VersionId is overwritten with the content's current
                // buffer version id before it is applied.
                state.VersionId = content.ActiveState.
                    BufferVersioningData.VersionId;
                content.SetState(state);
            }

            return notFoundStates;
        }

        /// <summary>
        /// For restoring backup states
        /// </summary>
        public static void SetAndApplyStateBackup<TContent, TState>(List<TContent> allContentToQuery, List<TState> listOfStates)
            where TContent : MelveNexContentBase
            where TState : BaseState
        {
            // This is a special case. We need to set the state from the backup files
            foreach (var state in listOfStates)
            {
                // Here the loop runs over the states instead. Each state goes to the first content
                // with its id, and content without buffer versioning data is skipped silently
                // rather than returned.
                var content = allContentToQuery.FirstOrDefault(x =>
                    x.MelveNexContentId == state.MelveNexContentId);
                if (content != null && content.ActiveState.BufferVersioningData != null)
                {
                    var versionId = content.ActiveState.BufferVersioningData.VersionId;
                    state.VersionId = versionId;
                    content.SetState(state);
                }
            }
        }

        public static int SearchIfAnyOfSpaceCommitIdsAreInContent(
            List<VersioningData> contentVersioningDataList,
            List<VersioningData> spaceVersioningDataList,
            VersioningData activeVersioningData,
            HashSet<long> visitedVersionIds = null)
        {
            // Returns an index into the content list, or -1. Example: the content list holds
            // commit 5 and the space chain is 9 → 7 → 5. Starting at 9 finds nothing, so the space
            // entry with VersionId 7 is searched next, then 5, which matches and returns its
            // index.
            int index =  contentVersioningDataList.FindIndex(item => item.VersionId == activeVersioningData.VersionId);
            if (index != -1)
            {
                return index;
            }

            if (visitedVersionIds == null)
            {
                visitedVersionIds = new HashSet<long>();
            }

            // The visited set ends the search if PreviousCommit links form a cycle, instead of
            // recursing without end.
            if (visitedVersionIds.Contains(activeVersioningData.VersionId))
            {
                return -1;
            }
            visitedVersionIds.Add(activeVersioningData.VersionId);

            
            // search by previous commit
            int index2 = spaceVersioningDataList.FindIndex(item => item.VersionId == activeVersioningData.PreviousCommit);
            // The chain ends when no space entry has the previous commit's id, so the search gives
            // -1.
            if (index2 == -1)
            {
                return -1;
            }
            VersioningData activeVersioningDataFromSpace = spaceVersioningDataList[index2];
            return SearchIfAnyOfSpaceCommitIdsAreInContent(contentVersioningDataList, spaceVersioningDataList, activeVersioningDataFromSpace, visitedVersionIds);
        }
    }
}
