/*
 * Builds a popup holding a single-selection list view from a UXML template, and lets static
 * methods show, place and hide it. The constructor stores itself as the shared instance, so Open
 * and Close act on the element built last and throw if none was built yet. Close resets the list
 * only while hyperLinkWindowOpen is true, and Open does not change that flag.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI.WelveNia.Container.Blocks
{
    public class HyperLinkPopUpControl : global::WelveNia.WelveNixVisualElement
    {
        public readonly ListView listView;
        public bool hyperLinkWindowOpen;
        public const int FixedItemHeight = 26;
        public const int MaxListHeight = 240;
        private const int MIN_HEIGHT = 24; //at least 1 item should be visible
        public const int MinWidth = 210;
        private static List<VisualElement> _staticElements;
        private global::WelveNia.Container.Blocks.NoteBlockControl _noteBlockControl;

        private static HyperLinkPopUpControl _instance;
        private static ScrollView _scrollView;

        public static void CloseHyperLinkWindow()
        {
            // Returns early when the flag is false, so repeated closes leave the list and its
            // selection alone.
            if (!_instance.hyperLinkWindowOpen)
                return;
            _instance.hyperLinkWindowOpen = false;
            _instance.listView.Clear();
            _instance.listView.RefreshItems();
            _instance.style.display = DisplayStyle.None;
            _instance.listView.selectedIndex = -1;
        }

        public static void OpenHyperLinkWindow(VisualElement parentElement)
        {
            _instance.style.display = DisplayStyle.Flex;
            var boundsInPanel = parentElement.worldBound;
            // Places the list above the parent: a parent at y 300 gives a top of 300 - 26 - 34 =
            // 240.
            _instance.listView.style.top = boundsInPanel.y - FixedItemHeight - 34;
            // Shifts the list left by the minimum width, so a parent at x 500 gives a left of 290.
            _instance.listView.style.left = boundsInPanel.x - MinWidth;
            _instance.style.height = StyleKeyword.Auto; //for autosizing
        }

        public static List<VisualElement> StaticElements
        {
            get
            {
                // Adds one placeholder named External Link the first time it is read while empty;
                // each constructor replaces the list with a new empty one.
                if (_staticElements.Count == 0)
                {
                    _staticElements.Add(new VisualElement {name = "External Link"});
                }

                return _staticElements;
            }
        }

        public HyperLinkPopUpControl()
        {
            _instance = this;

            var visualTree =
                MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/AdvancedControls/hyperlink-popup.uxml")
                    .Instantiate();
            hierarchy.Add(visualTree);
            listView = visualTree.Q<ListView>("list-view");
            var scrollView = listView.Q<ScrollView>();
            scrollView.style.marginRight = 10;
            scrollView.verticalScrollerVisibility = ScrollerVisibility.AlwaysVisible;
            scrollView.mouseWheelScrollSize = 2;
            listView.selectionType = SelectionType.Single;
            listView.showAddRemoveFooter = false;
            listView.fixedItemHeight = FixedItemHeight;
            listView.style.minHeight = MIN_HEIGHT;
            listView.style.minWidth = MinWidth;
            visualTree.style.flexGrow = 1;
            visualTree.style.flexShrink = 0;
            // Reset on every construction, so entries added before are dropped along with the old
            // instance.
            _staticElements = new List<VisualElement>();
        }

        [Preserve]
        public class UxmlFactory : UxmlFactory<HyperLinkPopUpControl, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
        }
    }
}
