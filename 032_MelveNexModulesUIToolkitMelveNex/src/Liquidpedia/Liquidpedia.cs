/*
 * Loads the markdown help entries, converts them to rich text, indexes them by file name and by
 * control name, and feeds them into the docs lists. It also wires the open-link and sign-in
 * buttons, then selects a start entry. Setup has to run before the other methods. It installs the
 * tooltip-registration hook on LiquidpediaEntry, hands the queried UI elements to
 * LiquidpediaDocsConstruction, and fills the lookup tables that CreateLinkWithTooltip and
 * TooltipManipulatorPro read. Selecting an entry picks its category first, then its index in
 * LiquidpediaDocsConstruction.StaticEntries.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.UIToolkitMelveNex.Tooltips;
using WelveNia;
using WelveNia.InputControls.Buttons;
using JimmysUnityUtilities;
using LogicUI.FancyTextRendering;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UIElements;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Modules.UIToolkitMelveNex.Liquidpedia
{
    public static class Liquidpedia
    {
        private static readonly MarkdownRenderingSettings RenderSettings = new();
        private static VisualElement _entryContent;

        private static IconButtonWithLabel _openNotionButton;

        public static void Setup()
        {
            // The hook is assigned before any entry is constructed below, so LiquidpediaEntry can
            // already call back into RegisterTooltipManipulator.
            LiquidpediaEntry.RegisterTooltipManipulator = RegisterTooltipManipulator;
            _entryContent = UIToolkitElementsQueries.UIToolkitElements.LiquidpediaEntryContent;

            _openNotionButton = _entryContent.Q<IconButtonWithLabel>("open-in-notion");
            
            // These references are set before the loading loop, so they are in place when
            // FillContentLists and SetupUIToolkitLists run.
            LiquidpediaDocsConstruction._entryTitle = _entryContent.Q<Label>("entry-title");
            LiquidpediaDocsConstruction._entryHyperlinks = _entryContent.Q<VisualElement>("entry-hyperlinks");
            LiquidpediaDocsConstruction._entryScrollView = _entryContent.Q<ScrollView>("liquidpedia-scroll-view");

            // WaitForCompletion blocks until every asset under this label is loaded, so the tables
            // are complete when Setup continues.
            Addressables.LoadAssetsAsync<TextAsset>("Liquidpedia Entries", null).WaitForCompletion()
                .ForEach(markdownText =>
                {
                    // Starts null and receives the links that MarkdownToRichText finds, through
                    // the ref parameter.
                    List<string> hyperlinks = null;
                    var convertedText =
                        Markdown.MarkdownToRichText(markdownText.text, RenderSettings, ref hyperlinks);
                    if (PrimalDevState.DebugLiquidpedia)
                        Debug.Log(convertedText);
                    
                    var liquidpediaEntry = new LiquidpediaEntry(markdownText.name, convertedText, hyperlinks);

                    // An invalid entry is skipped entirely: it goes into neither lookup table nor
                    // the content lists.
                    if (!liquidpediaEntry.ValidEntry)
                        return;

                    // The ".md" suffix makes the key match the link targets that
                    // CreateLinkWithTooltip looks up. An asset with the same name loaded later
                    // overwrites the earlier one.
                    LiquidpediaEntry.EntriesByFileName[liquidpediaEntry.FileName + ".md"] = liquidpediaEntry;
                    // ControlNames is split on semicolons, and carriage returns and spaces are
                    // stripped from each part, so "A; B\r" gives the keys "A" and "B". When two
                    // entries share a control name, the one loaded last wins.
                    foreach (var id in liquidpediaEntry.ControlNames.Split(';'))
                    {
                        var id1 = id.Replace("\r", "");
                        id1 = id1.Replace(" ", "");
                        LiquidpediaEntry.EntriesByControlName[id1] = liquidpediaEntry;
                    }

                    LiquidpediaDocsConstruction.FillContentLists(liquidpediaEntry);
                });

            // The lists are built only after every entry has been collected by the loop above.
            LiquidpediaDocsConstruction.SetupUIToolkitLists();
            // The link is read when the button is clicked, not here, so the click follows
            // whichever entry is selected at that time.
            _openNotionButton.Button.clicked += () => { Application.OpenURL(LiquidpediaDocsConstruction._currentNotionLink); };
            
            UIToolkitElementsQueries.UIToolkitElements.LiquidpediaButtonSignin.Button.clicked += () =>
            {
                // Only Windows in online mode opens the external user guide. Other platforms, or
                // offline mode, toggle the in-app window instead.
                if (AppConfig.Platform == Platform.Windows && !PrimalOfflineModeState.Enabled)
                    Application.OpenURL("https://documentation.example/user-guide"); 
                else
                    UIToolkitElementsQueries.UIToolkitElements.LiquidpediaButtonSignin
                        .OpenOrCloseLiquidpediaWindow();
            };
            
            
            // Runs after the lists exist and picks a fixed start entry by its file-name key, so
            // that file must have loaded.
            SelectEntryByObject(LiquidpediaEntry.EntriesByFileName["WelveNix 1b34a524d515457599de8518938bcc53.md"]);
        }

        private static void SelectCategoryByName(string categoryName)
        {
            // Categories are matched by exact string. A missing category is logged, and
            // SetSelection is not called.
            var categoryIndex = LiquidpediaDocsConstruction.Categories.FindIndex(c => c == categoryName);
            if (categoryIndex == -1)
            {
                Debug.LogError("Category " + categoryName + " not found");
                return;
            }

            UIToolkitElementsQueries.UIToolkitElements.LiquidpediaCategoriesList.SetSelection(categoryIndex);
        }

        public static void SelectEntryByObject(LiquidpediaEntry liquidpediaEntry)
        {
            // The category is selected before the entry. If the entry is not in StaticEntries,
            // FindIndex returns -1 and that value is passed to SetSelection.
            SelectCategoryByName(liquidpediaEntry.Category);

            UIToolkitElementsQueries.UIToolkitElements.LiquidpediaEntriesList.SetSelection(
                LiquidpediaDocsConstruction.StaticEntries.FindIndex(e => e == liquidpediaEntry));
        }


        private static void RegisterTooltipManipulator(LiquidpediaEntry liquidpediaEntry,
            VisualElement controlElement)
        {
            // The tooltip is read from the entry before controlElement may be swapped for an inner
            // element below.
            var tooltip = liquidpediaEntry.Tooltip;
            // Custom button types receive their events through their EventHandler child. A plain
            // Button uses its "event-handler" child when it has one; otherwise it logs an error
            // and keeps the button itself as the target.
            switch (controlElement)
            {
                case TextButton textButton:
                    controlElement = textButton.EventHandler;
                    break;
                case TextButtonWithIcon textButtonWithIcon:
                    controlElement = textButtonWithIcon.EventHandler;
                    break;
                case IconButtonWithLabel iconButtonWithLabel:
                    controlElement = iconButtonWithLabel.EventHandler;
                    break;
                case Button button:
                {
                    if (button.Q<VisualElement>("event-handler") is { } ev)
                        controlElement = ev;
                    else
                        Debug.LogError(
                            "A tooltip on button will not work on mobile! Use either the LE class or add event handler (See IconButtonWithLabel for example)." +
                            button.name);

                    break;
                }
            }

            // With no tooltip text, no manipulator is attached, though the redirection above has
            // already happened.
            if (tooltip == null) return;

            // A WelveNixVisualElement gets the text through SetTooltip and also keeps the entry.
            // Other elements use the built-in tooltip property.
            if (controlElement is WelveNixVisualElement welveNix)
            {
                welveNix.SetTooltip(tooltip);
                welveNix.LiquidpediaEntryInstance = liquidpediaEntry;
            }
            else
            {
                controlElement.tooltip = tooltip;
            }

            controlElement.AddManipulator(new TooltipManipulatorPro(liquidpediaEntry));
        }

        internal static VisualElement CreateLinkWithTooltip(string link)
        {
            // "%20" is decoded so that escaped names match the keys stored in Setup. An unknown
            // local entry returns null, and ShowLiquidpediaEntry skips it.
            var separatedLastSpace = link.Replace("%20", " ");
            var linkIsOnline = link.Contains("http://") || link.Contains("https://");

            if (!linkIsOnline && !LiquidpediaEntry.EntriesByFileName.ContainsKey(separatedLastSpace))
            {
                Debug.LogWarning("Entry " + separatedLastSpace + " not found for hyperlink");
                return null;
            }

            // For an entry, the display text is everything before the last space, which drops the id suffix. So
            // "Foo abc.md" shows as "Foo". A name with no space would throw here.
            var text = linkIsOnline
                ? link
                : separatedLastSpace.Substring(0, separatedLastSpace.LastIndexOf(" ",
                    StringComparison.Ordinal));
            var visualElement = new VisualElement();

            var label = new Label();
            // An online link becomes clickable text that opens the URL. An entry link is only
            // coloured, and its tooltip comes from the manipulator on the wrapper.
            var innerText = linkIsOnline
                ? new Core.PrimalRoutines.HyperLink(label, text, () => { Application.OpenURL(link); }).ToString()
                : $"<color=#1D7CEAFF>{text}</color>";

            label.text = innerText;
            visualElement.Add(label);
            // Online links return here, so they get no tooltip.
            if (linkIsOnline)
                return visualElement;
            // The wrapper carries the target entry's tooltip and its own manipulator, so hovering
            // a see-also link shows that entry's popup.
            var targetEntry = LiquidpediaEntry.EntriesByFileName[separatedLastSpace];
            visualElement.tooltip = targetEntry.Tooltip;
            visualElement.AddManipulator(new TooltipManipulatorPro(targetEntry));

            return visualElement;
        }
    }
}
