/*
 * Parses one exported rich-text wiki page into a LiquidpediaEntry and attaches its tooltip to the
 * UI controls the page names. The constructor does all the work once, in a fixed order. It
 * collects link targets, rewrites links as bold text, and reads the title and short description.
 * It then splits the body into text blocks and reads the Category, Tooltip and Control lines from
 * the header area. Last, it resolves each control name by reflection on UIToolkitElements and
 * attaches the tooltip. A page titled "Liquipedia Template" stops right after the title and leaves
 * ValidEntry false.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Modules.UIToolkitMelveNex.Tooltips;
using WelveNia.InputControls.Buttons;
using UnityEngine;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;
using Environment = System.Environment;

namespace MelveNex.Modules.UIToolkitMelveNex.Liquidpedia
{
    public class LiquidpediaEntry
    {
        public string FileName;
        /// <summary>
        /// Set only in the constructor: false on the template early return, true once the control
        /// loop has finished.
        /// </summary>
        public readonly bool ValidEntry;
        public string Name;
        public string ShortDescription;
        public string FullText;
        public List<string> TextBlocks;
        public List<string> ImagePaths;
        public string ControlNames;
        public List<string> Hyperlinks;
        public string NotionLink;
        public string Category;
        public string SpecificTooltip;
        /// <summary>
        /// Example: SpecificTooltip "Tap to save" gives "Tap to save\n\n"; an empty SpecificTooltip
        /// falls back to ShortDescription plus the same two newlines.
        /// </summary>
        public string Tooltip => (SpecificTooltip != "" ? SpecificTooltip : ShortDescription) + "\n\n";

        private string _baseNotionAddress = "https://wiki.example/";

        /// <summary>
        /// Holds, for each resolved control name, the element that actually carries the tooltip: an
        /// inner event element where one exists, otherwise the control itself.
        /// </summary>
        public List<VisualElement> Controls = new();

        /// <summary>
        /// The lazy group captures the text of the first 2em size tag, and FindInEntry returns that
        /// group. The three heading constants below are used as section markers. As start markers
        /// they are regexes, so the dots in "0.7em" match any character. As end markers they go
        /// through IndexOf and are matched literally.
        /// </summary>
        private const string RegexPatternTitle = "<size=2em>(.*?)</size>"; 
        private const string RegexPatternShortDescription = "<voffset=0.7em><b><size=1.7em>Short Description</size></b></voffset>";
        private const string RegexPatternLongDescription = "<voffset=0.7em><b><size=1.7em>Long Description</size></b></voffset>";
        private const string RegexPatternAdditionalOptions = "<voffset=0.3em><u><b><size=1.7em>Additional Options</size></b></u></voffset>";
        private readonly string _regexPatternCategory = $"Category: (.*?){Environment.NewLine}";
        private readonly string _regexPatternControl = $"Control: (.*?){Environment.NewLine}";
        private readonly string _regexPatternTooltip = $"Tooltip: (.*?){Environment.NewLine}";
        

        public LiquidpediaEntry(string filename, string richText, List<string> imagePaths = null)
        {
            ImagePaths = imagePaths;
            Hyperlinks = FindLinksInText(richText);
            
            richText =FindLinksAndReplaceItForJustBold(richText);
            
            FileName = filename;
            // Spaces become hyphens, e.g. "Project Profile" becomes "Project-Profile", appended to
            // the base address.
            var builtInForNotion = filename.Replace(" ", "-");
            NotionLink = _baseNotionAddress + builtInForNotion;

            FullText = richText;

            // If no title tag matches, this is an empty string, because an unmatched group's Value
            // is "".
            Name = FindInEntry(richText, RegexPatternTitle);
            if (Name == "Liquipedia Template")
            {
                ValidEntry = false;
                // The early return leaves ShortDescription, TextBlocks, Category and ControlNames
                // null and Controls empty.
                return;
            }

            ShortDescription = FindTextBetween(richText, RegexPatternShortDescription, RegexPatternLongDescription);

            // If it does not exist, it means that the short description is missing because the Notion template was changed
            // So we will just use the first paragraph as Short Description
            if (string.IsNullOrEmpty(ShortDescription))
            {
                var paragraphBreak = Environment.NewLine + Environment.NewLine;
                // Takes the text between the first blank-line break and the next one, or up to the
                // end of the text if there is no second break.
                ShortDescription = FindTextBetween(richText, paragraphBreak, paragraphBreak);
            }

            if (string.Equals(ShortDescription, "\n"))
            {
                ShortDescription = FindTextBetween(richText, RegexPatternShortDescription,
                    RegexPatternLongDescription);
            }
            

            // RichText Aside block is specific for Notion
            // Remove it for Unity
            richText = richText.Replace("<aside>", "");
            // The tags are removed only after FullText and ShortDescription are taken, so those
            // two keep them while the text blocks and header fields do not.
            richText = richText.Replace("</aside>", "");

            var regexBetweenEndOfCategoryAndLongDesc = Environment.NewLine + Environment.NewLine;
            // Everything after the first blank line; null when the text has no blank line, which
            // the else branch handles.
            var textAfterEndOfCategory = FindTextAfter(richText , regexBetweenEndOfCategoryAndLongDesc);

            if (textAfterEndOfCategory != null)
            {
                // Example: "Intro SUPERHACKYIMAGEBREAK Outro" becomes the blocks "Intro " and "
                // Outro".
                TextBlocks = CutTextAtImages(textAfterEndOfCategory);
            }
            else
            {
                TextBlocks = new List<string>();
                Debug.LogWarning("No text blocks found: " + filename);
            }

            // This is the header region between the title tag and the short-description heading.
            // It runs to the end of the text if the heading is absent, and is null if the title
            // tag is absent.
            var additionalOptions = FindTextBetween(richText, RegexPatternTitle, RegexPatternShortDescription);

            // With no "Category:" line the result is "". If additionalOptions is null, Regex.Match
            // throws and FindInEntry returns its error text instead.
            Category = FindInEntry(additionalOptions, _regexPatternCategory);

            // SpecificTooltip must be read before the control loop, because Tooltip is computed
            // from it there.
            SpecificTooltip = FindInEntry(additionalOptions, _regexPatternTooltip);

            ControlNames = FindInEntry(additionalOptions, _regexPatternControl);

            // Build the controls if possible
            var controls = ControlNames.Split(';', StringSplitOptions.None);
            // Split(';') keeps empty pieces, so "SaveButton; LoadButton" gives "SaveButton" and "
            // LoadButton", and an empty ControlNames gives one "" piece.
            foreach (var controlName in controls)
            {
                // Carriage returns and every space are stripped before the reflection lookup, so "
                // Load Button\r" becomes "LoadButton".
                var control = GetFieldInStaticClassUIToolkitElements(controlName.Replace("\r", "").Replace(" ", ""));
                if (control is null)
                {
                    // Unknown names, "None" and empty pieces add nothing to Controls.
                    continue;
                }

                // Get the actual visual element behind this custom control
                if (control is TextButton textButton)
                {
                    // For the custom button types, the tooltip goes on their EventHandler element
                    // rather than on the wrapper.
                    control = textButton.EventHandler;
                }
                else if (control is TextButtonWithIcon textButtonWithIcon)
                {
                    control = textButtonWithIcon.EventHandler;
                }
                else if (control is IconButtonWithLabel iconButtonWithLabel)
                {
                    control = iconButtonWithLabel.EventHandler;
                }
                else if (control is Button button) // For normal Buttons, creates a sub VisualElement to be able to detect press down
                {
                    // Event handler will be set much later, not here
                    var eventHandler = button.Q<VisualElement>("event-handler");
                    // Without a child named "event-handler" this logs and keeps the Button itself
                    // as the tooltip target.
                    if (eventHandler == null)
                    {
                        Debug.LogError("A tooltip on button will not work on mobile! Use either the LE class or add event handler (See IconButtonWithLabel for example)." + button.name);
                    }
                    else
                    {
                        control = eventHandler;
                    }
                }
                
                // Runs once per resolved name, so a name listed twice adds the same element twice
                // and attaches a second manipulator.
                Controls.Add(control);
                
                // Apply the Tooltip baked
                if (Tooltip != null)
                {
                    control.tooltip = Tooltip;
                    control.AddManipulator(new TooltipManipulatorPro(this));
                }
            }

            ValidEntry = true;
        }
        
        /// <summary>
        /// Splits on the marker string, so the result has one more block than there are markers.
        /// Text with no marker gives a single block, and a marker at the very start gives a leading
        /// "".
        /// </summary>
        private List<string> CutTextAtImages(string richText)
        {
            var listRichText = new List<string>();
            var debugSplitHack = "SUPERHACKYIMAGEBREAK";
            
            var others = richText.Split(debugSplitHack);
            foreach (var entry in others)
            {
                listRichText.Add(entry);
            }
            
            return listRichText;
        }

        /// <summary>
        /// The start pattern is a regex, while the end marker is found by a literal ordinal IndexOf
        /// beginning where the start match ends. Example: in "A&lt;X&gt;hello&lt;Y&gt;" with start
        /// "&lt;X&gt;" and end "&lt;Y&gt;", the match is at index 1 with length 3, so startIndex is
        /// 4. "&lt;Y&gt;" is found at 9, so the length is 5 and the result is "hello". A missing
        /// end runs to the end of the text, and a missing start returns null.
        /// </summary>
        private string FindTextBetween(string richText, string startRegex, string endRegex)
        {
            var regexOne = new Regex(startRegex);
            var matchOne = regexOne.Match(richText);
            if (matchOne.Success)
            {
                // Start of the text after the regex is found
                var startIndex = matchOne.Index + matchOne.Length;

                var endIndex = richText.IndexOf(endRegex, startIndex, StringComparison.Ordinal);
                if (endIndex == -1)
                {
                    endIndex = richText.Length; // If no end is found, use the end of the text as the end index
                }

                // Get the length of the string we want to cut out
                var length = endIndex - startIndex;

                if (startIndex > endIndex)
                {
                    Debug.LogError("Entry: " + Name + ", does not have additional options");
                    return null;
                }
                
                return richText.Substring(startIndex, length);
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Returns everything after the first regex match, an empty string if the match ends the
        /// text, or null when nothing matches.
        /// </summary>
        private static string FindTextAfter(string richText, string startRegex)
        {
            var regexOne = new Regex(startRegex);
            var matchOne = regexOne.Match(richText);
            if (matchOne.Success)
            {
                // Start of the text after the regex is found
                var startIndex = matchOne.Index + matchOne.Length;

                return richText.Substring(startIndex);
            }
            else
            {
                return null;
            }
        }

        // Regex pattern for finding the links between <> in the test
        private static List<string> FindLinksInText(string richText)
        {
            // The lazy group stops at the first closing quote, so each link's target is captured
            // separately even when several links share a line.
            var regex = new Regex("<link=\"(.*?)\"");
            var matches = regex.Matches(richText);
            
            var hyperlinks = new List<string>();
            foreach (Match match in matches)
            {
                hyperlinks.Add(match.Groups[1].Value);
            }

            if (MelveNex.Core.PrimalAppState.PrimalDevState.DebugLiquidpedia)
            {
                Debug.Log(hyperlinks);
            }

            return hyperlinks;
        }

        // Example Link in Notion
        // <link="https://wiki.example/page-id">Project Profile</link>
        private static string FindLinksAndReplaceItForJustBold(string richText)
        {
            // Example: <link="…">Project Profile</link> becomes <b>Project Profile</b>. The ".*?>"
            // part skips any further attributes in the opening tag.
            var regex = new Regex("<link=\"(.*?)\".*?>(.*?)</link>");
            var matches = regex.Matches(richText);
            foreach (Match match in matches)
            {
                var notionLink = match.Groups[1].Value;
                var text = match.Groups[2].Value;

                var thingToReplace = match.Value;
                var replaceWith = "<b>" + text + "</b>"; // no italics
                
                // Replace rewrites every identical occurrence at once, so a later match with the
                // same text finds nothing left to change.
                richText = richText.Replace(thingToReplace, replaceWith);
            }

            return richText;
        }

        // Find the content of a regexPattern in the given entry
        private static string FindInEntry(string richText, string regexPattern)
        {
            try
            {
            
                var regex = new Regex(regexPattern);
                var match = regex.Match(richText);
                // When nothing matches, Groups[1].Value is "", so callers get an empty string
                // rather than null.
                return match.Groups[1].Value;
            }
            catch (Exception e)
            {
                // Reached, for example, on null input or a malformed pattern. The fixed error text
                // is then stored in the calling field; a control lookup on it simply fails.
                Debug.LogError("Error trying to parse entry: " + richText + e);
                return "Entry could not be parsed";
            }
        }

        // Get a field of the static class UIToolkitElements by its name
        private static VisualElement GetFieldInStaticClassUIToolkitElements(string fieldName)
        {
            // This check runs before Trim; the constructor has already removed the spaces.
            if (fieldName == "None" || fieldName == "") return null;
            fieldName = fieldName.Trim();
            var type = typeof(UIToolkitElements);

            // Fields are Static and Public
            FieldInfo field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (field == null)
            {
                Debug.LogWarning(
                    $"Field {fieldName} not found in {type}. Check that the Control written" +
                    "in the Liquidpedia entry is a valid UIToolkit element.");
                return null;
            }

            // A static field needs no instance, so GetValue receives null. A null field value
            // returns null, and a value that is not a VisualElement makes the cast throw.
            return (VisualElement)field.GetValue(null);
        }
    }
}
