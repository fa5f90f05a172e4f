/*
 * Acts as a single static front for the UI Toolkit GUI. Most calls are forwarded to the explorer,
 * inspector, common-event, block and list helpers, so callers need only this type. AwakeSetup does
 * the one-time wiring in a fixed order: picking modes, list binding, callbacks, inspector and
 * explorer, exit actions, a guarded liquidpedia setup, quick bar, stylesheets, pointer tracking,
 * popups, the scheduler and window dragging. Shared state lives in a few static members: the
 * target content, whose setter pushes each value to both explorer and inspector; the pointer-down
 * flag kept by root callbacks; and the panel scale last applied to every UIDocument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.UIToolkitMelveNex.Components;
using MelveNex.Modules.UIToolkitMelveNex.Liquidpedia;
using WelveNia;
using WelveNia.Container;
using WelveNia.Container.Blocks;
using WelveNia.Container.Lists;
using WelveNia.InputControls.Buttons;
using JetBrains.Annotations;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    public static class UIToolkitInterface
    {
        /// <summary>
        /// Captured once when the class initializes; PickedElement reads its picked element on each
        /// access.
        /// </summary>
        static readonly GUIHelper Helper = GUIHelper.Instance;

        /// <summary>
        /// Re-read from the queries on every access, so the loops below see whichever documents are
        /// registered at that moment.
        /// </summary>
        static Dictionary<string, UIDocument> UIDocuments => MelveNex.Core.Data.GUI.UIToolkitQueries.UIDocuments;

        #region Falsey Optimization

        /// <summary>
        /// Closing skips the transition, while Open goes through the element's normal Open.
        /// </summary>
        public static void Close(WelveNixVisualElement element) => element.CloseWithoutTransition();

        public static void Open(WelveNixVisualElement element) => element.Open();

        /// <summary>
        /// Element should be converted to WelveNixVisualElement
        /// </summary>
        [Obsolete("Element should be converted to WelveNixVisualElement")]
        public static void Close(VisualElement element) => GUIOptimization.Close(element);
        /// <summary>
        /// Element should be converted to WelveNixVisualElement
        /// </summary>
        [Obsolete("Element should be converted to WelveNixVisualElement")]
        public static void Open(VisualElement element) => GUIOptimization.Open(element);

        #endregion

        public static Dictionary<MelveNexContentType, string>
            ExplorerProjectContentListViews => UIToolkitExplorer.ProjectContentListViews;

        public static VisualElement PickedElement => Helper.pickedElement;

        /// <summary>
        /// Only the pointer callbacks registered in AwakeSetup change this, so it stays false until
        /// that setup has run.
        /// </summary>
        public static bool PointerIsDown { get; private set; }

        /// <summary>
        /// Returns null when QuickbarV2 has no button for the panel, instead of letting the
        /// dictionary indexer throw.
        /// </summary>
        public static IconButtonWithLabel QuickBarButton(QuickBarPanel quickBarPanel)
        {
            if (!QuickBarButtons.ContainsKey(quickBarPanel)) return null;
            return QuickBarButtons[quickBarPanel];
        }

        static Dictionary<QuickBarPanel, IconButtonWithLabel> QuickBarButtons => QuickbarV2.QuickBarButtons;

        #region Event Hooks

        /// <summary>
        /// This method is called once from the UIToolkitManager during the Awake call.
        /// It registers the GUI callbacks for each element.
        /// </summary>
        public static void
            AwakeSetup(List<AvailableProjectItem> availableProjectItems,
                Action<AnnotationBaseBlock> createGUIElementAndBindForSelectedBlock)
        {
            // Picking modes are set first, before any list binding or callback registration.
            OptimizePickingModes();

            UIToolkitStaticLists.InitializeListsBinding(availableProjectItems);

            UIToolkitCommonEvents.RegisterGUICallbacks();

            UIToolkitInspector.UIToolkitInspectorSetup(createGUIElementAndBindForSelectedBlock);
            UIToolkitExplorer.UIToolkitExplorerSetup();
            UIToolkitExiting.RegisterExitingActions();

            // The liquidpedia setup is guarded so that a failure there does not stop the remaining GUI setup.
            
            try {
                Liquidpedia.Liquidpedia.Setup();
            } catch (Exception e) {
                Debug.LogError($"Trying to load liquidpedia an exception occurred: {e.Message}");
            }

            QuickbarV2.Setup();

            if (AppConfig.Platform == Platform.MixedReality)
            {
                LiquidpediaMixedRealitySetup.Setup();
            }

            // The dropdown sheet goes on the parent of the first open root. With no open root or
            // no parent, the null-conditional chain skips the Add, but SetupDropdownSelector still
            // runs.
            var unityDropdownStyle = MelveNexLoader.Addressable<StyleSheet>("unity-dropdown-style");
            VisualElementStyleSheetSet? GetRootStyleSheet() =>
                UIToolkitElementsQueries.UIToolkitElements.OpenRoots.FirstOrDefault()?.parent?.styleSheets;
            var rootStyleSheet = GetRootStyleSheet();

            rootStyleSheet?.Add(unityDropdownStyle);
            DropdownSelectorsSetup.SetupDropdownSelector();

            // Necessary for isReleased
            foreach (var uiDocument in UIDocuments.Values)
            {
                // Each document root gets both handlers, so presses over any panel are tracked;
                // the flag is true from a pointer down until the next pointer up.
                uiDocument.rootVisualElement.RegisterCallback<PointerDownEvent>(_ => PointerIsDown = true);
                uiDocument.rootVisualElement.RegisterCallback<PointerUpEvent>(_ => PointerIsDown = false);
            }

            PopupWindowFactory.Setup();

            // The scheduler attaches to the first open root, so this must run while at least one
            // root is open.
            UIToolkitScheduler.Setup();
            // Floating windows are made draggable on every platform except mixed reality.
            if (AppConfig.Platform != Platform.MixedReality)
            {
                UIToolkitElementsQueries
                    .UIToolkitElements.AllFloatingWindow1s
                    .ForEach(window1 => window1.RegisterDragWindow());
            }

            // Ends the method body so that the local function below is not reached by falling
            // through.
            return;

            void OptimizePickingModes()
            {
                // On mixed reality the roots keep whatever picking modes they already have.
                if (AppConfig.Platform == Platform.MixedReality) return;

                UIToolkitElementsQueries.UIToolkitElements.OpenRoots.ForEach(element =>
                {
                    // Each open root and its parent receive pointer events by position. The root
                    // named "Center-container" is then set back to Ignore, so it is not itself a
                    // pointer target.
                    element.pickingMode = PickingMode.Position;
                    element.parent.pickingMode = PickingMode.Position;

                    if (element.name == "Center-container") element.pickingMode = PickingMode.Ignore;
                });
                // The screen element is also made pickable by position, after the roots.
                UIToolkitElementsQueries.UIToolkitElements.Screen.pickingMode =
                    PickingMode.Position;
            }
        }

        #endregion

        #region DisplayStates

        /// <summary>
        /// Clearing the target first goes through the setter, so explorer and inspector targets are
        /// cleared and the deselect-all button is hidden. Each Task.Yield gives the GUI a turn
        /// between collapsing the inspector and resetting every element.
        /// </summary>
        public static async Task SetDisplayStateToLoggedOut()
        {
            GUITargetContent = null;
            await Task.Yield();
            UIToolkitCommonEvents.CollapseInspector();

            await Task.Yield();
            WelveNixVisualElement.ResetAllElementsToInitialState();
            // Cleared so the sign-in window opened next shows an empty password.
            UIToolkitElementsQueries.UIToolkitElements.LoginPassword.value = "";
            UIToolkitElementsQueries.UIToolkitElements.SigninWindow.Open();
            UIToolkitElementsQueries.UIToolkitElements.LeftQB.HideControl();
            UIToolkitElementsQueries.UIToolkitElements.RightQB.HideControl();
        }


        /// <summary>
        /// Reverses the logged-out state: the failure message is hidden, sign-in closes, the target
        /// is cleared and both quick bars are shown again with errors reported.
        /// </summary>
        public static void SetDisplayStateAfterLeavingLogin()
        {
            UIToolkitElementsQueries.UIToolkitElements.LoginFailureMessage.style.visibility = Visibility.Hidden;
            Close(UIToolkitElementsQueries.UIToolkitElements.SigninWindow);
            GUITargetContent = null;

            UIToolkitElementsQueries.UIToolkitElements.LeftQB.ShowControl(ignoreError: false);
            UIToolkitElementsQueries.UIToolkitElements.RightQB.ShowControl(ignoreError: false);
        }

        #endregion

        #region MiscOps

        /// <summary>
        /// Holds the last value passed to SetGUIScale; it is zero until that is first called.
        /// </summary>
        public static float GlobalUIPanelScale { get; private set; }

        public static void SetGUIScale(float scale)
        {
            // Stored before the loop and applied to the panel settings of every registered
            // document.
            GlobalUIPanelScale = scale;
            foreach (UIDocument uiDocument in UIDocuments.Values)
            {
                uiDocument.panelSettings.scale = scale;
            }
        }

        /// <summary>
        /// Applied to every document's panel settings; unlike the scale, the value is not kept
        /// here.
        /// </summary>
        public static void SetGUIReferenceDPI(int dpi)
        {
            foreach (UIDocument uiDocument in UIDocuments.Values)
            {
                uiDocument.panelSettings.referenceDpi = dpi;
            }
        }

        /// <summary>
        /// Targets the inner child named "unity-text-input", which is what takes the pointer.
        /// Ignore stops clicks from landing in the field, and the method below restores Position.
        /// </summary>
        public static void SetTextFieldUnselectable(TextField textField) => textField.Q("unity-text-input").pickingMode = PickingMode.Ignore;
        public static void SetTextFieldSelectable(TextField textField) => textField.Q("unity-text-input").pickingMode = PickingMode.Position;

        #endregion

        #region Template Instantiation

        /// <summary>
        /// Marked Pure, so callers are expected to use the returned element.
        /// </summary>
        [Pure]
        public static VisualElement InstantiateTemplate(VisualTreeAsset visualTreeAsset, string name, bool isActive) =>
            CustomVisualElements.InstantiateTemplateContainer(visualTreeAsset, name, isActive);

        #endregion

        #region show hide elements

        public static void HideElementAndUpdateToggleButton(VisualElement element, [CanBeNull] Button toggleButton) => UIToolkitCommonEvents.HideElementAndUpdateToggleButton(element, toggleButton);

        public static void ShowElementAndUpdateToggleButton(VisualElement element, Button toggleButton) => UIToolkitCommonEvents.ShowElementAndUpdateToggleButton(element, toggleButton);

        public static void ToggleElementWithButton(VisualElement element, Button toggleButton) => UIToolkitCommonEvents.ToggleElementWithButton(element, toggleButton);

        #endregion

        #region Explorer Methods

        public static void RefreshExplorerProjectContentListView(MelveNexSpace space, MelveNexContentType contentType)
        {
            // The list is looked up by content type in the space's own explorer lists.
            var listView = space.ExplorerLists[contentType];
            if (listView == null)
            {
                Debug.LogError($"Failed to find Explorer project content ListView for MelveNexContentType {contentType}");
                return;
            }

            // The height is the item count times the item height, so 5 items at 72 give 360. The
            // list is sized to show every row, then rebuilt.
            listView.style.height = new StyleLength(listView.itemsSource.Count * listView.itemHeight);
            listView.Rebuild();
        }

        /// <summary>
        /// Adds a list to to the collab menu.
        /// </summary>
        public static void AddUserListToCollabMenu(List<LobbyMember> userList, ListView listView)
        {
            // Resolves to the LobbyMember overload, which shows names in player colours.
            UIToolkitStaticLists.SetupContentList(userList, listView);
        }

        public static void AddSessionsListToCollabMenu(List<Lobby> sessionsList, ListView listView)
        {
            // Resolves to the Lobby overload, which shows lobby names.
            UIToolkitStaticLists.SetupContentList(sessionsList, listView);
        }

        #endregion

        #region Explorer and Collapse GUI

        public static void ActivateExplorerTab(ExplorerTab explorerTab) => UIToolkitExplorer.ActivateExplorerTab(explorerTab);

        public static async Task CollapseGUI() => await UIToolkitCommonEvents.CollapseGUI();

        public static async Task OpenLocalExplorer() => await UIToolkitCommonEvents.OpenLocalExplorer();

        public static async Task OpenRemoteExplorer() => await UIToolkitCommonEvents.OpenRemoteExplorer();

        public static void OpenExplorer() => UIToolkitCommonEvents.OpenExplorer(explorerTab: ExplorerTab.Local);

        public static void OpenInspector() => UIToolkitCommonEvents.OpenInspector();

        #endregion

        #region Inspector
        public static VisualElement CreateBlockVisualElement(BaseBlock block) => UIToolkitBlocks.CreateBlockVisualElement(block);

        public static void AddBlockVisualElementToInspector(BaseBlock block) => UIToolkitBlocks.AddBlockVisualElementToInspector(block);

        public static void RemoveBlockVisualElementFromInspector(BaseBlock block) => UIToolkitBlocks.RemoveBlockVisualElementFromInspector(block);

        /// <summary>
        /// The inspector shows the blocks of the selected content's annotation, so they are rebuilt
        /// in their current order.
        /// </summary>
        public static void RefreshAnnotationBlocksInInspector(MelveNexAnnotation annotation) => UIToolkitInspector.RefreshInspectorBlocks();


        public static void UpdateModifiersList(MelveNexContentBase content) =>
            UIToolkitInspector.UpdateModifiersList(content);

        #endregion

        #region Getters And Setters

        /// <summary>
        /// The same space metadata is handed to the explorer first and then to the inspector.
        /// </summary>
        public static void GUITargetSpaceMeta(SpaceMetaData spaceMeta)
        {
            UIToolkitExplorer.ExplorerTargetSpaceMeta(spaceMeta);
            UIToolkitInspector.InspectorTargetSpaceMeta(spaceMeta);
        }

        private static MelveNexContentBase _guiTargetContent;

        /// <summary>
        /// The setter forwards the value to the explorer and then to the inspector. It shows the
        /// deselect-all button only while a value is set, so assigning null hides it.
        /// </summary>
        public static MelveNexContentBase GUITargetContent
        {
            get => _guiTargetContent;
            set
            {
                _guiTargetContent = value;
                UIToolkitExplorer.ExplorerTargetContent(value);
                UIToolkitInspector.InspectorTargetContent(value);
                
                UIToolkitElementsQueries.UIToolkitElements.DeselectAllButton.style.display = value == null
                    ? DisplayStyle.None
                    : DisplayStyle.Flex;
            }
        }

        /// <summary>
        /// Read live from the inspector; it is not stored here.
        /// </summary>
        public static BlockControl SelectedBlockControl  => UIToolkitInspector.SelectedBlockControl;

        /// <summary>
        /// With a block, its element is made active and highlighted. Scrolling is then tried in
        /// both the inspector scroll view and the annotation blocks scroll view. A null block skips
        /// all of this and is passed straight to the inspector's refresh.
        /// </summary>
        public static BlockControl RefreshSelectedBlock(AnnotationBaseBlock block)
        {
            if (block != null)
            {
                block.VisualElement.SetActive(true);
                block.VisualElement.HighlightFor2Seconds();
                UIToolkitHelper.TryToScrollTo(UIToolkitElementsQueries.UIToolkitElements.InspectorScrollView, block.VisualElement);
                UIToolkitHelper.TryToScrollTo(UIToolkitElementsQueries.UIToolkitElements.AnnotationInspectorBlocksScrollView, block.VisualElement);
            }
            return UIToolkitInspector.RefreshSelectedBlock(block);
        }
        #endregion

        /// <summary>
        /// A public delegate field with no initializer, so it is null until something assigns it.
        /// </summary>
        public static Action<BlockControl> ApplyModsToGUISubset;
    }
}
