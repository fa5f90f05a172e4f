/*
 * Creates a generic 3D object in the last selected space, gives it a random animal name and the
 * requested type, refreshes the explorer list and then saves it to the cloud. The save first
 * checks the ObjectContribution mod. It then registers the object's address in the space metadata
 * and posts that metadata. Finally it records a create update on the object's state. While this
 * runs, a loading token in the user log shows progress.
 */
using System.Threading.Tasks;
using MelveNex.API.App.Routines.Mods;
using MelveNex.Core.Data;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.GlobalAppState;
using RandomNameGenerator = MelveNex.Core.PrimalRoutines.Random;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.Objects3D;
using MelveNex.Modules.UIToolkitMelveNex;
using UnityEngine;
using Object = UnityEngine.Object;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.API.Content.Allocation
{
    public static class Object3DAPI
    {
        internal static MelveNexObject3D AddNewObject3DAndGUIAndSaveInServer(Object3DType object3DType)
        {
            var lastSelectedSpace = GlobalSelector.LastSelectedSpace;
            // When no space is selected nothing is created and callers get null.
            if (lastSelectedSpace == null) return null;
            MelveNexObject3D melveNexObject3D = Objects3DInterface.NewGenericObject3D(lastSelectedSpace, null); 
            melveNexObject3D.Name = RandomNameGenerator.GetRandomAnimalName();
            melveNexObject3D.Object3DState._object3DType = object3DType;
            
            UIToolkitInterface.RefreshExplorerProjectContentListView(lastSelectedSpace, MelveNexContentType.Object3D);
            // SaveObject3D is not awaited, so the object is returned while the save is still
            // running.
            SaveObject3D(lastSelectedSpace.MetaData, melveNexObject3D);

            return melveNexObject3D;
        }

        private static async Task SaveObject3D(SpaceMetaData projectMeta, MelveNexObject3D melveNexObject3D)
        {
            // The token is completed in the finally block, so the loading message closes on
            // success, on the permission failure and on any other exception.
            var loadingToken = new LoadingToken("Saving 3d content in cloud...", true);
            GlobalAppState.UserLog.AddMessage(loadingToken);
            try
            {
                // Without the ObjectContribution mod, the exception is logged and recorded as a
                // space issue, then thrown into the catch below. As a result the address is never
                // added and nothing is posted.
                if (!ModsAPI.ModsAreApplied(WelveNixMods.ObjectContribution))
                {
                    var noPermissionException = new System.Exception("Space Contribution Mod is not applied. Will not save new Page3D.");
                    Debug.LogException(noPermissionException);
                    GlobalAppState.SpaceIssues.Add(new AppIssue("Page3D created without permission. Skipping syncing.",
                        IssueSeverity.Message));
                    throw noPermissionException;
                }

                // The address is added to the local metadata before posting, so the posted
                // metadata lists the object as object_3d/ followed by its resource id.
                projectMeta.Addresses.DataAddresses.Add("object_3d/" + melveNexObject3D.WelveNixResourceId);
                await WelveNixClientInterface.PostProjectMetaData(projectMeta, WelveNixMods.ObjectContribution);
                // The update records a Create action with the content id and name. It is placed in
                // the state's update buffer before the transforms are copied and the base state is
                // applied.
                var newUpdate = Update.CreateUpdateForState(UpdatesContentType.MelveNexContent, ActionType.Create,
                    melveNexObject3D.MelveNexContentId, "Content", null, null, melveNexObject3D.Name);
                melveNexObject3D.Object3DState.TrySetUpdateBuffer(newUpdate);
                melveNexObject3D.Object3DState.UnityTransformsToSerializableObject();
                melveNexObject3D.Object3DState.ApplyBaseState();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
            await loadingToken.Complete();
            }
        }
    }
}
