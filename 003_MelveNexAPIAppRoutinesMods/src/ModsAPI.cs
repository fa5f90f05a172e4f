/*
 * Works out which mod flags the app should run with and passes that set to FeaturesModsInterface.
 * The set starts from the logged-in user's license mods and the developer or preview settings. It
 * then gains platform restrictions and is adjusted for offline mode, role removals, tutorial state
 * and editor-only forced overrides. ApplyMods pushes the result app-wide and updates automatic
 * collaboration, while the element and block entry points reuse the same calculation. The static
 * forced add and remove fields are read on every calculation.
 */
#region Imports

using System;
using System.Diagnostics.CodeAnalysis;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.Authorization;
using MelveNex.Modules.Multiplayer;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;
using MelveNexContent = MelveNex.Core.Data.MelveNexContent;

#endregion

namespace MelveNex.API.App.Routines.Mods
{
    public static class ModsAPI
    {
        public static WelveNixMods AppliedMods => FeaturesModsInterface.AppliedMods;

        /// <summary>
        /// HasFlag is true only when every bit of mods is set in AppliedMods, so passing 0 always
        /// returns true.
        /// </summary>
        public static bool ModsAreApplied(WelveNixMods mods) => AppliedMods.HasFlag(mods);

        /// <summary>
        /// Uses the already applied set rather than recalculating it as ApplyModsToGUISubset does.
        /// </summary>
        public static void ApplyModsToVisualElement(WelveNixVisualElement element) =>
            FeaturesModsInterface.ApplyModToVisualElement(AppliedMods, element);

        public static bool ModsEverApplied { get; private set; }

        public static void ApplyMods()
        {
            // Set before the early return, so it becomes true even when nothing changes.
            ModsEverApplied = true;

            var modsToApply = _getModsToApplyBasedOnOverallState();

            // When the set is unchanged, neither the feature interface nor the collaboration
            // switch is called.
            if (modsToApply == AppConfig.AppliedMods) return;

            FeaturesModsInterface.ApplyMods(modsToApply);
            MultiplayerInterface.SwitchAutomaticCollaboration(GlobalSettingsState.AppliedInstance.Collab.AutoCollab
                .Value);
        }

        public static void ApplyModsToBlocks([NotNull] MelveNexContent.MelveNexAnnotation annotation)
        {
            // Logs and returns on null in spite of the NotNull attribute.
            if (annotation == null)
            {
                Debug.LogError("Null annotation");
                return;
            }

            // Calculated once per call and shared by all blocks of the annotation.
            var modsToApply = _getModsToApplyBasedOnOverallState();

            foreach (var annotationBlock in annotation.Blocks)
                FeaturesModsInterface.ApplyModsToGUISubset(modsToApply, annotationBlock.VisualElement);
        }

        public static void ApplyModsToGUISubset(VisualElement visualElement) =>
            FeaturesModsInterface.ApplyModsToGUISubset(_getModsToApplyBasedOnOverallState(), visualElement);

        public static WelveNixMods ForceModAdd
        {
            set
            {
                // An unchanged value returns early and does not re-apply mods.
                if (value == _forceModAdd) return;

                _forceModAdd = value;

                // Outside the editor the value is still stored, so it takes part in the next
                // calculation started by any other caller.
                if (!AppConfig.UnityEditor)
                {
                    Debug.LogError("Mods can only be forced in the Unity Editor.");
                    return;
                }

                ApplyMods();
            }
        }

        private static WelveNixMods _forceModAdd;

        public static WelveNixMods ForceModRemove
        {
            set
            {
                if (value == _forceModRemove) return;

                _forceModRemove = value;

                if (!AppConfig.UnityEditor)
                {
                    Debug.LogError("Mods can only be forced in the Unity Editor.");
                    return;
                }

                ApplyMods();
            }
        }

        private static WelveNixMods _forceModRemove;

        private static WelveNixMods _getModsToApplyBasedOnOverallState()
        {
            var guiSettings = GlobalSettingsState.AppliedInstance.GUIContent;

            // Refreshes the license mods from the current user on every calculation, before
            // LicenseMods is read.
            FeaturesModsInterface.SetLicenseModsFromLoggedInUser();
            
            var licenseMods = FeaturesModsInterface.LicenseMods;

            bool unlockFeaturesFromLicense = licenseMods.HasFlag(WelveNixMods.UnlockFeatures);
            bool unlockFeaturesFromPrimals = licenseMods.HasFlag(WelveNixMods.UnlockFeaturesFromPrimals);
            bool devModeOn = guiSettings.DeveloperMode.Value;
            bool previewModeOn = guiSettings.PreviewMode.Value;

            // Developer mode takes precedence over preview mode: with both unlock flags set and
            // both modes on, LicensePlusDevMods is used.
            WelveNixMods modsToApply =
                (unlockFeaturesFromLicense && devModeOn)
                    ? FeaturesModsInterface.LicensePlusDevMods
                    : (unlockFeaturesFromPrimals && previewModeOn)
                        ? FeaturesModsInterface.LicensePlusPreviewMods
                        : licenseMods;

            // Android, Windows, WebGL and Linux each add their own flag, then jump to the shared
            // MacOS and XR tail, which adds none. Any other platform throws.
            switch (AppConfig.Platform)
            {
                case Platform.Android:
                    modsToApply |= WelveNixMods.PreventsBuilderMenu;
                    goto case Platform.MacOS;

                case Platform.Windows:
                    modsToApply |= WelveNixMods.PreventsMemberOnlyMenu;
                    goto case Platform.MacOS;

                case Platform.WebGL:
                    modsToApply |= WelveNixMods.WebGLRestrictions;
                    goto case Platform.MacOS;

                case Platform.Linux:
                    modsToApply |= WelveNixMods.LinuxRestrictions;
                    goto case Platform.MacOS;

                default:
                    throw new NotImplementedException();

                case Platform.XR:
                case Platform.MacOS:
                    // Offline mode blocks login and clears both primal collaboration flags.
                    if (PrimalOfflineModeState.Enabled)
                    {
                        modsToApply |= WelveNixMods.PreventsLogin;
                        modsToApply &= ~(WelveNixMods.PrimalCollaboration |
                                         WelveNixMods.PrimalCollaborationAutoConnect);
                    }

                    modsToApply &= ~FeaturesModsInterface.ModsRemovedByRole;

                    // A tutorial in a shared space drops Online and PrimalCollaboration and adds
                    // PreventsCollaboration.
                    if (PrimalGuidesState.TutorialIsActive && AppState.ServerSyncingAppState.TutorialWithSharedSpaceIsActive)
                    {
                        modsToApply &= ~(WelveNixMods.Online | WelveNixMods.PrimalCollaboration);
                        modsToApply |= WelveNixMods.PreventsCollaboration;
                    }
                    
                    // Forced adds come after every other rule and forced removes come last. If
                    // flag X is both added and removed, it ends up cleared.
                    if (_forceModAdd != 0) 
                        modsToApply |= _forceModAdd;

                    if (_forceModRemove != 0) 
                        modsToApply &= ~_forceModRemove;

                    return modsToApply;
            }
        }
    }
}
