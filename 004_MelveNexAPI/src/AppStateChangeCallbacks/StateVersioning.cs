/*
 * Commits and checks out version snapshots of content states and syncs them with the server. A
 * commit clones each content's active state under a commit ID in Unix seconds. A space commit
 * gives its plain content and then the space itself the same ID, and only the space's commit is
 * queued for upload. Checkout turns a version index into VersioningData, then handles the space,
 * its static meshes and its 3D objects in that order. Version -1 restores root states; any other
 * version queries the server by version ID, and content without a match falls back to a backup
 * version or a fresh clone. _privateIdx and _privateSpace remember the last checkout so that a
 * repeat returns at once, and a commit clears that memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.Content.Server.State;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.StateVersioning;
using UnityEngine;

namespace MelveNex.API.AppStateChangeCallbacks
{
    public static class StateVersioning
    {
        /// <summary>
        /// A selected space commits as a whole. Any other content commits alone without server
        /// sync, and -1 asks for a new commit ID.
        /// </summary>
        public static void CommitStateVersioning()
        {
            if (GlobalSelector.SelectedContent is MelveNexSpace space)
                CommitStateVersioningSpace(space);
            else
                CommitStateVersioning(GlobalSelector.SelectedContent, false, -1);
        }

        public static void CommitStateVersioningSpace(MelveNexSpace melvenexSpace)
        {
            List<MelveNexContentBase> contentList = melvenexSpace.Contents.Dictionary.Values.ToList();

            long commitID = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            
            foreach (var melvenexContent in contentList)
            {
                // Nested spaces, geo models and annotations are left out of a space commit.
                if (!(melvenexContent is MelveNexSpace) 
                    && !(melvenexContent is Core.Data.MelveNexContent.GeoModelling.MelveNexGeoModel)
                    && !(melvenexContent is MelveNexAnnotation))
                {
                    CommitStateVersioning(melvenexContent, false, commitID);
                }
            }
            // The space is committed last with the shared ID and is the only one sent to the
            // server.
            CommitStateVersioning(melvenexSpace, true, commitID);
        }
        
        public static void CommitStateVersioning(MelveNexContentBase melvenexContent, bool syncToServer,
            long commitId = -1)
        {
            BaseState rootState = melvenexContent.RootState;
            BaseState activeState = melvenexContent.ActiveState;
            // -1 means no shared ID was given, so the current Unix time in seconds becomes the
            // commit ID.
            if (commitId == -1)
            {
                commitId = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
            
            BaseState clonedState = StateVersioningMain.CloneAndSetState(melvenexContent, activeState, commitId, rootState);
            // The active state has just changed, so the checkout guard is cleared; otherwise
            // checking out the same version again would be skipped.
            _privateIdx = int.MinValue;
            
            if (syncToServer)
            {
                // The commit update is buffered on the root state, and the root state is queued
                // for the pusher.
                rootState.TrySetUpdateBuffer(UpdatesFactory.CreateUpdateForStateCommit(clonedState));
                StateANDBlocksPusherManager.AddToQueue(rootState);
            }
            
            BaseState.versionStateGUIIsDirty = true;
        }

        private static int _privateIdx = int.MinValue;
        private static MelveNexSpace _privateSpace;
        
        public static async Task CheckoutStateVersioning(int versionIdx, MelveNexSpace space = null)
        {
            // -2 does nothing; -1 means the root state; any other value indexes the space root
            // state's VersioningDataList. When no space is given, the selected content's space is
            // used.
            if (versionIdx == -2) return;
            space ??= GlobalSelector.SelectedContent.Space;

            await CheckoutStateVersioning(space, GrabVersioningData(space, versionIdx));
        }

        public static async Task CheckoutStateVersioning(MelveNexSpace space, VersioningData versioningData)
        {
            // The index is recomputed by matching VersionId in the space's list, with -1 for the
            // root version.
            int versionIdx = GrabVersionIdx(space, versioningData);
            // Checking out the version that is already active returns at once. This guard is
            // kept for the last checked-out space only.
            if (space == _privateSpace && versionIdx == _privateIdx) return;
            _privateIdx = versionIdx;
            _privateSpace = space;
            
            try
            {
                // The space comes first, and then its static meshes and 3D objects, which get the
                // space root state for their backup search.
                await CheckOutVersion<MelveNexSpace, SpaceState>(new List<MelveNexSpace>{space}, versioningData);
                await CheckOutVersion<MelveNexStaticMeshData, StaticMeshState>(space.Contents.StaticMeshes, versioningData, space.RootState);
                await CheckOutVersion<MelveNexObject3D, Object3DState>(space.Contents.Objects3D, versioningData, space.RootState);
            }
            catch
            {
                // The guard is cleared on failure so that the same checkout can be tried again.
                _privateIdx = int.MinValue;
                throw;
            }
        }

        public static async Task CheckoutStateVersion<TContent, TState>(
            List<TContent> contentBase, 
            int versionIdx)
            where TContent : MelveNexContentBase
            where TState : BaseState
        {
            // The version index is read against the first item's root-state list.
            VersioningData versioningData = GrabVersioningData(contentBase.FirstOrDefault(), versionIdx);
            await CheckOutVersion<TContent, TState>(
                contentBase,
                versioningData);
        }
        
        private static VersioningData GrabVersioningData(MelveNexContentBase contentBase, int versionIdx)
        {
            VersioningData versioningData;
            // -1 stands for the root state and has neither a version nor a backup.
            if (versionIdx == -1)
            {
                versioningData = new VersioningData
                {
                    VersionId     = -1,
                    BackupVersionId = -1
                };
            }
            else
            {
                versioningData = contentBase.RootState.VersioningDataList[versionIdx];
            }

            return versioningData;
        }

        private static int GrabVersionIdx(MelveNexContentBase contentBase, VersioningData versioningData)
        {
            int versionIdx;
            if (versioningData.VersionId == -1)
            {
                versionIdx = -1;
            }
            else
            {
                versionIdx = contentBase.RootState.VersioningDataList.FindIndex(x => x.VersionId == versioningData.VersionId);
            }

            return versionIdx;
        }
        
        private static async Task CheckOutVersion<TContent, TState>(
            List<TContent> contentBase,
            VersioningData versioningData,
            BaseState rootSpaceState = null) 
            where TContent : MelveNexContentBase
            where TState : BaseState
        {
            // Version -1 sets every item back to its root state without any server call.
            if (versioningData.VersionId == -1)
            {
                foreach (TContent melvenexContent in contentBase.ToList())
                {
                    melvenexContent.SetState(melvenexContent.RootState, false);
                }
            }
            else
            {
                await LookForStateInServer<TContent, TState>(contentBase, versioningData, rootSpaceState);
            }
            
            BaseState.versionStateGUIIsDirty = true;
        }
        
        private static async Task LookForStateInServer<TContent, TState>(
            List<TContent> contentToQuery,
            VersioningData spaceVersioningData,
            BaseState rootSpaceState) 
            where TContent : MelveNexContentBase
            where TState : BaseState
        {
            string spaceId=null;
            foreach (TContent x in contentToQuery) // This sets the versionIds of all outdated blocks/objects in the space, even before they are added in the scene
            { 
                // BackupVersionId -2 marks that no backup has been chosen yet. The backup lookups
                // below overwrite it for content the first query misses.
                x.ActiveState.BufferVersioningData = new VersioningData{VersionId = spaceVersioningData.VersionId, BackupVersionId = -2};
                // Every item must share the first item's space, and the resulting spaceId is
                // passed to the server query.
                if(spaceId != null && spaceId != x.SpaceId) throw new Exception("All content must be in the same space");
                spaceId = x.SpaceId;
            }

            // An empty list stops here, since the loop above had nothing to mark.
            if (contentToQuery.Count == 0) return;
            BaseState state = contentToQuery.First().BaseState;
            string stateType;
            // The query's state type comes from the first item's state class, and SpaceState is
            // queried as ProjectState.
            switch (state)
            {
                case StaticMeshState:
                    stateType = "StaticMeshState";
                    break;
                case SpaceState:
                    stateType = "ProjectState";
                    break;
                case Object3DState:
                    stateType = "Object3DState";
                    break;
                default:
                    throw new NotImplementedException("This state type is not supported yet");
            }      
            
            List<TContent> ungrabbedContent = new List<TContent>();

            if (contentToQuery.Count > 0)
            {
                // One query fetches every state of this type with the requested version ID.
                // TryToSetAndApplyState returns the items for which it found no state.
                List<TState> newStates = await PullStateFromServer<TState>(spaceId, spaceVersioningData.VersionId, stateType);
                ungrabbedContent = StateVersioningMain.TryToSetAndApplyState(contentToQuery, newStates);
            }

            // Spaces fall back to the backup ID held in the version's own data, while meshes and
            // objects search their history against the space root state, which must therefore be
            // present.
            if (stateType == "ProjectState")
            {
                await LookForBackupStateInServerForIndividualContent<TContent, TState>(spaceVersioningData, spaceId, ungrabbedContent, stateType);
            }
            else
            {
                if (rootSpaceState == null)
                    throw new Exception("Root space state is null");
                await LookForBackupStateInServerForSpaces<TContent, TState>(rootSpaceState, spaceVersioningData, spaceId, ungrabbedContent, stateType);
            }
        }
        
        private static async Task LookForBackupStateInServerForSpaces<TContent, TState>(BaseState rootSpaceState, VersioningData spaceVersioningData, string spaceId, List<TContent> contentMissingState, string stateType) 
            where TContent : MelveNexContentBase
            where TState : BaseState
        {
            
            List<string> backupStateIdsToQuery = new List<string>();
            List<long> backupVersionIdsToQuery = new List<long>();
            foreach (var contentBase in contentMissingState)
            {
                // When the requested version is -1, content is cloned directly without any search.
                bool spaceIsSpaced = spaceVersioningData.VersionId == -1;
                long yourVersionId = spaceVersioningData.VersionId;
                int counterZero = -1;
                // The search gives an index into the content's own root versioning list of a
                // commit it shares with the space, or -1 if there is none. The assignment inside
                // the condition keeps that index for the lookup below.
                if (spaceIsSpaced || 
                    (counterZero = StateVersioningMain.SearchIfAnyOfSpaceCommitIdsAreInContent(
                        contentBase.RootState.VersioningDataList,
                        rootSpaceState.VersioningDataList,
                        rootSpaceState.ActiveVersioningData,
                        null)) == -1)
                { //No commit ids are in the content history, that means the space is not in the history of content. the content needs to be spaced.
                    // Without a shared commit, the content gets a clone of its root's active
                    // state, stamped with the requested version ID, and no server query is made.
                    BaseState newState = StateVersioningMain.CloneActiveState(contentBase.RootState);
                    contentBase.SetState(newState, false);
                    newState.VersionId = yourVersionId;
                    continue;
                }
                
                // The content's own commit at the found index becomes the backup version to fetch.
                long yourBackupVersionId =  
                    contentBase.RootState.VersioningDataList[counterZero].VersionId;

                // The buffer records both the requested version and the backup, while the active
                // state's VersionId is switched to the backup.
                contentBase.ActiveState.BufferVersioningData = new VersioningData{VersionId = yourVersionId, BackupVersionId = yourBackupVersionId};
                contentBase.ActiveState.VersionId = yourBackupVersionId;
                backupStateIdsToQuery.Add(contentBase.ActiveState.ChildStateId);
                backupVersionIdsToQuery.Add(yourBackupVersionId);
            }

            if (backupStateIdsToQuery.Count > 0)
            {
                // More than 20 IDs only trigger a warning; all of them still go into one request.
                if (backupStateIdsToQuery.Count > 20)
                {
                    Debug.LogWarning("There are a lot of states to query.");
                }
                // All backup version IDs go into one IN query; for example, IDs 5 and 9 give
                // version_id IN (5,9).
                List<TState> backupStates = await PullStateFromServer<TState>(spaceId, backupVersionIdsToQuery, stateType);
                StateVersioningMain.SetAndApplyStateBackup(contentMissingState, backupStates);
            }
            
        }

        private static async Task<List<TState>> PullStateFromServer<TState>(string spaceId, long yourVersionId, string stateType) where TState : BaseState
        {
            // The numeric version ID and the fixed type name are written into the query text, and
            // spaceId is passed as a separate argument.
            return await WelveNixClientInterface.GeneralQuery<TState>($@"SELECT * FROM c WHERE c.version_id = {yourVersionId} AND c.state_type = ""{stateType}""", spaceId);
        }
        
        private static async Task<List<TState>> PullStateFromServer<TState>(string spaceId, List<long> yourVersionId, string stateType) where TState : BaseState
        {
            return await WelveNixClientInterface.GeneralQuery<TState>(@"SELECT * FROM c WHERE c.version_id IN (" + string.Join(",", yourVersionId) + @") AND c.state_type = """ + stateType + @"""", spaceId);
        }

        private static async Task LookForBackupStateInServerForIndividualContent<TContent, TState>(VersioningData versioningData, string spaceId, List<TContent> contentMissingState, string stateType) 
            where TContent : MelveNexContentBase
            where TState : BaseState
        {
            List<string> backupStateIdsToQuery = new List<string>();
            List<long> backupVersionIdsToQuery = new List<long>();
            foreach (var contentBase in contentMissingState)
            {
                long yourVersionId = versioningData.VersionId;
                long yourBackupVersionId = versioningData.BackupVersionId;
                // Every missing item uses the same backup ID from the space version's data. A
                // value of -1 means there is no backup, so the item gets a clone instead.
                if (yourBackupVersionId == -1)
                {
                    BaseState newState = StateVersioningMain.CloneActiveState(contentBase.RootState);
                    contentBase.SetState(newState, false);
                    newState.VersionId = yourVersionId;
                    continue;
                }
                contentBase.ActiveState.BufferVersioningData = new VersioningData{VersionId = yourVersionId, BackupVersionId = yourBackupVersionId};
                contentBase.ActiveState.VersionId = yourBackupVersionId;
                backupStateIdsToQuery.Add(contentBase.ActiveState.ChildStateId);
                backupVersionIdsToQuery.Add(yourBackupVersionId);
            }

            if (backupStateIdsToQuery.Count > 0)
            {
                if (backupStateIdsToQuery.Count > 20)
                {
                    Debug.LogWarning("There are a lot of states to query.");
                }
                List<TState> backupStates = await PullStateFromServer<TState>(spaceId, backupVersionIdsToQuery, stateType);
                StateVersioningMain.SetAndApplyStateBackup(contentMissingState, backupStates);
            }
        }
    }
}
