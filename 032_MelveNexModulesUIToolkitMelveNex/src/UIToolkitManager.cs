using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.PrimalAppState;
using UnityEngine;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    /// <summary>
    /// The program's start, on the "MelveNex" GameObject: Unity calls Awake, Start and Update, and
    /// each runs the setup phase of every part in order. A part's calls join here as it comes into
    /// the build.
    /// </summary>
    public class UIToolkitManager : MonoBehaviour
    {
        private bool _firstFrameDone;

        private void Awake()
        {
            // The start is the only place that sets the platform: this player is a desktop build.
            AppConfig.Platform = Platform.Desktop;
            // Opening and closing of elements waits while the views are built and looked up.
            MelveNexInitState.InitPhase = InitPhase.WaitingForUIToBeInitialized;

            // The documents are registered first: CoreRoutinesSetup.Awake writes the cached user
            // into UIToolkitElements.LoginUser, whose queries search the registered roots once.
            UIToolkitElementsInitializer.Setup();
            CoreRoutinesSetup.Awake();
            // Then, as their parts join the build: APISetup.Awake, UISetup.Awake,
            // SettingsUISetup.Awake.
            MelveNexInitState.InitPhase = InitPhase.Awake;
        }

        private void Start()
        {
            MelveNexInitState.InitPhase = InitPhase.Start;
            // Then, as their parts join the build: APISetup.Start, UISetup.Start.
        }

        private void Update()
        {
            if (_firstFrameDone) return;
            _firstFrameDone = true;
            MelveNexInitState.InitPhase = InitPhase.FirstFrame;
            // Then, as their parts join the build: APISetup.FirstFrame, UISetup.FirstFrame,
            // SettingsUISetup.FirstFrame.
            MelveNexInitState.InitPhase = InitPhase.AfterFirstFrame;
        }
    }
}
