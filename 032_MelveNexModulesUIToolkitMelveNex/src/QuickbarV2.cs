/*
 * Moves the inspector's visible QuickBarPanel elements into icon buttons on a quick bar, and later
 * puts them back where they came from. Setup must run first, because it supplies the quick bar
 * area and the inspector root that the other methods use. CreateQuickBarButtonsPerInspectorPanel
 * records each panel's parent and index in its Aux fields before reparenting it, and
 * MoveInspectorControlsToMainFrame uses those values to restore it. ShowOrHideInspectorControl
 * opens one panel at a time through transition triggers and remembers it in _lastPanelOpened, so a
 * rebuild can reopen it and UpdateVerticalTranslateOfShownQuickControl can lift it when it sits
 * low on screen.
 */
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Modules.UIToolkitMelveNex.Tooltips;
using WelveNia;
using WelveNia.Container;
using WelveNia.InputControls.Buttons;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using VisualElement = UnityEngine.UIElements.VisualElement;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    public static class QuickbarV2
    {
        #region Fields

        /// <summary>
        /// Maps each panel currently in the quick bar to its button; it is cleared and refilled on
        /// every rebuild.
        /// </summary>
        internal static readonly Dictionary<QuickBarPanel, IconButtonWithLabel> QuickBarButtons = new();
        /// <summary>
        /// UpdateActiveInspectorItems rebuilds the quick bar only while this is QuickBar.
        /// </summary>
        private static InspectorControlsLocation _location = InspectorControlsLocation.QuickBar;

        private static VisualElement _quickBarArea;

        /// <summary>
        /// Only checked for null before a rebuild; the scan itself runs over _wholeInspector.
        /// </summary>
        private static VisualElement _activeInspector;
        private static VisualElement _wholeInspector;

        /// <summary>
        /// The panel the user last opened; a rebuild reopens it, and both closing it and collapsing
        /// the inspector reset this to null.
        /// </summary>
        private static VisualElement _lastPanelOpened;
        private static QuickBarPanel _shownQuickControl;
        private static IconButtonWithLabel _buttonForLastOpenedPanel;

        /// <summary>
        /// Panels taken out of the inspector, in the order they were moved; a nonempty list means
        /// the quick bar is already built.
        /// </summary>
        private static readonly List<QuickBarPanel> InspectorItemsInQuickBar = new();
        /// <summary>
        /// These panels are never moved, but every toggle gives them the closing trigger along with
        /// the moved panels.
        /// </summary>
        private static readonly List<QuickBarPanel> PermanentInspectorItemsInQuickBar = new();

        #endregion


        internal static void Setup()
        {
            _quickBarArea = UIToolkitElements.InspectorButtons;
            _wholeInspector = UIToolkitElements.InspectorContent;

            PermanentInspectorItemsInQuickBar.Add(UIToolkitElements.GizmoQuickBarControlQB);
            PermanentInspectorItemsInQuickBar.Add(UIToolkitElements.GizmoQuickBarControlInspector);
        }

        internal static void UpdateActiveInspectorItems([CanBeNull] VisualElement newInspector)
        {
            // The quick bar must be emptied first, because MoveInspectorControlsToQuickBar does
            // nothing while InspectorItemsInQuickBar holds panels. Passing false leaves _location
            // unchanged, so the check below still sees where the controls should live.
            MoveInspectorControlsToMainFrame(false);
            if (_location == InspectorControlsLocation.QuickBar)
                MoveInspectorControlsToQuickBar(newInspector, false);
        }


        internal static void
            MoveInspectorControlsToQuickBar(VisualElement newSpecificInspector, bool collapsingInspector = false)
        {
            // Returning here makes repeated calls do nothing while panels are already in the quick
            // bar.
            if (InspectorItemsInQuickBar.Count != 0) return;

            _location = InspectorControlsLocation.QuickBar;
            _quickBarArea.Clear();
            // Forgetting the last panel stops the rebuild below from reopening it.
            if (collapsingInspector)
                _lastPanelOpened = null;

            // A null argument keeps the previous inspector; CollapseInspector passes null.
            if (newSpecificInspector != null) _activeInspector = newSpecificInspector;

            if (_activeInspector != null) CreateQuickBarButtonsPerInspectorPanel(_wholeInspector);
        }

        internal static void MoveInspectorControlsToMainFrame(bool notify = true)
        {
            // Only explicit calls set MainFrame; UpdateActiveInspectorItems passes false.
            if (notify) _location = InspectorControlsLocation.MainFrame;
            if (InspectorItemsInQuickBar == null) return;
            // Each panel's index was read just before it left its parent, so undoing the moves
            // from last to first restores each sibling list. Example: with siblings A,P1,B,P2, P1
            // is recorded at 1, then P2 at 2. Reinserting P2 at 2 and then P1 at 1 gives A,P1,B,P2
            // again, while forward order would give A,P1,P2,B.
            for (var index = InspectorItemsInQuickBar.Count - 1; index >= 0; index--)
            {
                QuickBarPanel child = InspectorItemsInQuickBar[index];
                child.RemoveFromClassList("quickbar-inspector-control");
                child.RemoveTransitionTrigger(TransitionTiming.Default);
                // Clears any upward offset set by UpdateVerticalTranslateOfShownQuickControl.
                child.style.translate = new StyleTranslate(new Translate(0, 0));
                // The block list was moved into the scroll view when this panel went to the quick
                // bar; this returns it to its inspector parent.
                if (child.IsBlockContainer)
                    UIToolkitElements.AnnotationInspectorBlocksParent.Add(UIToolkitElements
                        .AnnotationInspectorBlocks);
                // Inserting the panel into its recorded parent also takes it out of its button,
                // since a UI Toolkit element has only one parent.
                child.AuxVisualElement.Insert(child.AuxInt, child);
            }

            InspectorItemsInQuickBar.Clear();
            _quickBarArea.Clear();
        }

        private static void CreateQuickBarButtonsPerInspectorPanel(VisualElement parent)
        {
            QuickBarButtons.Clear();
            parent.Query<QuickBarPanel>().ForEach(quickBarPanel =>
            {
                // Empty panels, hidden panels and panels whose direct parent is hidden get no
                // button. Only inline display styles are checked here.
                if (quickBarPanel.childCount == 0) return;
                bool notDisplayed = quickBarPanel.style.display == DisplayStyle.None;
                bool parentNotDisplayed = quickBarPanel.parent.style.display == DisplayStyle.None;
                if (notDisplayed || parentNotDisplayed)
                {
                    return;
                }

                // MoveInspectorControlsToMainFrame later reads these Aux values to put the panel
                // back.
                quickBarPanel.AuxVisualElement = quickBarPanel.parent;
                quickBarPanel.AuxInt = quickBarPanel.parent.IndexOf(quickBarPanel);
                InspectorItemsInQuickBar.Add(quickBarPanel);
                IconButtonWithLabel quickBarButton = CreateQuickBarButton(quickBarPanel.Label, quickBarPanel.Icon,
                    quickBarPanel.GetLiquidpediaEntryFromChild(), quickBarPanel);
                _quickBarArea.Add(quickBarButton);
                if (quickBarPanel.IsBlockContainer)
                    UIToolkitElements.AnnotationInspectorBlocksScrollView.Add(UIToolkitElements
                        .AnnotationInspectorBlocks);
                QuickBarButtons.Add(quickBarPanel, quickBarButton);

                // The freshly built button starts inactive, so toggling it turns it on and reopens
                // the panel that was open before the rebuild.
                if (_lastPanelOpened == quickBarPanel)
                    ShowOrHideInspectorControl(quickBarPanel, quickBarButton);
            });
        }

        private static IconButtonWithLabel CreateQuickBarButton(string label, VisualElement icon,
            LiquidpediaEntry liquidpediaEntry, QuickBarPanel inspectorControl)
        {
            IconButtonWithLabel quickBarButton = new()
            {
                name = "QB-button: " + inspectorControl.name,
                WelveNixMods = inspectorControl.WelveNixMods,
                ControlHideMode = UIControlsHideType.Display
            };
            if (liquidpediaEntry != null)
            {
                quickBarButton.SetTooltip(liquidpediaEntry.Tooltip);
                quickBarButton.AddManipulator(new TooltipManipulatorPro(liquidpediaEntry));
            }

            quickBarButton.Icon.style.backgroundImage = icon.style.backgroundImage;
            if (label == "Selected Block")
                quickBarButton.Icon.style.unityBackgroundImageTintColor = new StyleColor(new Color(0.39215687f,
                    0.6156863f, 0.62352943f, 1f));
            quickBarButton.SetLabel(label);
            quickBarButton.HideLabel();
            // Adding the panel here removes it from the inspector; the trigger below keeps it
            // closed until it is shown.
            quickBarButton.Add(inspectorControl);

            inspectorControl.AddToClassList("quickbar-inspector-control");
            inspectorControl.AddToClassList("transition-panel");
            inspectorControl.AddToClassList("qb-element-close-pivot-right");
            inspectorControl.AddTransitionTrigger(TransitionTiming.Default);
            quickBarButton.Button.clicked += () => { ShowOrHideInspectorControl(inspectorControl, quickBarButton); };

            return quickBarButton;
        }


        public static void ShowOrHideInspectorControl(QuickBarPanel element, IconButtonWithLabel iconButton)
        {
            var active = !iconButton.IsActiveTab;
            iconButton.SetActive(active);

            // Every panel gets the closing trigger first, including this one. The trigger is then
            // removed only from the clicked panel, and only when its button became active, so only
            // that panel opens.
            InspectorItemsInQuickBar.ForEach(elementToClose
                => elementToClose.AddTransitionTrigger(TransitionTiming.Default));
            PermanentInspectorItemsInQuickBar.ForEach(elementToClose
                => elementToClose.AddTransitionTrigger(TransitionTiming.Default));

            WelveNixVisualElementContainer.CloseAllAttachedPanelsIn(WelveNixVisualElementContainer
                .PanelLocation.Background);

            if (iconButton.IsActiveTab)
            {
                _lastPanelOpened = element;
                _buttonForLastOpenedPanel = iconButton;
                // The panel is positioned before its trigger is removed, so it opens at the
                // shifted place.
                UpdateVerticalTranslateOfShownQuickControl();
                element.RemoveTransitionTrigger(TransitionTiming.Default);
            }
            else
                _lastPanelOpened = null;
        }

        internal static void UpdateVerticalTranslateOfShownQuickControl()
        {
            if (_lastPanelOpened == null) return;

            // Under OpenXR the right panel is the reference frame instead of the screen.
            VisualElement panelForHeight =
                AppConfig.Platform == Platform.OpenXR
                    ? UIToolkitElements.XRPrimaryRightPanel
                    : UIToolkitElements.Screen;
            float screenHeight = (panelForHeight).worldBound.height;

            // Only panels whose top lies in the lower half are moved. Example: a reference yMin of
            // 0, a panel height of 300 and an icon height of 40 give 0 - 300 + 40 = -260. The
            // panel is lifted by 260, so its lower edge ends 40 below its former top edge.
            if (_lastPanelOpened.worldBound.y > screenHeight / 2)
            {
                float panelHeight = _lastPanelOpened.worldBound.height;

                // worldBound can be NaN before layout has run; fixed fallback values keep the
                // translate finite.
                if (float.IsNaN(panelHeight))
                {
                    Debug.LogError("Overriding NaN element.worldBound.height for " + _lastPanelOpened.name);
                    panelHeight = 61;
                }

                float spaceLeftToFillHeight = panelForHeight.worldBound.yMin;

                if (float.IsNaN(spaceLeftToFillHeight))
                {
                    Debug.LogError("Overriding NaN panelForHeight.worldBound.yMin for " + panelForHeight.name);
                    spaceLeftToFillHeight = 0;
                }

                float iconHeight = _buttonForLastOpenedPanel.worldBound.height;

                if (float.IsNaN(iconHeight))
                {
                    Debug.LogError("Overriding NaN iconButton.worldBound.height for " +
                                   _buttonForLastOpenedPanel.name);
                    iconHeight = 40;
                }

                float verticalTranslate = spaceLeftToFillHeight - panelHeight + iconHeight;
                _lastPanelOpened.style.translate = new StyleTranslate(new Translate(0, verticalTranslate));
            }
        }
    }
}
