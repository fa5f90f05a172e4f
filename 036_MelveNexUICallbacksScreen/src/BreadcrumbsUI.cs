/*
 * Builds a row of eight breadcrumb controls under the breadcrumbs container and then, every 100
 * ms, rebuilds a list of content from the current selection up through its ancestors, showing one
 * control per entry. The buttons, toggles, controls and content entries all share the same index.
 * Clicking a button selects the content at its index. Turning a toggle on opens a shared list of
 * sibling contents or blocks, and a pointer press on any open root turns every toggle off.
 * RegisterBreadCrumbs fills the control lists, so it has to run before anything else here reads
 * them.
 */
using System.Collections.Generic;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.UI.UIActions.Dynamic;
using UnityEngine.UIElements;
using MelveNex.API.Selection;
using WelveNia;
using WelveNia.Container.Lists;
using WelveNia.InputControls.Advanced;
using UnityEngine;

namespace MelveNex.UI.Callbacks.Screen
{
    public static class BreadcrumbsUI
    {
        /// <summary>
        /// These are parallel lists filled once in RegisterBreadCrumbs, so entry i of each list
        /// belongs to the same breadcrumb control.
        /// </summary>
        private static readonly List<Button> BreadcrumbsButtons = new();
        private static readonly List<Toggle> BreadcrumbsToggles = new();
        private static readonly List<BreadcrumbsControls> BreadcrumbsControlsList = new();

        /// <summary>
        /// This list is cleared and refilled on each timer tick, so click and toggle handlers read
        /// whatever the latest tick stored at their index.
        /// </summary>
        private static readonly List<MelveNexContentBase>
            MelveNexContentForBreadcrumbs = new(); // [Selected, Parent, Grandparent...]

        /// <summary>
        /// While this is true, at most three crumbs are shown, however long the chain is.
        /// </summary>
        private static bool _collapsed = true;

        public static void RegisterBreadCrumbs()
        {
            // Eight controls is the cap on how many crumbs can ever show. The first control is
            // hidden through visibility so it keeps its layout space, and the rest use display
            // None so they take no space.
            for (var i = 0; i < 8; i++)
            {
                var breadcrumb = new BreadcrumbsControls();
                if (i < 1)
                {
                    breadcrumb.style.visibility = Visibility.Hidden;
                }
                else
                {
                    breadcrumb.style.display = DisplayStyle.None;
                }
                BreadcrumbsControlsList.Add(breadcrumb);
                BreadcrumbsButtons.Add(breadcrumb.Button);
                BreadcrumbsToggles.Add(breadcrumb.Toggle);
                UIToolkitElements.BreadCrumbsContainer.Add(breadcrumb);
            }

            // The breadcrumbs are polled every 100 ms instead of reacting to selection changes,
            // and each tick rewrites all eight controls.
            UIToolkitScheduler.MasterVisualElement.schedule.Execute(UpdateBreadcrumb).Every(100);

            for (var i = 0; i < BreadcrumbsButtons.Count; i++)
            {
                var button = BreadcrumbsButtons[i];
                var toggle = BreadcrumbsToggles[i];

                // A per-iteration copy is needed because the for-loop variable is shared, so
                // without it every closure would see the final value.
                var iCopy = i;
                button.clicked += async () =>
                {
                    // The content is looked up at click time, so it reflects the last refresh
                    // rather than the state at registration.
                    var content = MelveNexContentForBreadcrumbs[iCopy];
                    // An annotation crumb selects its active block, if it has one, instead of
                    // selecting the annotation itself; with no active block the click does
                    // nothing.
                    if (content is MelveNexAnnotation annotation)
                    {
                        if (annotation.ActiveBlock is { } block)
                        {
                            await SelectionAPI.SelectBlock(block);
                        }
                        return;
                    }

                    await SelectionAPI.SelectContent(content);
                };

                var iCopy2 = i;
                toggle.RegisterValueChangedCallback(evt => OpenList(evt, iCopy2));
            }

            foreach (var root in UIToolkitElements.OpenRoots)
            {
                // A press anywhere on an open root sets every toggle to false, which, for a toggle
                // that was on, runs OpenList and hides the shared list.
                root.RegisterCallback<PointerDownEvent>(_ =>
                {
                    foreach (var toggle in BreadcrumbsToggles)
                    {
                        toggle.value = false;
                    }
                });
            }
        }

