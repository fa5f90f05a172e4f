/*
 * Wires the main UI buttons to their actions and tracks the inspector's open state and width mode.
 * Opening the inspector hands its controls back to the main frame through QuickbarV2, and
 * collapsing it moves them to the quick bar; _inspectorIsOpened blocks a second open. Explorer
 * buttons go through OpenExplorer, while the async helpers press the same buttons through
 * InputSimulation, so scripted flows follow the click path. Popups toggle according to their
 * inline display style, and the button that opened a popup carries a disabled look while the popup
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Routines;
using WelveNia;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using VisualElement = UnityEngine.UIElements.VisualElement;
using MelveNexRoutines = MelveNex.Core.MelveNexRoutines;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    public static class UIToolkitCommonEvents
    {
        /// <summary>
        /// Open1 is the narrow width and Open2 the full width; the expand button switches between
        /// them.
        /// </summary>
        private enum InspectorState
        {
            Open1,
            Open2
        }

        private static InspectorState _inspectorState = InspectorState.Open1;

        /// <summary>
        /// Blocks OpenInspector until CollapseInspector clears it.
        /// </summary>
        private static bool _inspectorIsOpened;

        /// <summary>
        /// Maps a shown element to the button that last opened it; ShowElementAndUpdateToggleButton
        /// overwrites entries. The initializer reads these elements when the class is first used,
        /// so they must already be resolved by then.
        /// </summary>
        private static readonly Dictionary<VisualElement, Button> PanelButtons = new()
        {
            { UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame, UIToolkitElementsQueries.UIToolkitElements.LocalDataTabButton }
        };

        /// <summary>
        /// Starts as an empty delegate, so OpenExplorer can invoke it when nothing has subscribed;
        /// it fires for the Projects tab only.
        /// </summary>
        public static Action OnRemoteExplorerOpened = () => { };

        /// <summary>
        /// Main method User Interface onboarding.
        /// This method is where you set the functions that control buttons and user clicks of the main menu and all others
        /// </summary>
        public static void RegisterGUICallbacks()
        {
            // Each call adds handlers with +=, so a second call makes every click run its action
            // twice.
            RegisterQuickBarButtons();
            RegisterSpatialMenuButtons();
            RegisterShowPassword();

            if (PrimalDevState.DebugGUI)
                RegisterDebugLogToEveryButtonClick();
        }

        private static void RegisterDebugLogToEveryButtonClick()
        {
            // Only buttons that exist at this moment get the log; each lambda captures its own
            // loop variable.
            foreach (Button button in UIToolkitQueries.QueryAll<Button>())
                button.clicked += () => Debug.Log($"Clicked button visual element named {button.name}");
        }

        internal static void CloseAllPanels()
        {
            // Collapsing moves the inspector controls to the quick bar and closes background
            // panels before the image viewer is hidden.
            CollapseInspector();
            UIToolkitElementsQueries.UIToolkitElements.ImageViewerPanel.style.display = DisplayStyle.None;
        }

        private static void RegisterSpatialMenuButtons()
        {
            UIToolkitElementsQueries.UIToolkitElements.CreateAnchor.clicked +=
                () => ToggleElementWithButton(UIToolkitElementsQueries.UIToolkitElements.AnchorCreationPopUp,
                    UIToolkitElementsQueries.UIToolkitElements.CreateAnchor);
            UIToolkitElementsQueries.UIToolkitElements.DeleteAnchor.clicked +=
                () => ToggleElementWithButton(UIToolkitElementsQueries.UIToolkitElements.AnchorDeletionPopUp,
                    UIToolkitElementsQueries.UIToolkitElements.DeleteAnchor);
        }

        private static void RegisterQuickBarButtons()
        {
            UIToolkitElementsQueries.UIToolkitElements.OpenExplorerButton.Button.clicked +=
                () => { OpenExplorer(ExplorerTab.Nothing); };

            UIToolkitElementsQueries.UIToolkitElements.OpenProjectsButton.Button.clicked +=
                () => { OpenExplorer(ExplorerTab.Projects); };
            UIToolkitElementsQueries.UIToolkitElements.OpenLocalButton.Button.clicked +=
                () => { OpenExplorer(ExplorerTab.Local); };
            UIToolkitElementsQueries.UIToolkitElements.OpenAnnotationsButton.clicked +=
                () => { OpenExplorer(ExplorerTab.Annotations); };
            UIToolkitElementsQueries.UIToolkitElements.OpenAnalysisButton.clicked +=
                () => { OpenExplorer(ExplorerTab.Analysis); };

            UIToolkitElementsQueries.UIToolkitElements.OpenInspectorButton.Button.clicked +=
                () => OpenInspector(false);
            UIToolkitElementsQueries.UIToolkitElements.CloseInspectorButton.Button.clicked +=
                 CollapseInspector;

            UIToolkitElementsQueries.UIToolkitElements.ExpandInspectorButton.Button.clicked += () =>
            {
                // Each press flips the state, and the widths, icons and inspector-narrow class are
                // set together to match the new state.
                switch (_inspectorState)
                {
                    case InspectorState.Open1:
                        //When window is already a little wider (narrow), expand to large.
                        UIToolkitElementsQueries.UIToolkitElements.InspectorPanel.style.width = new StyleLength(new Length(100, LengthUnit.Percent));
                        UIToolkitElementsQueries.UIToolkitElements.InspectorContent.style.width = new StyleLength(new Length(100, LengthUnit.Percent));
                        UIToolkitElementsQueries.UIToolkitElements.ExpandInspectorButton.SetImage(
                            "icons-white/chevron-right.png");
                        UIToolkitElementsQueries.UIToolkitElements.CloseInspectorButton
                            .SetImage("icons-white/chevrons-right.png");

                        _inspectorState = InspectorState.Open2;

                        UIToolkitElementsQueries.UIToolkitElements.InspectorContent.RemoveFromClassList(
                            "inspector-narrow");
                        break;

                    case InspectorState.Open2:
                        //When it's large, collapse back to normal size.
                        UIToolkitElementsQueries.UIToolkitElements.InspectorPanel.style.width = new StyleLength(StyleKeyword.Auto);
                        // An int assigned to width becomes a pixel length, so the narrow content
                        // is 400 pixels wide.
                        UIToolkitElementsQueries.UIToolkitElements.InspectorContent.style.width = 400;
                        UIToolkitElementsQueries.UIToolkitElements.ExpandInspectorButton.SetImage(
                            "icons-white/chevrons-left.png");
                        UIToolkitElementsQueries.UIToolkitElements.CloseInspectorButton
                            .SetImage("icons-white/chevron-right.png");
                        _inspectorState = InspectorState.Open1;

                        UIToolkitElementsQueries.UIToolkitElements.InspectorContent.AddToClassList("inspector-narrow");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };
        }

        internal static void CollapseInspector()
        {
            // Passing true clears the last opened quick bar panel, so it does not reopen after
            // collapsing. If the controls are already in the quick bar, this call does nothing.
            QuickbarV2.MoveInspectorControlsToQuickBar(null, true);
            WelveNixVisualElementContainer.CloseAllAttachedPanelsIn(
                WelveNixVisualElementContainer.PanelLocation.Background);
            _inspectorIsOpened = false;
        }
        internal static void OpenInspector(bool triggerTransition = true)
        {
            // The guard keeps a second call from running the transition and the move again.
            if (_inspectorIsOpened) return;
            if (triggerTransition)
            {
                WelveNixVisualElement.Open(UIToolkitElementsQueries.UIToolkitElements.InspectorPanel, TransitionTiming.Default);
            }
            // notify is left at true, so QuickbarV2 records MainFrame. Later inspector changes
            // then keep the controls in the inspector instead of rebuilding the quick bar.
            QuickbarV2.MoveInspectorControlsToMainFrame();
            _inspectorIsOpened = true;
        }

        /// <summary>
        /// Method to control all the panels in the main part of the user interface
        /// </summary>
        /// <param name="explorerTab"> Explorer tab to be activated; Nothing reopens the last selected tab </param>
        public static void OpenExplorer(ExplorerTab explorerTab)
        {
            // Example: if SelectedExplorerTab is Projects, a Nothing request opens Projects and
            // also raises OnRemoteExplorerOpened.
            if(explorerTab == ExplorerTab.Nothing)
                explorerTab = OtherVolatileState.SelectedExplorerTab;
            UIToolkitExplorer.ActivateExplorerTab(explorerTab);

            if (explorerTab == ExplorerTab.Projects)
                OnRemoteExplorerOpened();
        }


        /// <summary>
        /// Closes explorer, then inspector.
        /// </summary>
        public static async Task CollapseGUI()
        {
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.CloseExplorerButton);
            // The inspector close is simulated two frames after the explorer close, not in the
            // same frame.
            await MelveNexRoutines.Helpers.Async.WaitForFrames(2);
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.CloseInspectorButton);
        }

        public static async Task OpenLocalExplorer()
        {
            // A closed explorer is opened through the Local quick bar button; an open one just
            // switches to its tab.
            if (UIToolkitElementsQueries.UIToolkitElements.ExplorerPanel.IsClosed)
                await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.OpenLocalButton);
            else
                await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.LocalDataTabButton);
        }

        public static async Task OpenRemoteExplorer()
        {
            // Same pattern as OpenLocalExplorer, for the Projects tab.
            if (UIToolkitElementsQueries.UIToolkitElements.ExplorerPanel.IsClosed)
                await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.OpenProjectsButton);
            else
                await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.ProjectsTabButton);
        }

        private static void RegisterShowPassword() =>
            UIToolkitElementsQueries.UIToolkitElements.ShowPassword.RegisterValueChangedCallback(
                _ => { UIToolkitElementsQueries.UIToolkitElements.LoginPassword.isPasswordField = UIToolkitElementsQueries.UIToolkitElements.ShowPassword.value == false; });

        internal static void ToggleElementWithButton(VisualElement element, Button toggleButton)
        {
            // This compares inline styles. A display not set inline matches neither value, so the
            // else branch sets None and then shows the element; an element with no inline display
            // therefore opens on its first click.
            if (element.style.display == DisplayStyle.Flex)
                HideElementAndUpdateToggleButton(element, toggleButton);
            else if(element.style.display == DisplayStyle.None)
                ShowElementAndUpdateToggleButton(element, toggleButton);
            else
            {
                element.style.display = DisplayStyle.None;
                ShowElementAndUpdateToggleButton(element, toggleButton);
            }
        }

        internal static void HideElementAndUpdateToggleButton(VisualElement element, [CanBeNull] Button toggleButton)
        {
            element.Close();
            // Removing unity-disabled restores the button's normal look; a null button is allowed.
            toggleButton?.RemoveFromClassList("unity-disabled");
        }

        internal static void ShowElementAndUpdateToggleButton(VisualElement element, [CanBeNull] Button toggleButton)
        {
            // The button is recorded before the element opens; a null button is stored as well.
            PanelButtons[element] = toggleButton;
            element.Open();
            // Only a style class is added; the button is not disabled through SetEnabled.
            toggleButton?.AddToClassList("unity-disabled");
        }
    }
}
