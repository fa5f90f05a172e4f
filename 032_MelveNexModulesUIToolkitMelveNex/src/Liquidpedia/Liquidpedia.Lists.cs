/*
 * Builds the wiki browser from entries collected by FillContentLists, which groups them by
 * category into Categories and Entries. SetupUIToolkitLists orders the categories, binds one
 * ListView to Categories and another to StaticEntries, and chains their selections. Picking a
 * category copies its entries into StaticEntries, rebuilds the entries list and selects its first
 * row. That selection renders the entry's title, text blocks and hyperlinks into the shared
 * _entryTitle, _entryScrollView and _entryHyperlinks elements, which must be assigned before any
 * entry is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.GUI;
using WelveNia;
using WelveNia.Container.Lists;
using UnityEngine;
using UnityEngine.UIElements;
using UIToolkitElements = MelveNex.Core.Data.GUI.UIToolkitElementsQueries.UIToolkitElements;

namespace MelveNex.Modules.UIToolkitMelveNex.Liquidpedia
{
    /// <summary>
    /// Used to setup the UIToolkitLiquidpedia
    /// </summary>
    public static class LiquidpediaDocsConstruction
    {
        public static List<string> Categories = new();
        /// <summary>
        /// Keyed by category name; FillContentLists adds a key here whenever it adds a name to
        /// Categories.
        /// </summary>
        public static readonly Dictionary<string, List<LiquidpediaEntry>> Entries = new();
        /// <summary>
        /// Items source of the entries ListView; its contents are replaced on each category change.
        /// </summary>
        public static readonly List<LiquidpediaEntry> StaticEntries = new();
        public static string _currentNotionLink;
        private static readonly List<string> HyperlinksValues = new();
        public static Label _entryTitle;
        public static ScrollView _entryScrollView;
        public static VisualElement _entryHyperlinks;

        /// <summary>
        /// Preferred display order; loaded categories missing from it are appended after these.
        /// </summary>
        private static readonly List<string> CategoriesOrder = new()
                                                               {
                                                                 "General", "Getting Started", "User", "Cloud", "Main Elements", "Importing",
                                                                 "Exporting", "Collaboration", "Mixed Reality", "Open Source", "Workflows",
                                                                 "Collab Controls", "Main Controls", "Explorer Controls", "Inspector Controls"
                                                               };

        #region [SETUP METHOD]

        public static void SetupUIToolkitLists()
        {
            var loadedCategories = Categories;
            // Example: loaded ["Workflows", "Custom", "General"] becomes ["General", "Workflows"],
            // then Except appends "Custom".
            Categories = CategoriesOrder.Where(c => loadedCategories.Contains(c)).ToList();
            Categories.AddRange(loadedCategories.Except(CategoriesOrder));
            
            BindCategoriesList();
            BindEntriesList();

            UIToolkitElements.LiquidpediaCategoriesList.onSelectionChange += list =>
            {
                StaticEntries.Clear();
                // With no category selected the entries list is emptied but not rebuilt.
                if (UIToolkitElements.LiquidpediaCategoriesList.selectedItem is not string selectedCategory)
                    return;

                StaticEntries.AddRange(Entries[selectedCategory]);
                UIToolkitElements.LiquidpediaEntriesList.Rebuild();
                // Selecting row 0 fires the entries list's selection handler, which draws that
                // entry.
                UIToolkitElements.LiquidpediaEntriesList.SetSelection(0);
            };
            UIToolkitElements.LiquidpediaEntriesList.onSelectionChange += list =>
            {
                var selectedEntry = list.FirstOrDefault() as LiquidpediaEntry;
                if (selectedEntry == null) throw new Exception("Selected entry is null");
                BuildUIToolkitEntry(selectedEntry);
                _currentNotionLink = selectedEntry.NotionLink;
            };
            // Select the first category in the list
            UIToolkitElements.LiquidpediaCategoriesList.SetSelection(0);
        }

        #endregion

        #region [UTILS]

        /// <summary>
        /// Adds an entry to the list of its category, creating the category if it is new.
        /// </summary>
        /// <param name="liquidpediaEntry">Wiki entry to add.</param>
        internal static void FillContentLists(LiquidpediaEntry liquidpediaEntry)
        {
            // A category seen for the first time gets a new list holding this entry; no duplicate
            // check is made on entries.
            var c = liquidpediaEntry.Category;

            if (Categories.IndexOf(c) == -1)
            {
                Categories.Add(c);
                var a = new List<LiquidpediaEntry>();
                Entries.Add(c, a);
                a.Add(liquidpediaEntry);
            }
            else Entries[c].Add(liquidpediaEntry);
        }

        private static void BuildUIToolkitEntry(LiquidpediaEntry selectedEntry)
        {
            _entryTitle.text = selectedEntry.Name;
            _entryScrollView.Clear();
            
            SetHyperlinksTooltips(selectedEntry);
            
            // Title and hyperlinks are still updated when there are no text blocks, and the
            // cleared scroll view stays empty.
            if (selectedEntry.TextBlocks is null) return;
            foreach (var textBlock in selectedEntry.TextBlocks)
            {
                var label = new Label(textBlock);
                // Normal white space lets long text wrap inside the scroll view.
                label.style.whiteSpace = WhiteSpace.Normal;
                label.style.unityTextAlign = TextAnchor.UpperLeft;
                _entryScrollView.Add(label);
            }
        }

        private static void SetHyperlinksTooltips(LiquidpediaEntry selectedEntry)
        {
            // Set Hyperlink
            _entryHyperlinks.Clear();
            _entryHyperlinks.style.unityTextAlign = TextAnchor.UpperLeft;
            HyperlinksValues.Clear();
            
            // Hyperlinks must be non-null for ForEach. Repeated links are shown once, and a link
            // for which CreateLinkWithTooltip returns null is skipped and not recorded.
            selectedEntry.Hyperlinks.ForEach(link =>
            {
                if (HyperlinksValues.Contains(link)) return;

                var l = Liquidpedia.CreateLinkWithTooltip(link); 
                if (l is null) return;
                l.style.marginTop = 8;
                _entryHyperlinks.Add(l);
                HyperlinksValues.Add(link);
            });
        }
        #endregion

        #region [BIND METHODS]

        private static void BindCategoriesList()
        {
            // Each row is a ListElement1 that gets PostInit before the ListView uses it.
            VisualElement MakeItem()
            {
                var e = new ListElement1();
                e.PostInit();
                return e;
            }
            // Row i shows Categories[i], matching the items source set below.
            void BindItem(VisualElement e, int i) => ((ListElement1)e).Label1.text = Categories[i];

            var listView = UIToolkitElements.LiquidpediaCategoriesList;
            listView.onSelectionChange += _ =>
                                          {
                                              // Activates the row element for the selected index;
                                              // nothing happens if that row is not a
                                              // WelveNixVisualElement.
                                              if (listView.GetRootElementForId(listView.selectedIndex) is WelveNixVisualElement l) l.SetActive(true, true);
                                          };
            // The ListView keeps the list instance current at this point, which is why Categories
            // is reordered into a new list before binding.
            listView.itemsSource = Categories;
            listView.bindItem = BindItem;
            listView.makeItem = MakeItem;
        }

        private static void BindEntriesList()
        {
            VisualElement MakeItem()
            {
                var e = new ListElement1();
                e.PostInit();
                return e;
            }
            // Row i shows the name of StaticEntries[i].
            void BindItem(VisualElement e, int i) => ((ListElement1)e).Label1.text = StaticEntries[i].Name;

            var listView = UIToolkitElements.LiquidpediaEntriesList;
            listView.onSelectionChange += _ =>
                                          {
                                              if (listView.GetRootElementForId(listView.selectedIndex) is WelveNixVisualElement l) l.SetActive(true, true);
                                          };
            listView.itemsSource = StaticEntries;
            listView.bindItem = BindItem;
            listView.makeItem = MakeItem;
        }

        #endregion
    }
    
    internal static class LiquidpediaMixedRealitySetup
    {
        internal static void Setup()
        {
        }
        
        private static void HideTooltips()
        {
        }
    }
}