        private static void UpdateBreadcrumb(TimerState obj)
        {
            // This walks up the parent chain and stops when the parent has no parent of its own,
            // so the topmost ancestor is never added. For a chain Selected→A→Root it adds Selected
            // and recurses into A. A's parent Root has no parent, so the walk stops and the list
            // is [Selected, A].
            void ExtractAllBreadcrumbs(Breadcrumbs breadcrumbs)
            {
                MelveNexContentForBreadcrumbs.Add(breadcrumbs.ThisBreadcrumb);
                var parent = breadcrumbs.ParentBreadcrumb;
                if (parent?.Breadcrumbs.ParentBreadcrumb == null)
                {
                    return;
                }

                ExtractAllBreadcrumbs(parent.Breadcrumbs);
            }

            MelveNexContentForBreadcrumbs.Clear();

            if (GlobalSelector.AnyContentOrBlockIsSelected)
            {
                var selectedContent = GlobalSelector.SelectedContent;
                ExtractAllBreadcrumbs(selectedContent.Breadcrumbs);

                InsertBreadCrumbsForSpecialContents(selectedContent);
            }

            // Zero visible crumbs when nothing is selected, so every control gets hidden below.
            var n = GlobalSelector.AnyContentOrBlockIsSelected ? MelveNexContentForBreadcrumbs.Count : 0;

            // For example, with five entries while collapsed, only indices 0–2 are shown.
            if (_collapsed && n > 3)
            {
                n = 3;
            }

            // The highest visible control becomes the root crumb, and its dropdown toggle is
            // hidden further down.
            UIToolkitElements.RootBreadCrumb = n > 0 ? BreadcrumbsControlsList[n - 1] : null;
            // Iterating from the top down makes index 0 run last, so the repaint of index 1 that
            // the leaf step does for annotations is not overwritten.
            for (var i = BreadcrumbsButtons.Count - 1; i >= 0; i--)
            {
                if (i < n)
                {
                    if (i < 1)
                    {
                        BreadcrumbsButtons[i].parent.style.visibility = Visibility.Visible;
                    }
                    else
                    {
                        BreadcrumbsButtons[i].parent.style.display = DisplayStyle.Flex;
                    }

                    var melveNexContent = MelveNexContentForBreadcrumbs[i];
                    var breadcrumbControl = BreadcrumbsControlsList[i];

                    if (i == 0)
                    {
                        DealWithLeafBreadcrumb(melveNexContent, i);
                    }
                    else
                    {
                        // Ancestor crumbs get StyleKeyword.Null as their colour and a plain short
                        // name.
                        breadcrumbControl.PaintBreadcrumb(StyleKeyword.Null, melveNexContent.ShortName,
                            melveNexContent.Type);
                    }
                    BreadcrumbsToggles[i].style.display = breadcrumbControl == UIToolkitElements.RootBreadCrumb
                        ? DisplayStyle.None
                        : DisplayStyle.Flex;
                }
                else
                {
                    if (i < 1)
                    {
                        BreadcrumbsButtons[i].parent.style.visibility = Visibility.Hidden;
                    }
                    else
                    {
                        BreadcrumbsButtons[i].parent.style.display = DisplayStyle.None;
                    }
                }
            }
        }

        /// <summary>
        /// Paints the index-0 crumb according to its content kind. A geo model is not repainted
        /// here. An annotation gets a coloured "Block:" label built from its active block and also
        /// recolours the next crumb yellow. Anything else gets a yellow label.
        /// </summary>
        private static void DealWithLeafBreadcrumb(MelveNexContentBase content, int i)
        {
            var shortName = content.ShortName;
            var type = content.Type;

            switch (content)
            {
                case MelveNexGeoModel _:
                    break;

                case MelveNexAnnotation annotation:
                    //Format: Block:Spacename // Type:content Name
                    var blockPostFix = "Block";
                    var block = annotation.ActiveBlock;
                    BreadcrumbsControlsList[i]
                        .PaintBreadcrumb(WelveNixColors.Blue2,
                            "<color=#649D9FFF>" + blockPostFix + ": " + shortName + "</color>",
                            block);
                    // This reads index i + 1, so an entry must follow the annotation; the
                    // insertion step places the selected content there.
                    var leafContent = MelveNexContentForBreadcrumbs[i + 1];
                    BreadcrumbsControlsList[i + 1]
                        .PaintBreadcrumb(WelveNixColors.Yellow,
                            "<color=" + WelveNixColors.YellowHex + ">" + leafContent.ShortName + "</color>",
                            leafContent.Type);

                    break;

                default:
                    BreadcrumbsControlsList[i]
                        .PaintBreadcrumb(WelveNixColors.Yellow,
                            "<color=" + WelveNixColors.YellowHex + ">" + shortName + "</color>",
                            type);
                    break;
            }
        }

        private static void InsertBreadCrumbsForSpecialContents(MelveNexContentBase melveNexContent)
        {
            // The guards are checked in order, so a linked annotation with an active block wins
            // over a geo model. Either match shifts every existing entry up by one; a geo model is
            // inserted again at index 0, in front of its own entry. When neither matches, the list
            // is unchanged.
            switch (true)
            {
                case true when melveNexContent.LinkedAnnotation is { IsBlockActive: true } annotation:
                    MelveNexContentForBreadcrumbs.Insert(0, annotation);
                    break;
                case true when melveNexContent is MelveNexGeoModel geomodel:
                    MelveNexContentForBreadcrumbs.Insert(0, geomodel);
                    break;
            }
        }

        /// <summary>
        /// First moves the shared list so it sits just before the toggle that fired. An annotation
        /// lists its blocks, and any other content lists the contents of its space, passing its
        /// type and the sidebar list kind. The index is a crumb index and is read against the
        /// latest refresh.
        /// </summary>
        internal static void OpenList(ChangeEvent<bool> evt, int melveNexBreadcrumbsIdx)
        {
            UIToolkitElements.BreadCrumbList.MoveElementToPosition(
                UIToolkitElements.BreadCrumbList.parent, evt.target as VisualElement,
                WelveNixVisualElement.RelativePosition.Before);
            if (evt.newValue)
            {
                var melveNexContent = MelveNexContentForBreadcrumbs[melveNexBreadcrumbsIdx];
                if (melveNexContent is MelveNexAnnotation annotation)
                {
                    DynamicLists.SetupBlocksList(annotation, UIToolkitElements.BreadCrumbList.ListView);
                }
                else
                {
                    DynamicLists.SetupContentList(melveNexContent.Space.Contents,
                        UIToolkitElements.BreadCrumbList.ListView, melveNexContent.Type, ExplorerListTypes.Sidebar);
                }

                // The list view is rebuilt after setup so it shows the newly assigned items before
                // it is made visible.
                UIToolkitElements.BreadCrumbList.ListView.Rebuild();
                UIToolkitElements.BreadCrumbList.style.display = DisplayStyle.Flex;
            }
            else
            {
                UIToolkitElements.BreadCrumbList.style.display = DisplayStyle.None;
            }
        }
    }
}
