/*
 * Defines the second tutorial section, which covers the local explorer, selection and deselection;
 * its static constructor builds the steps once. The setup delegate reloads the space, opens the
 * local explorer and registers a space-loaded state check. Private properties re-query the
 * explorer group, the surfaces list and a target mesh on every access, so the steps read the
 * current UI and content each time. After the common steps, the set of selection and deselection
 * steps added depends on AppConfig.Platform, and the helper methods write into the same static
 * Section.
 */
using System;
using System.Linq;
using MelveNex.API.Selection;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;
using WelveNia.Advanced;
using UnityEngine.UIElements;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.UI.Guides.Tutorials.T0
{
    internal static class Tutorial0Section1
    {
        /// <summary>
        /// Filled by the static constructor and then by the two helper methods. It must be assigned
        /// before they run.
        /// </summary>
        internal static readonly GuideSection Section;

        /// <summary>
        /// Recomputed on each access. The UI Toolkit Q call returns the first ExplorerGroup under
        /// the explorer list, or null if none exists yet.
        /// </summary>
        private static ExplorerGroup ExplorerGroup => UIToolkitElements.ExplorerList.Q<ExplorerGroup>();

        /// <summary>
        /// Looks up the child ExplorerList named "Surfaces". The null-conditional operator yields
        /// null while the group itself is missing.
        /// </summary>
        private static ExplorerList SurfacesExplorerList => ExplorerGroup?.Q<ExplorerList>("Surfaces");

        /// <summary>
        /// Selects the static mesh whose content id equals a fixed string. The result is null if
        /// the space is null or no mesh matches, and the search runs again on every access.
        /// </summary>
        private static MelveNexStaticMeshData MeshToSelect =>
            Tutorial0Common.Space?.Contents.StaticMeshes.FirstOrDefault(mesh => mesh.MelveNexContentId.Equals("918051336"));

        #region CONSTRUCTORS

        static Tutorial0Section1()
        {
            // The setup delegate awaits its calls in order, so the state check is registered only
            // after the space has been reloaded and the local explorer opened.
            Section = new GuideSection("Navigating Spaces & Content",
                "",
                async () =>
                {
                    await UIToolkitInterface.CollapseGUI();
                    await Tutorial0Common.ReloadSpace();
                    await UIToolkitInterface.OpenLocalExplorer();
                    // Registers the SpaceLoaded check as a lambda, so
                    // Tutorial0Common.SpaceIsLoaded is evaluated each time the check runs, not
                    // once here.
                    GuidesInterface.SetStateCheck(GuideAppStateCheck.SpaceLoaded, () => Tutorial0Common.SpaceIsLoaded);
                });

            #region Selecting Within A Space Section

            #region LOCAL EXPLORER

            Section.Add(new GuideStep("The Local Explorer",
                null,
                null,
                null,
                () => UIToolkitElements.ExplorerPanel,
                null,
                null,
                null,
                null,
                floatingPanelHeader: "The Local Explorer",
                floatingPanelText: "The local explorer shows all the spaces and data you've <b>loaded into your local workspace.</b> It's organized hierarchically and groups data by type.",
                floatingPanelMoreText: "A space can hold <b>various data types</b> such as meshes, boreholes, or even other spaces as subspaces, all listed under the root space. You can have multiple spaces loaded locally, side-by-side or on the same hierarchical level. \n\nThe local explorer offers several features, like hiding individual data items or groups.  If you have a paid license, you have access to the data import button at the bottom of the explorer."));

            // The predicate reads the toggle's boolean value, which becomes true once the group is
            // expanded. The toggle is reached through ExplorerGroup without a null guard.
            Section.Add(new GuideStep("Expanding Explorer Items",
                null,
                null,
                null,
                () => ExplorerGroup.ExpansionPanelToggle,
                null,
                null,
                () => ExplorerGroup.ExpansionPanelToggle.value,
                () => ExplorerGroup,
                floatingPanelHeader: "Expanding Explorer Items",
                floatingPanelText: "Let's take a look at the contents of our example space.",
                floatingPanelNextActionText: "Expand the space contents to continue."));

            // Both the target and the check tolerate a missing Surfaces list. The predicate
            // returns false instead of throwing until the list exists and its toggle is on.
            Section.Add(new GuideStep("Grouped Data Types",
                null,
                null,
                null,
                () => SurfacesExplorerList?.expansionPanelToggle,
                null,
                null,
                () => SurfacesExplorerList != null && SurfacesExplorerList.expansionPanelToggle.value,
                () => SurfacesExplorerList,
                floatingPanelHeader: "Grouped Data Types",
                floatingPanelText: "Data types are sorted by groups that can be further expanded.",
                floatingPanelNextActionText: "Expand the surfaces group to continue."));

            // Targets the mesh entry's inspector button through two null-conditional steps, so the
            // target is null while the mesh or its explorer item is absent. The step completes
            // once the global selector reports that mesh as selected.
            Section.Add(new GuideStep("Select Individual Data Entries",
                null,
                null,
                null,
                () => MeshToSelect?.ExplorerItem?.OpenInspector,
                null,
                null,
                () => GlobalSelector.IsSelected(MeshToSelect),
                () => MeshToSelect?.ExplorerItem,
                floatingPanelHeader: "Select Individual Data Entries",
                floatingPanelText: "Clicking the <b>'i' button</b> selects an entry and expands the inspector.",
                floatingPanelNextActionText: "Select this entry to continue."));

            Section.Add(new GuideStep("The Breadcrumb Trail",
                null,
                null,
                null,
                () => UIToolkitElements.BreadCrumbsContainer,
                null,
                null,
                null,
                null,
                floatingPanelHeader: "The Breadcrumb Trail",
                floatingPanelText: "This trail is a navigational aid that displays <b>your current location within the hierarchical structure</b> of the locally loaded content.",
                floatingPanelMoreText: "It shows your current selection and the path leading to it, allowing you to <b>easily navigate and select</b> parent items, such as the root space, or other related data entries along the hierarchy. The breadcrumb trail provides a <b>quick and effective way</b> to understand your position within the data structure."));

            // Completes once Tutorial0Common reports the space itself as selected, moving the
            // selection from the mesh up to the root.
            Section.Add(new GuideStep("Selecting via the Breadcrumb Trail",
                null,
                null,
                null,
                () => UIToolkitElements.RootBreadCrumb,
                null,
                null,
                () => Tutorial0Common.SpaceIsSelected,
                null,
                floatingPanelHeader: "Selecting via the Breadcrumb Trail",
                floatingPanelText: "The container at the top of a content hierarchy is always a 'root space'.",
                floatingPanelNextActionText: "Select the root space to continue."));

            // Platform decides the extra steps. UWP gets world selection then deselection, Taction
            // gets deselection only, and Web and iOS get neither. None and any unlisted value
            // throw, which aborts type initialisation.
            switch (AppConfig.Platform)
            {
                case Platform.None:
                    throw new ArgumentOutOfRangeException();

                case Platform.UWP:
                    AddWorldSelectionSteps();
                    AddDeselectionSteps();
                    break;

                case Platform.Taction:
                    AddDeselectionSteps();
                    break;

                case Platform.Web:
                case Platform.iOS:
                    break;

                default:
                    throw new NotImplementedException();
            }

            #endregion

            #endregion
        }
        #endregion

        /// <summary>
        /// Adds in-world interaction steps for platforms where we can interact with the 3D space.
        /// </summary>
        private static void AddWorldSelectionSteps()
        {
            // Method group in the fourth position collapses the GUI. MeshToSelect is dereferenced
            // without a null guard when the world-interactable lambda runs. Completion uses the
            // same selection check as the explorer step.
            Section.Add(new GuideStep("Selecting in 3D",
                null,
                null,
                UIToolkitInterface.CollapseGUI,
                null,
                null,
                () => MeshToSelect.WorldInteractableData,
                () => GlobalSelector.IsSelected(MeshToSelect),
                () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Selecting in 3D",
                floatingPanelText: "WelveNix is built for <b>intuitive 3D interactions</b>. Simply click on content within the 3D view to select it.",
                floatingPanelMoreText: "Spaces are represented by <b>bounding boxes</b>, which you can click to select. Note that these bounding boxes can be deactivated in the inspector. Other content, like meshes, can typically be clicked directly. Whether content can be selected within a space depends on <b>bounding box settings</b>, which can be locked to prevent selection of interior content. By default, you can click on content within a space, but you can also <b>lock the space</b> via the inspector if you want to avoid unintentional selections.",
                floatingPanelNextActionText: "Select the highlighted mesh in the 3D view to continue."));
        }

        /// <summary>
        /// Builds the deselection step. It reads AppConfig.Platform again to pick the wording, so
        /// it supports only the two platforms that call it.
        /// </summary>
        private static void AddDeselectionSteps()
        {
            // Definitely assigned on every path that reaches its use, because the default case
            // throws.
            string deselectKey;

            // Maps the platform to the name of the deselect input: UWP to "ESC" and Taction to
            // "B".
            switch (AppConfig.Platform)
            {
                case Platform.UWP:
                    deselectKey = "ESC";
                    break;

                case Platform.Taction:
                    deselectKey = "B";
                    break;

                default:
                    throw new NotImplementedException();
            }

            string keyOrButton;

            // Picks the noun that matches the input type. Combined with the key above, UWP
            // produces "ESC key" and Taction produces "B button".
            switch (AppConfig.Platform)
            {
                case Platform.UWP:
                    keyOrButton = "key";
                    break;

                case Platform.Taction:
                    keyOrButton = "button";
                    break;

                default:
                    throw new NotImplementedException();
            }

            // The step finishes only when nothing at all is selected. Because each press moves the
            // selection one level up, a selected mesh needs several presses, as the action text
            // says.
            Section.Add(new GuideStep("Deselecting", null, null, null,
                null, null, null,
                () => GlobalSelector.SelectedContent == null,
                () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Deselecting",
                floatingPanelText: $"Press the <b>{deselectKey} {keyOrButton}</b> to deselect content and move to its next parent up in the hierarchy.",
                floatingPanelMoreText: "When nothing is selected, the breadcrumb trail will be empty. Remember that even if you can't locate content in the visual 3D workspace, you can always find and select loaded content in the <b>local explorer</b>.",
                floatingPanelNextActionText: $"Press {deselectKey} {keyOrButton} multiple times to deselect all and continue."));
        }
    }
}
