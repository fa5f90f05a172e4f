using System;
using System.Threading.Tasks;
using MelveNex.API;
using MelveNex.API.Content.Server.State;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.PrimalAppState;
using MelveNex.UI;
using MelveNex.UI.Callbacks.Screen.Static.Dropdowns;
using MelveNex.UI.Settings;
using MelveNex.UI.UIActions;
using Plugins.DissonanceVoice;
using Plugins.leDeepLinking.API;
using UnityEngine;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    /// <summary>
    /// The program's start, on the "MelveNex" GameObject: Unity calls Awake, Start and Update, and
    /// each runs the setup phase of every part in order.
    /// </summary>
    public class UIToolkitManager : MonoBehaviour
    {
        /// <summary>The platform this player is built for, a build setting of the scene (desktop unless set).</summary>
        [SerializeField]
        private Platform platform = Platform.Desktop;

        private bool _firstFrameDone;

        private void Awake()
        {
            // The start is the only place that sets the platform: the one the scene was built for.
            AppConfig.Platform = platform;
            // Opening and closing of elements waits while the views are built and looked up.
            MelveNexInitState.InitPhase = InitPhase.WaitingForUIToBeInitialized;

            // The documents are registered first: CoreRoutinesSetup.Awake writes the cached user
            // into UIToolkitElements.LoginUser, whose queries search the registered roots once.
            UIToolkitElementsInitializer.Setup();
            CoreRoutinesSetup.Awake();
            APISetup.Awake();
            StateAPISetup.Awake();
            UISetup.Awake();
            // The settings button's menu sits with the other screen dropdowns set up just above.
            SettingsDropdown.Setup();
            RegisterDissonanceVoiceFunctions.Register();
            SettingsUISetup.Awake();
            MelveNexInitState.InitPhase = InitPhase.Awake;
        }

        private void Start()
        {
            MelveNexInitState.InitPhase = InitPhase.Start;
            APISetup.Start();
            UISetup.Start();
            // Deep links run the actions that UISetup.Awake registered.
            DeepLinking.Start();
        }

        private async void Update()
        {
            if (_firstFrameDone) return;
            _firstFrameDone = true;
            // An exception is logged as Unity logs those of its messages; nothing would observe it
            // in this async method otherwise.
            try
            {
                MelveNexInitState.InitPhase = InitPhase.FirstFrame;
                APISetup.FirstFrame();
                // Registers on the gizmo that APISetup.FirstFrame has just set up.
                StateAPISetup.FirstFrame();
                UISetup.FirstFrame();
                Task settingsLoaded = SettingsUISetup.FirstFrame();
                MelveNexInitState.InitPhase = InitPhase.AfterFirstFrame;
                // Signing in with a saved token reads the "remember me" setting, so it waits for
                // the saved settings; without one it opens the login panel. It goes through
                // UIActionsInterface as the program's callers do: its first use starts the reconnect check.
                await settingsLoaded;
                await UIActionsInterface.StandardLoginProcedure();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
