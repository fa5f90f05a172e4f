/*
 * Gives UI code one static entry point that forwards account, offline, developer-tool, space,
 * annotation and input-mode requests to the classes that do the work. It also edits the last
 * selected space's coordinate reference system in two stages. Each setter writes one field of a
 * draft held in _CoordinateSystem, then TrySetCoordinateSystem copies the draft into
 * CoordinateSystem once the draft reports IsValid. Cache mode reads and writes are keyed by the
 * selected space's id.
 */
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.Content.Allocation.Annotations;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Data.GeoReferencing;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MelveNex.UI.UIActions
{
    public static class UIActionsInterface
    {

        /// <summary>
        /// Runs once, before the first access to any member of this class, so the connection watch
        /// starts only then. Every 60 frames it checks NetworkData.ServerConnectionLost, and while
        /// the flag stays set it asks for the reconnect-or-offline popup again at each check.
        /// </summary>
        static UIActionsInterface()
        {
            StaticCoroutineManager.DoEveryNFrames(() =>
            {
                if (NetworkData.ServerConnectionLost)
                    UIActionsOfflineMode.ShowReconnectOrGoOfflinePopup();
            }, 60);
        }

        #region account API
        ///<summary> Sign-up and login calls are in this class <see cref="UIActionsLogin"/> </summary>
        public static async void OpenIosSignUpSessionAndLogin()
        {
            // The method is async void, so callers get no task to await, and control returns to
            // them as soon as this call first suspends.
            await UIActionsLogin.OpenIosSignUpSessionAndLogin();
        }
        
        public static async Task StandardLoginProcedure()
        {
            await UIActionsLogin.StandardLoginProcedure();
        }

        public static async Task TryLoginWithSavedToken()
        {
            await UIActionsLogin.TryLoginWithSavedToken();
        }


        public static async Task ReadCredentialsAndLogin()
        {
            await UIActionsLogin.ReadCredentialsAndLogin();
        }

        public static async Task Login(string user, string pass)
            => await UIActionsLogin.ManualLogin(user, pass);

        public static void GoOfflineFromAnywhere()
        {
            UIActionsOfflineMode.GoOffline();
        }

        public static void EnterOfflineModeFromLoginPanel()
        {
            UIActionsOfflineMode.EnterOfflineModeFromLoginPanel();
        }
        
        public static async Task LogOut()
        {
            await UIActionsLogin.LogOut("");
        }
        
        public static async Task OpenLoginPanel()
        {
            await UIActionsLogin.OpenLoginPanel();
        }

        public static void ShowAccountDeletionFlow()
        {
            UIActionsLogin.ShowAccountDeletionFlow();
        }
        
        public static void ShowEnterLicenseFlow()
        {
            UIActionsLogin.ShowEnterLicenseFlow();
        }

        public static void ShowChangeUserDataFlow()
            => UIActionsLogin.ShowChangeUserDataFlow();

        #endregion

        public static void ShowDebugLog()
        {
            DevToolsAPI.ShowDebugLog();
        }

        public static void ToggleConsole()
        {
            DevToolsAPI.ToggleConsole();
        }
        /// <summary>
        /// Puts the world input in the given control mode, e.g. to switch sketching on and off.
        /// </summary>
        internal static void SetWorldControlMode(InputControls.ControlMode controlMode)
        {
            InputControls.ControlModes.SetControlMode(controlMode);
        }

        #region Space Manipulation

        public static void UnloadSelectedSpace()
        {
            UIActionsWorkspace.UnloadSelectedSpace();
        }

        /// <summary>
        /// Both UnloadSpace overloads end in the same call; this one only reads the space's
        /// MetaData and passes the same false flag.
        /// </summary>
        public static async Task UnloadSpace(MelveNexSpace space)
        {
            await UIActionsWorkspace.UnloadSpace(space.MetaData, false);
        }

        public static async Task UnloadSpace(SpaceMetaData spaceMeta)
        {
            await UIActionsWorkspace.UnloadSpace(spaceMeta, false);
        }

        /// <summary>
        /// By default the space is shown, selected and zoomed to, with no parent space.
        /// </summary>
        public static async Task<MelveNexSpace> LoadSpace(SpaceMetaData spaceMetaData, MelveNexSpace parentSpace = null, bool hide = false,
            bool select = true, bool zoom = true)
        {
            try
            {
                return await UIActionsWorkspace.LoadSpace(spaceMetaData, parentSpace, hide, select, zoom);
            }
            catch (System.Exception e)
            {
                // The exception is logged here and rethrown with a bare throw, so the caller still
                // sees the failure with its original stack trace.
                Debug.LogException(e);
                throw;
            }
        }

        #endregion

        #region Annotation Block Manipulation

        public static async Task<BaseBlock> AddNEWBlockToLastSelectedAnnotation(BlockType blockType)
            => await AnnotationsBlocksAPI.AddNewBlockToLastSelectedAnnotation(blockType);

        public static void SetupAnnotationUI(MelveNexAnnotation annotation) => UIActionsAnnotationsProbes.SetupAnnotationUI(annotation);

        public static void SetupProbeUI(MelveNexProbe probe) => UIActionsAnnotationsProbes.SetupProbeUI(probe);

        public static void SetupUIToolkitForBlock(BaseBlock block) => UIActionsAnnotationsProbes.SetupUIToolkitForBlock(block);

        #endregion
        
        public static CacheMode GetProjectCacheControlMode()
        {
            // Reads the cache mode stored for the selected space's id; with no selected space it
            // reports NoCache.
            if(GlobalSelector.SelectedSpaceMeta is not null)
                    return DeviceData.GetProjectCacheControlMode(GlobalSelector.SelectedSpaceMeta.SpaceId);
            
            return CacheMode.NoCache;
        }
        public static void SetProjectCacheControlMode(CacheMode mode)
        {
            // With no selected space the call does nothing and no mode is stored. The value is
            // written through LocalCache, while the getter reads it back through DeviceData.
            if (GlobalSelector.SelectedSpaceMeta is null) return;
            Core.MelveNexRoutines.LocalCache.SetProjectCacheControlMode(GlobalSelector.SelectedSpaceMeta.SpaceId, mode);
        }
        
        public static void TrySetCoordinateSystem()
        {
            // Returns without a change when no draft exists or the draft is not valid. On success
            // CoordinateSystem gets a new object with the draft's four fields copied, so later
            // draft edits leave it untouched until the next successful call. For example, calling
            // SetDatum, SetProjection, SetZone and SetHemisphere in turn makes four attempts; each
            // attempt where IsValid holds replaces CoordinateSystem, and the last carries all four
            // values.
            var _CoordinateSystem = GlobalSelector.LastSelectedSpace._CoordinateSystem;
            if (_CoordinateSystem == null)
                return;
            
            if(_CoordinateSystem.IsValid)
            {
                GlobalSelector.LastSelectedSpace.CoordinateSystem = new CoordinateReferenceSystem
                {
                    datum = _CoordinateSystem.datum,
                    projection = _CoordinateSystem.projection,
                    Zone = _CoordinateSystem.Zone,
                    Hemisphere = _CoordinateSystem.Hemisphere
                };
                Debug.Log("coordinate System set");
            }
        }
        public static void SetDatum(CoordinateReferenceSystem.Datum datum)
        {
            if (GlobalSelector.LastSelectedSpace == null) return;
            // A missing draft is created empty, so the first setter called for a space starts it
            // and later setters add to the same object.
            if (GlobalSelector.LastSelectedSpace._CoordinateSystem == null)
                GlobalSelector.LastSelectedSpace._CoordinateSystem = new CoordinateReferenceSystem();
            GlobalSelector.LastSelectedSpace._CoordinateSystem.datum= datum;
            TrySetCoordinateSystem();
        }
        public static void SetProjection(CoordinateReferenceSystem.Projection projection)
        {
            if (GlobalSelector.LastSelectedSpace == null) return;
            // Same pattern as SetDatum: create the draft if needed, write one field, then try to
            // commit.
            if (GlobalSelector.LastSelectedSpace._CoordinateSystem == null)
                GlobalSelector.LastSelectedSpace._CoordinateSystem = new CoordinateReferenceSystem();

            GlobalSelector.LastSelectedSpace._CoordinateSystem.projection = projection;
            TrySetCoordinateSystem();
        }
        public static void SetZone(int zone)
        {
            
            if (GlobalSelector.LastSelectedSpace == null) return;
            if (GlobalSelector.LastSelectedSpace._CoordinateSystem == null)
                GlobalSelector.LastSelectedSpace._CoordinateSystem= new CoordinateReferenceSystem();

            GlobalSelector.LastSelectedSpace._CoordinateSystem.Zone = zone;
            TrySetCoordinateSystem();
        }

        public static void SetHemisphere(char hemisphere)
        {
            if (GlobalSelector.LastSelectedSpace == null) return;
            // The hemisphere char is stored as given; whether it is accepted is left to IsValid.
            if (GlobalSelector.LastSelectedSpace._CoordinateSystem == null)
                GlobalSelector.LastSelectedSpace._CoordinateSystem = new CoordinateReferenceSystem();

            GlobalSelector.LastSelectedSpace._CoordinateSystem.Hemisphere = hemisphere;
            TrySetCoordinateSystem();
            
        }
        
        /// <summary>
        /// Lets callers that need a void-returning method start LogOut without awaiting it.
        /// </summary>
        public static async void LogOutVoid()
                       => await LogOut();
    }
}
