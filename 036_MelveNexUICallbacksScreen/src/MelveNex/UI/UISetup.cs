/*
 * Builds the runtime UI at startup through three static entry points, Awake, Start and FirstFrame,
 * named after Unity lifecycle stages. Awake fills the About page, adds tooltips, and assigns UI
 * action methods to static delegate hooks on API and data types, so those layers call back into
 * the UI. It also replaces wheel scrolling on list and scroll views and applies platform overrides
 * through UISetupMobile or UISetupXR. Start sets up guides and the watermark and closes a fixed
 * set of panels without transitions. FirstFrame hooks user-log painting and the top-bar lists. No
 * state is kept here; everything is shared through those static hooks and queried elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.Data.Updates;
using MelveNex.UI.Callbacks.Screen.Static;
using MelveNex.API.App.Routines.Mods;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.API.Content.Allocation.Annotations;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.Helpers;
using MelveNex.UI.UIActions;
using MelveNex.UI.UIActions.Dynamic.Inspector;
using MelveNex.UI.UIActions.DeepLinkingUI;
using MelveNex.UI.Callbacks.Screen;
using MelveNex.UI.Guides;
using MelveNex.Modules.UIToolkitMelveNex.Tooltips;
using MelveNex.Core.PrimalAppState;
using WelveNia;
using WelveNia.Advanced;
using WelveNia.Container;
using UnityEngine;
using UnityEngine.UIElements;
using WelveNia.InputControls.Advanced;
using WelveNia.InputControls.Buttons;
using UnityEngine.UI;
using MelveNex.UI.InputControls.ControllerBehaviours;
using MelveNex.API.Selection;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.GuestViewer;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.UI
{
    public static class UISetup
    {
        /// <summary>
        /// Each call adds a new tooltip manipulator and a new wheel lambda to every matching
        /// element, so running Awake twice doubles them. The delegate assignments are simply
        /// overwritten.
        /// </summary>
        public static void Awake()
        {
            FillAboutPage();
            AddTooltipManipulatorToElementsWithTooltip();

            // The block-binding method passed here is also assigned to
            // AnnotationsBlocksAPI.BindBlockActions below, so both paths bind annotation blocks
            // with the same code.
            UIToolkitInterface.AwakeSetup(
                AvailableProjects.List,
                UIActions.Dynamic.Inspector.BindingBlocksControls.BindAnnotationBlockActionsToVisualElements
            );
            UIToolkitInterface.ApplyModsToGUISubset = ModsAPI.ApplyModsToGUISubset;

            // UIToolkit functionality.
            ScreenInterface.Setup();
            AnnotationsBlocksAPI.BindBlockActions = UIActions.Dynamic.Inspector.BindingBlocksControls.BindAnnotationBlockActionsToVisualElements;
            StructuralElementControl.OpenColorPickerAction = UIActionsColorPicker.SetColorPicker;

            // Deep link
            DeepLinkingUIActions.Setup();
            DeepLinkingUICallbacks.Register();

            // Temporal fixes.
            UIToolkitQueries.QueryAll<ListView>().ForEach(
                view =>
                {
                    // ListView keeps its own ScrollView inside it. That inner view is reached here
                    // and skipped by the ScrollView query below, so it gets one wheel handler.
                    HackScrollSpeedForLists(view.Q<ScrollView>());
                    // Only desktop keeps the base list styling; every other platform gets the
                    // extra class on each ListView.
                    if (AppConfig.Platform != Platform.Desktop)
                        view.AddToClassList("remove-base-melvenex-list");
                }
            );
            // This covers standalone scroll views too. Scroll views owned by a ListView already
            // got a handler above and are skipped here.
            UIToolkitQueries.QueryAll<ScrollView>().ForEach(s =>
            {
                if (!(s.parent is ListView))
                    HackScrollSpeedForLists(s);
            });

            // StartInit is called on every Notebook found in the queried UI.
            UIToolkitQueries.QueryAll<Notebook>().ForEach(notebook => notebook.StartInit());

            ListItemPath.OpenExplorerAction = FileExplorer.ExploreForMultipleFilePath;
            MelveNex.API.Content.Allocation.Workspace.GUIFromLoadedSpacesBuilder = UIActionsWorkspace.UpdateGUIWithSpaceContent;

            // Only MR and XR have overrides. MR uses the mobile overrides, and Desktop or any
            // other platform gets none.
            switch (AppConfig.Platform)
            {
                case Platform.MR:
                {
                    UISetupMobile.MobileOverrides();
                    break;
                }
                case Platform.XR:
                {
                    UISetupXR.XROverrides();
                    break;
                }
            }
        }

        private static void AddTooltipManipulatorToElementsWithTooltip()
        {
            var welveNixVisualElements = UIToolkitQueries.QueryAll<WelveNixVisualElement>();

            // Elements whose tooltip is null or empty at this moment get no manipulator, so a
            // tooltip assigned after Awake has no TooltipManipulatorPro from here.
            foreach (var welveNixVisualElement in welveNixVisualElements.Where(welveNixVisualElement => !string.IsNullOrEmpty(welveNixVisualElement.tooltip)))
            {
                welveNixVisualElement.AddManipulator(new TooltipManipulatorPro());
            }
        }


        private static BuildInfo BuildInfo => BuildInfo.Instance;

        private static void FillAboutPage()
        {
            var versionString = AppConfig.AliasedAppVersion.ToString(3);

            if (!versionString.StartsWith("v"))
                versionString = "v" + versionString;
            UIToolkitElementsQueries.UIToolkitElements.WelveNixVersion.text = versionString;
            UIToolkitElementsQueries.UIToolkitElements.AboutVersionLabel.text = "App version " + versionString;
            // An undefined OS is only logged, and the build label is still written, showing the
            // enum name "Undefined".
            if (AppConfig.AppOperatingSystem == AppOperatingSystem.Undefined)
            {
                Debug.LogError("AppOperatingSystem is undefined.");
            }
            UIToolkitElementsQueries.UIToolkitElements.AboutBuildLabel.text = $"{AppConfig.AppOperatingSystem} build {AppConfig.AliasedAppVersion.Revision}";

            // The year comes from the local clock when Awake runs, not from the build.
            UIToolkitElementsQueries.UIToolkitElements.AboutCopyrightLabel.text = $"© {DateTime.Now.Year} WelveNix. All rights reserved.";
        }

        public static void Start()
        {
            // TouchToTransform is disabled on every platform except MR. On MR it is left in
            // whatever state it already has.
            if (AppConfig.Platform != Platform.MR)
            {
                TouchToTransform.Instance.enabled = false;

            }

            UIGuidesSetup.Setup();
            SetupWatermark();

            // This runs on every WelveNixVisualElement in the UI, before any panels are closed
            // below.
            UIToolkitQueries.QueryAll<WelveNixVisualElement>().ForEach(input => input.RegisterTransitionPointersFromUxml());

            List<WelveNixVisualElement> elementsToClose = new List<WelveNixVisualElement>();

            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.LogListPanel);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.CollabDropdownPanel);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.NetworkPanel);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.LiquidpediaPanel);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.ExplorerPanel);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.InspectorPanel);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.InspectorDataFrameCommon);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.InspectorDataFrame);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.InspectorDataFrameBlocks);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.InspectorSubheader);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.RemoteSpaceInspector);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.ProjectInspector);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.StaticMeshInspector);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.GeomodelInspector);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.VolumeInspector);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.InspectorBottomSharingPanel);

            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.SettingsPanel);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.DataWizardWindow);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.StaticPopupWindow);
            elementsToClose.Add(UIToolkitElementsQueries.UIToolkitElements.SigninWindow);

            // Where is evaluated lazily while ElementsStartingClosed grows. An element already
            // registered is skipped and not closed again, and a duplicate entry in the list would
            // be skipped on its second occurrence.
            foreach (var element in elementsToClose.Where(element => !WelveNixVisualElement.ElementsStartingClosed.Contains(element)))
            {
                WelveNixVisualElement.ElementsStartingClosed.Add(element);
                element.CloseWithoutTransition();
            }

            // Every child is cast straight to WelveNixVisualElement. A child of any other type
            // throws InvalidCastException.
            UIToolkitElementsQueries.UIToolkitElements.InspectorBottom.Children().ToList().ForEach(element => ((WelveNixVisualElement)element).CloseWithoutTransition());

            // Only these three top-bar buttons get RegisterToggleState; other buttons are
            // untouched here.
            var iconsWithLabels = new[]{
                UIToolkitElementsQueries.UIToolkitElements.NetworkButton,
                UIToolkitElementsQueries.UIToolkitElements.CollabMenuButton,
                UIToolkitElementsQueries.UIToolkitElements.SpatialMenuButton
            };
            foreach (var button in iconsWithLabels)
            {
                button.RegisterToggleState();
            }
        }

        /// <summary>
        /// Each wheel event moves the vertical offset by 500 times delta.y, so delta.y = 1 scrolls
        /// 500 units and -1 scrolls back 500. The horizontal offset is forced to 0. StopPropagation
        /// keeps the event from bubbling to ancestor elements such as an enclosing scroll view.
        /// </summary>
        private static void HackScrollSpeedForLists(ScrollView s)
        {
            s.RegisterCallback<WheelEvent>(evt =>
            {
                s.scrollOffset = new Vector2(0, s.scrollOffset.y + 500 * evt.delta.y);
                evt.StopPropagation();
            });
        }

        private static void SetupWatermark()
        {
            // XR shows no watermark text from this method.
            if (AppConfig.Platform == Platform.XR)
                return;

            var watermarkObject = UIToolkitElementsQueries.UIToolkitElements.Screen.Q<Label>("watermark-label");
            var version = AppConfig.AliasedAppVersion;
            watermarkObject.text = $"Early Access - v{version.Major}.{version.Minor}.{version.Build}b{version.Revision}";
        }

        public static void FirstFrame()
        {
            // On XR the Unity panel event handlers of the top bar are turned off before its lists
            // are registered.
            if (AppConfig.Platform == Platform.XR)
                TopBarCallbacks.DeactivateUnityPanelEventHandlers();

            // After this assignment, always-visible user-log messages are drawn by
            // TopBarCallbacks.PaintUserLogItem.
            GlobalAppState.UserLog.PaintAlwaysVisibleMessage = TopBarCallbacks.PaintUserLogItem;
            TopBarCallbacks.RegisterUserLogMessagesList();
            TopBarCallbacks.RegisterIssuesList();
        }
    }

    static class UISetupMobile
    {
        internal static void MobileOverrides()
        {
            var listOfObjectsToBeHidden = new List<WelveNixVisualElement>()
            {
                UIToolkitElementsQueries.UIToolkitElements.SettingsCameraLookSpeedContainer,
                UIToolkitElementsQueries.UIToolkitElements.SettingsCameraMoveSpeedContainer,
                UIToolkitElementsQueries.UIToolkitElements.SettingsCameraZoomSpeedContainer,
            };

            foreach (var obj in listOfObjectsToBeHidden)
            {
                // DisplayStyle.None removes these camera-speed containers from layout entirely,
                // rather than using the HideControl path that the XR overrides use.
                obj.style.display = DisplayStyle.None;
            }
        }
    }

    static class UISetupXR
    {
        internal static void XROverrides()
        {
            var listOfObjectsToBeHiddenOnGUI = new List<WelveNixVisualElement>()
            {
                UIToolkitElementsQueries.UIToolkitElements.SettingsCameraLookSpeedContainer,
                UIToolkitElementsQueries.UIToolkitElements.SettingsCameraMoveSpeedContainer,
                UIToolkitElementsQueries.UIToolkitElements.SettingsCameraZoomSpeedContainer,
                UIToolkitElementsQueries.UIToolkitElements.Gizmo2DCheckboxControl,
            };

            foreach (var obj in listOfObjectsToBeHiddenOnGUI)
            {
                // Setting the mode before calling HideControl decides what HideControl hides for
                // each of these controls.
                obj.ControlHideMode = UIControlsHideType.VisualsAndNavigation;
                obj.HideControl();
            }

            // The local-gizmo toggle is forced on first and stays on while hidden, because it is
            // hidden below only with OnlyVisuals, unlike the VisualsAndNavigation mode used above.
            UIToolkitElementsQueries.UIToolkitElements.GizmoLocalCheckboxControl.Toggle.value = true;

            var listOfObjectsToBeOnlyHiddenOnCamera = new List<WelveNixVisualElement>
            {
                UIToolkitElementsQueries.UIToolkitElements.GizmoLocalCheckboxControl,
            };

            foreach (var obj in listOfObjectsToBeOnlyHiddenOnCamera)
            {
                obj.ControlHideMode = UIControlsHideType.OnlyVisuals;
                obj.HideControl();
            }
        }
    }
}
