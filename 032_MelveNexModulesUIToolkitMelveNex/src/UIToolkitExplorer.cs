/*
 * Drives the explorer side panel by wiring four tab buttons to tab switches and showing one tab's
 * controls at a time. Every tab activation first calls ResetExplorer, which hides all tab-specific
 * elements and clears the selected-tab class. The activation then makes its own subset visible,
 * marks its button and records the tab in OtherVolatileState.SelectedExplorerTab.
 * ExplorerTargetSpaceMeta and ExplorerTargetContent let other code bring an item into view by
 * switching to the Projects or Local Data tab and selecting it in its list. UIToolkitExplorerSetup
 * must run before the tab buttons respond to clicks.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using UnityEngine.UIElements;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    public static class UIToolkitExplorer
    {
        /// <summary>
        /// Maps six content types to explorer list-view names. A type not listed has no entry, so
        /// reading it with the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<MelveNexContentType, string> ProjectContentListViews = new()
        {
            { MelveNexContentType.WellFluidAllocation, "explorer-annotations" },
            { MelveNexContentType.Surface3D, "explorer-surfaces" },
            { MelveNexContentType.Volume3D, "explorer-volume" },
            { MelveNexContentType.WellTrajectory, "explorer-wells" },
            { MelveNexContentType.Analysis, "explorer-analysis" },
            { MelveNexContentType.Space, "explorer-spaces" },
        };

        /// <summary>
        /// Its only step is registering the tab button handlers. Those are added with +=, so each
        /// extra call adds another handler to every button, and one click then runs the tab switch
        /// more than once.
        /// </summary>
        public static void UIToolkitExplorerSetup()
        {
            RegisterExplorerTabButtons();
        }

        internal static void ExplorerTargetSpaceMeta(SpaceMetaData spaceMeta)
        {
            // A null target clears the projects list selection without raising selection events
            // and leaves the current tab as it is.
            if (spaceMeta == null)
            {
                UIToolkitElementsQueries.UIToolkitElements.ExplorerAvailableProjectsList.SetSelectionWithoutNotify(null);
                return;
            }
            
            // The tab is switched before selecting because ResetExplorer hides the projects list
            // on every other tab.
            ActivateExplorerTab(ExplorerTab.Projects);

            // The item is looked up in the list's current items source; IndexOf gives -1 when the
            // item is not in that source.
            var index = UIToolkitElementsQueries.UIToolkitElements.ExplorerAvailableProjectsList.itemsSource.IndexOf(spaceMeta.AvailableProjectItem);
            // Selection is set without notify, so selection-changed callbacks on this list do not
            // fire when other code targets a space.
            UIToolkitElementsQueries.UIToolkitElements.ExplorerAvailableProjectsList.SetSelectionWithoutNotify(new[] { index });
        }

        internal static void ExplorerTargetContent(MelveNexContentBase content)
        {
            // Any non-null content switches to Local Data even when it has no list view, so the
            // tab can change although nothing gets selected.
            if(content != null) ActivateExplorerTab(ExplorerTab.LocalData);
            if(content?.ExplorerListView == null) return;
            
            var contentListView = content.ExplorerListView;
            var targetIndex = contentListView.itemsSource.IndexOf(content);
            
            var currentIndex = contentListView.selectedIndex;
            // SetSelection here notifies listeners, unlike the projects path, so the early return
            // keeps callbacks from running when the row is already the current one.
            if(targetIndex == currentIndex) return;
            
            contentListView.SetSelection(targetIndex);
        }

        private static void RegisterExplorerTabButtons()
        {
            // The projects tab button is reached through its Button member, while the other three
            // are used as buttons directly.
            UIToolkitElementsQueries.UIToolkitElements.ProjectsTabButton.Button.clicked += () => ActivateExplorerTab(ExplorerTab.Projects);
            UIToolkitElementsQueries.UIToolkitElements.LocalDataTabButton.clicked += () => ActivateExplorerTab(ExplorerTab.LocalData);
            UIToolkitElementsQueries.UIToolkitElements.AnnotationsTabButton.clicked += () => ActivateExplorerTab(ExplorerTab.Annotations);
            UIToolkitElementsQueries.UIToolkitElements.AnalysisTabButton.clicked += () => ActivateExplorerTab(ExplorerTab.Analysis);
        }

        public static void ActivateExplorerTab(ExplorerTab explorerTab)
        {
            switch (explorerTab)
            {
                case ExplorerTab.Projects:
                    ActivateProjectsTab();
                    break;
                case ExplorerTab.LocalData:
                    ActivateLocalDataTab();
                    break;
                case ExplorerTab.Annotations:
                    ActivateAnnotationsTab();
                    break;
                case ExplorerTab.Analysis:
                    ActivateAnalysisTab();
                    break;
                default:
                    // Any value outside the four handled tabs throws instead of silently leaving
                    // the panel unchanged.
                    throw new ArgumentOutOfRangeException(nameof(explorerTab), explorerTab, null);
            }
        }

        private static void ActivateProjectsTab()
        {
            // The reset must come first because it hides everything; running it after the lines
            // below would hide the projects list again.
            ResetExplorer();
            UIToolkitElementsQueries.UIToolkitElements.ExplorerTabLabel.text = "Remote Explorer";
            UIToolkitElementsQueries.UIToolkitElements.ExplorerAvailableProjectsList.style.display = DisplayStyle.Flex;
            // SortList uses visibility rather than display, so hiding it keeps its layout space.
            // ResetExplorer does not touch it, so the Projects and Local Data tabs set it
            // explicitly.
            UIToolkitElementsQueries.UIToolkitElements.SortList.style.visibility = Visibility.Visible;
            UIToolkitElementsQueries.UIToolkitElements.AddExplorerButton.style.display = DisplayStyle.Flex;
            UIToolkitElementsQueries.UIToolkitElements.DeleteExplorerButton.style.display = DisplayStyle.Flex;
            UIToolkitElementsQueries.UIToolkitElements.ProjectsTabButton.Button.AddToClassList("tab-v-left-selected");
            
            // The selected tab is recorded last, after the panel already matches it.
            OtherVolatileState.SelectedExplorerTab = ExplorerTab.Projects;
        }
        
        private static void ActivateLocalDataTab()
        {
            ResetExplorer();
            UIToolkitElementsQueries.UIToolkitElements.ExplorerTabLabel.text = "Local Explorer";
            // This query has no root element, unlike the spaces-elements query below, which
            // searches only inside ExplorerMainFrame.
            UIToolkitQueries.QueryAll<VisualElement>("local-data-elements")
                .ForEach(element => element.style.display = DisplayStyle.Flex);
            UIToolkitQueries.QueryAll<VisualElement>(UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame, "spaces-elements")
                .ForEach(group => group.style.display = DisplayStyle.Flex);
            UIToolkitElementsQueries.UIToolkitElements.LocalDataTabButton.AddToClassList("tab-v-left-selected");
            UIToolkitElementsQueries.UIToolkitElements.SortList.style.visibility = Visibility.Hidden;
            UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame.style.display = DisplayStyle.Flex;
            UIToolkitElementsQueries.UIToolkitElements.ExplorerDataImporter.style.display = DisplayStyle.Flex;
            // The add button gets both ShowControl(true) and a Flex display, mirroring the
            // HideControl and None pair in ResetExplorer.
            UIToolkitElementsQueries.UIToolkitElements.AddObject3DButton.ShowControl(true);
            UIToolkitElementsQueries.UIToolkitElements.AddObject3DButton.style.display = DisplayStyle.Flex;
            UIToolkitElementsQueries.UIToolkitElements.ExplorerUnloadSpace.style.display = DisplayStyle.Flex;
            
            OtherVolatileState.SelectedExplorerTab = ExplorerTab.LocalData;
        }

        /// <summary>
        /// Despite the Obsolete mark, this is still reached through its tab button and
        /// ActivateExplorerTab. It shows the space and annotation groups plus the add and delete
        /// buttons.
        /// </summary>
        [Obsolete]
        internal static void ActivateAnnotationsTab()
        {
            ResetExplorer();
            UIToolkitElementsQueries.UIToolkitElements.ExplorerTabLabel.text = "Annotations Explorer";
            UIToolkitQueries.QueryAll<VisualElement>(UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame, "spaces-elements")
                .ForEach(group => group.style.display = DisplayStyle.Flex);
            UIToolkitQueries.QueryAll<VisualElement>(UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame, "annotations-elements")
                .ForEach(element => element.style.display = DisplayStyle.Flex);
            UIToolkitElementsQueries.UIToolkitElements.AnnotationsTabButton.AddToClassList("tab-v-left-selected");
            UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame.style.display = DisplayStyle.Flex;
            UIToolkitElementsQueries.UIToolkitElements.AddExplorerButton.style.display = DisplayStyle.Flex;
            UIToolkitElementsQueries.UIToolkitElements.DeleteExplorerButton.style.display = DisplayStyle.Flex;

            OtherVolatileState.SelectedExplorerTab = ExplorerTab.Annotations;
        }
        
        /// <summary>
        /// Follows the same pattern as the annotations tab, but queries analysis-elements without a
        /// root element.
        /// </summary>
        [Obsolete]
        internal static void ActivateAnalysisTab()
        {
            ResetExplorer();
            UIToolkitElementsQueries.UIToolkitElements.ExplorerTabLabel.text = "Analysis Explorer";
            UIToolkitQueries.QueryAll<VisualElement>("analysis-elements")
                .ForEach(element => element.style.display = DisplayStyle.Flex);
            UIToolkitQueries.QueryAll<VisualElement>(UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame, "spaces-elements")
                .ForEach(group => group.style.display = DisplayStyle.Flex);
            UIToolkitElementsQueries.UIToolkitElements.AnalysisTabButton.AddToClassList("tab-v-left-selected");
            UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame.style.display = DisplayStyle.Flex;
            UIToolkitElementsQueries.UIToolkitElements.AddExplorerButton.style.display = DisplayStyle.Flex;
            UIToolkitElementsQueries.UIToolkitElements.DeleteExplorerButton.style.display = DisplayStyle.Flex;

            OtherVolatileState.SelectedExplorerTab = ExplorerTab.Analysis;
        }

        /// <summary>
        /// Puts the panel into a neutral state shared by all tabs: the main frame, projects list
        /// and per-type object area are hidden and the bottom frame is shown.
        /// </summary>
        internal static void ResetExplorer()
        {
            UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame.style.display = DisplayStyle.None;
            UIToolkitElementsQueries.UIToolkitElements.ExplorerAvailableProjectsList.style.display = DisplayStyle.None;
            UIToolkitElementsQueries.UIToolkitElements.Objects3dByType.style.display = DisplayStyle.None;
            UIToolkitElementsQueries.UIToolkitElements.ExplorerBottomFrame.style.display = DisplayStyle.Flex;
            
            // Each group is found by class name inside ExplorerMainFrame only, so elements with
            // these class names elsewhere are not hidden here.
            var annotationsElements = UIToolkitQueries
                .QueryAll<VisualElement>(UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame, "annotations-elements");
            var localDataElements = UIToolkitQueries
                .QueryAll<VisualElement>(UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame, "local-data-elements");
            var analysisElements = UIToolkitQueries
                .QueryAll<VisualElement>(UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame, "analysis-elements");
            var spacesElements = UIToolkitQueries
                .QueryAll<VisualElement>(UIToolkitElementsQueries.UIToolkitElements.ExplorerMainFrame, "spaces-elements");
            
            annotationsElements.ForEach(element => element.style.display = DisplayStyle.None);
            localDataElements.ForEach(element => element.style.display = DisplayStyle.None);
            analysisElements.ForEach(element => element.style.display = DisplayStyle.None);
            spacesElements.ForEach(element => element.style.display = DisplayStyle.None);

            UIToolkitElementsQueries.UIToolkitElements.AddObject3DButton.HideControl();
            UIToolkitElementsQueries.UIToolkitElements.AddObject3DButton.style.display = DisplayStyle.None;
            UIToolkitElementsQueries.UIToolkitElements.AddExplorerButton.style.display = DisplayStyle.None;
            UIToolkitElementsQueries.UIToolkitElements.DeleteExplorerButton.style.display = DisplayStyle.None;
            UIToolkitElementsQueries.UIToolkitElements.ExplorerUnloadSpace.style.display = DisplayStyle.None;
            UIToolkitElementsQueries.UIToolkitElements.ExplorerDataImporter.style.display = DisplayStyle.None;
            // Removing the selected class from all four buttons means only the button the caller
            // marks again ends up highlighted.
            UIToolkitElementsQueries.UIToolkitElements.ProjectsTabButton.Button.RemoveFromClassList("tab-v-left-selected");
            UIToolkitElementsQueries.UIToolkitElements.AnnotationsTabButton.RemoveFromClassList("tab-v-left-selected");
            UIToolkitElementsQueries.UIToolkitElements.LocalDataTabButton.RemoveFromClassList("tab-v-left-selected");
            UIToolkitElementsQueries.UIToolkitElements.AnalysisTabButton.RemoveFromClassList("tab-v-left-selected");
        }
    }
}
