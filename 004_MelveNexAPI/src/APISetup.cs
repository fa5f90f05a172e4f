using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.DevTools;
using MelveNex.Modules.GuestViewer;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.RuntimeLevelDesign;
using MelveNex.Modules.SpacesHelper;
using UnityEngine;

namespace MelveNex.API
{
    /// <summary>
    /// Startup hooks for the app, called at Awake, Start and on the first frame.
    /// </summary>
    public static class APISetup
    {
        public static void Awake()
        {
            try
            {
                WelveNixClientInterface.Setup();

                Content.Allocation.Probes.Awake();

                //making sure that the splash video is off from startup until needed
                GameObject splash = GameObject.Find("MelvenexVideo");
                // If no object named "MelvenexVideo" is in the scene, this step does nothing.
                if (splash != null)
                {
                    if (splash.gameObject.activeSelf)
                        splash.gameObject.SetActive(false);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError($"MelveNex SetUp failed: {e}");
                // The error is logged and then rethrown, so a failure in the block above also
                // stops the plugin and guest viewer setup below.
                throw;
            }

            Plugins.elleLin.API.APISetup.Awake();
            
            GuestViewerInterface.Setup();
        }

        public static void Start()
        {
            // Assigned first, so the hook is in place before the state and blocks setup below
            // runs.
            Content.Allocation.ProjectContentLoading.LoadBlocksAction = Content.Allocation.Annotations.AnnotationsAPI.LoadBlocks;
            
            DevToolsInterface.Start();

            //asynch load of the settings
            AppStateChangeCallbacks.OnValueChangeCallbacks.StartSetup();

            //The state sets the stage for the blocks content, so it has to be loaded before the content blocks and after settings
            Content.Server.State.StateAndBlocksAPISetup.Start();
            
            Plugins.elleLin.API.APISetup.Start();
        }
        
        public static void FirstFrame()
        {
            RuntimeLevelDesignModule.APIFirstFrameSetup(MelveNexHierarchy.UserSpace);
            API.App.Routines.TransformGizmoAPI.APIFirstFrameSetup();
            Content.Server.State.StateAndBlocksAPISetup.FirstFrame();
            // Space thumbnails are taken from the images manager once the first frame has run.
            SpacesHelperInterface.GrabTexture = Content.Server.ImagesManager.ImagesManager.GetSpaceThumbnail;
            FixInitialCameraPosition();
            Content.Allocation.GeoModelingAPI.FirstFrameSetup();
        }
        
        private static void FixInitialCameraPosition()
        {
            // Only the desktop camera is moved to the configured starting pose. Other platforms
            // keep the pose from the scene.
            if (AppConfig.Platform == Platform.Desktop)
            {
                MelveNexScene.MainCamera.transform.SetPositionAndRotation(
                    Core.Data.Settings.CameraSettings.DesktopInitialCameraPosition,
                    Quaternion.Euler(Core.Data.Settings.CameraSettings.DesktopInitialCameraEulerAngles));
            }
        }
    }
}
