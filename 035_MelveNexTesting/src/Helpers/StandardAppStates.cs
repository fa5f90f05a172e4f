using MelveNex.Core.Data;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.API.App.Routines;
using Reqs3 = MelveNex.Testing.TestActions.TestActionsInterface;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.UI.Settings;
using UnityEngine;

namespace MelveNex.Testing.Helpers
{
    public enum StandardAppStartState
    {
        FullTestStart
    }

    public enum StandardAppEndState
    {
        FullTestEnd
    }

    /// <summary>
    /// Prepares and tears down the app state shared by all tests.
    /// </summary>
    public static class StandardAppStates
    {
        private const int FramesToWaitAfterResolutionChange = 10;

        /// <summary>
        /// Sets appropriate values at runtime for app settings intended to be used as their defaults for tests.
        /// </summary>
        private static void OverrideDefaultSettings()
        {
            // To check collab features it will not be directly tested, but used as preconditions.
            AppSettings.Collab.AutoCollab.Value = false;
            // Pop-ups and tooltips are turned off because they could cover elements and alter
            // screenshots.
            AppSettings.GUIContent.ShowPopUpRestoreSession.Value = false;
            AppSettings.GUIContent.ShowPopUpWelcome.Value = false;
            AppSettings.GUIContent.ShowTooltips.Value = false;
            AppSettings.VisualTheme.ColorTheme.Value = ColorTheme.Default;
            AppSettings.VisualTheme.CameraBackground.Value = CameraBackground.Default;
            AppSettings.VisualTheme.Floor.Value = MelveNex.Core.Data.Settings.Floor.Default;
        }

        /// <summary>
        /// Apply a state and wait until it is considered ready by app standards. Should not contain any test actions except for logout.
        /// </summary>
        public static async Task Apply(StandardAppStartState startState)
        {
            // Runs before any branch, so settings are reset even for an unexpected start state.
            OverrideDefaultSettings();

            UserLog.AddMessage($"Applying {startState}.");

            if (startState == StandardAppStartState.FullTestStart)
            {
                // Pushes the overridden defaults into the GUI-bound settings; the two yields let
                // the bindings apply before the console closes.
                SettingsControlBindings.GUIBoundSettings.CopyValuesFrom(AppSettings);
                await Task.Yield();
                await Task.Yield();
                DevToolsAPI.CloseConsole();

                if (!UIToolkitElements.SettingsPanel.IsClosed)
                {
                    UIToolkitElements.SettingsPanel.CloseWindow();
                    // Here the second argument is a cycle limit, not a frame count, with the
                    // default budget of 360 frames.
                    await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, FramesToWaitAfterResolutionChange);
                }

                // White noise in the initial camera position before any move deters any test stage that relies on pixel comparison.
                if (AppConfig.Platform == Platform.Desktop)
                {
                    MelveNexScene.MainCamera.transform.SetPositionAndRotation(CameraSettings.DesktopInitialCameraPosition, Quaternion.Euler(CameraSettings.DesktopInitialCameraEulerAngles));
                }

                await Async.WaitForFrames(FramesToWaitAfterResolutionChange);
                // Allows up to 1200 frames, about 20 seconds at 60 fps, for the startup to settle.
                await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, FramesToWaitAfterResolutionChange, 60 * 20);

                if (SignedUserData.LoggedIn)
                {
                    // A one-second delay before logout gives the signed-in state time to settle
                    // first.
                    await Task.Delay(1000);
                    await Reqs3.TA_Logout();
                }
            }
            else
            {
                Debug.Log($"Unexpected app state {startState}");
            }

            await CommonStart();

            UserLog.AddMessage($"Applied {startState}.");
        }

        /// <summary>
        /// Apply a state and wait until it is considered ready by app standards. Should only contain logout test actions by this point, as tests should be responsible for their local state.
        /// <para/>
        /// Ideally, do not rely on these for tests, only for starting states.
        /// </summary>
        public static async Task Apply(StandardAppEndState endState)
        {
            await CommonEnd();
        }

        /// <summary>
        /// Cache and/or prepare things that should run on any start state.
        /// </summary>
        private static async Task CommonStart()
        {
            await Task.Yield();
            
            // SettingsToLock starts empty and is never filled here, so this loop locks nothing
            // unless the list is filled.
            foreach (var setting in SettingsToLock)
            {
                SettingsLocking.AddSettingLock(setting.Label);
            }
        }

        /// <summary>
        /// Release objects or run things that should happen on any end state.
        /// </summary>
        private static async Task CommonEnd()
        {
            await Task.Yield();

            if (SignedUserData.LoggedIn)
            {
                await Reqs3.TA_Logout();
            }

            await Task.Yield();

            // Locks are removed only after logout, mirroring the order in which CommonStart adds
            // them.
            foreach (var setting in SettingsToLock)
            {
                SettingsLocking.RemoveSettingLock(setting.Label);
            }
        }

        /// <summary>
        /// Cache for reuse when resetting app settings.
        /// </summary>
        private static readonly AllSettings AppSettings = new AllSettings();

        private static readonly List<SettingBase> SettingsToLock = new List<SettingBase>();
    }
}
