/*
 * Shows a note annotation as read-only labels and switches to editable text fields when the edit
 * toggle is checked. Leaving edit mode copies the name into its label and renders the content. To
 * render it, "@[target/text]" tokens first become underlined, colored link tags, then the whole
 * text goes through the Markdown-to-rich-text converter. On XR the edit toggle is hidden and no
 * hyperlink popup is looked up. The fields start hidden with their mode forced off.
 */
using System;
using System.Text.RegularExpressions;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia.Container.Blocks;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.TextFields;
using LogicUI.FancyTextRendering;
using UnityEngine.UIElements;
using Label = UnityEngine.UIElements.Label;
using TextField = UnityEngine.UIElements.TextField;

namespace WelveNia.Container.Blocks
{
    /// <summary>
    /// This class defines a control associated with displaying information in a Note Container.  Reference the annotation-block-note.uxml file 
    /// to see how the control was constructed.
    /// </summary>
    public class NoteBlockControl : BlockControl
    {
        public readonly TextField TextFieldNoteName;
        public readonly TextField TextFieldNoteContent;
        private readonly Label _labelNoteName;
        public readonly Label LabelNoteContent;
        public readonly TextFieldSingleLine TextFieldSingleLineNoteName;
        public readonly TextFieldSingleLine TextFieldSingleLineNoteContent;
        public bool NoteSearchMode;
        /// <summary>
        /// Found in the shared panels area rather than in this template; it stays null on XR.
        /// </summary>
        public readonly HyperLinkPopUpControl hyperLinkPopUpControl;
        
        /// <summary>
        /// Color applied to the link text produced by ReplaceTextWithValue.
        /// </summary>
        private const string LinkColor = "#649D9F";

        public NoteBlockControl()
        {
            var uiElement = MelveNexLoader.Addressable<VisualTreeAsset>(
                "UXML_Templates/Containers/Annotations/annotation-block-note.uxml").Instantiate();

            hierarchy.Add(uiElement);
            
            _labelNoteName = uiElement.Q<Label>("block-name-label");
            
            LabelNoteContent = uiElement.Q<Label>("text-label");

            if (AppConfig.Platform != Platform.XR)
            {
                hyperLinkPopUpControl = UIToolkitElements.PanelsArea.Q<HyperLinkPopUpControl>("hyperlink-popup");
            }

            TextFieldSingleLineNoteContent = uiElement.Q<TextFieldSingleLine>("text");
            // Forced off and hidden to match the initial display mode; ToggleStateCheck switches
            // these back on.
            TextFieldSingleLineNoteContent.WelveNixMods = WelveNixMods.AlwaysOff;
            TextFieldSingleLineNoteContent.ControlHideMode = UIControlsHideType.Hide;
            TextFieldSingleLineNoteContent.HideControl(); //Initial state is non edit mode
            
            TextFieldNoteContent = TextFieldSingleLineNoteContent.TextFieldElement;
            // multiline lets notes span several lines; with isDelayed off, the value updates on
            // each keystroke instead of only when editing ends.
            TextFieldNoteContent.multiline = true;
            TextFieldNoteContent.isDelayed = false;
            
            //Turn off the notes's scroll  (we need to use the parent's scroll bars)
            var scrollElement = TextFieldNoteContent.Q(className: "unity-text-input");
            // Auto sizing lets the input grow with its text, so overflow is left to the parent's
            // scroll.
            scrollElement.style.width = StyleKeyword.Auto;
            scrollElement.style.height = StyleKeyword.Auto;
            
            TextFieldSingleLineNoteName = uiElement.Q<TextFieldSingleLine>("block-name");
            TextFieldSingleLineNoteName.ControlHideMode = UIControlsHideType.Hide;
            TextFieldSingleLineNoteName.WelveNixMods = WelveNixMods.AlwaysOff;
            TextFieldSingleLineNoteName.HideControl(); //Initial state is non edit mode
            TextFieldNoteName = TextFieldSingleLineNoteName.TextFieldElement;
            
            var editBlock = uiElement.Q<IconButtonWithLabel>("edit-block");
            // On XR the edit button is hidden and no callback is registered, so it never reaches
            // ToggleStateCheck.
            if (AppConfig.Platform == Platform.XR)
                editBlock.style.display = DisplayStyle.None;
            else
            {
                editBlock.RegisterToggleState(() => ToggleStateCheck(editBlock.ToggleStateChecked));
            }

            QueryBaseBlockElements();
        }

        /// <summary>
        /// Public, so callers can force a mode. True shows and activates both fields and hides the
        /// labels; false hides the fields and rebuilds the labels from the field text.
        /// </summary>
        public void ToggleStateCheck(bool editMode)
        {
            if (editMode)
            {
                //Turn on edit mode
                TextFieldSingleLineNoteName.WelveNixMods = WelveNixMods.SpaceAnnotation;
                TextFieldSingleLineNoteContent.WelveNixMods = WelveNixMods.SpaceAnnotation;

                //We need to manually turn it visible, because the state of the control wasn't changed, just the welvenix mode
                TextFieldSingleLineNoteName.ShowControl(false);
                TextFieldSingleLineNoteContent.ShowControl(false);
                TextFieldSingleLineNoteName.ActivateField();
                TextFieldSingleLineNoteContent.ActivateField();
                    
                // The hidden labels are also set to ignore picking, so they take no pointer events
                // while the fields are edited.
                _labelNoteName.visible = false;
                _labelNoteName.pickingMode = PickingMode.Ignore;
                LabelNoteContent.visible = false;
                LabelNoteContent.pickingMode = PickingMode.Ignore;
            }   
            else
            {
                //Turn off edit mode
                TextFieldSingleLineNoteName.WelveNixMods = WelveNixMods.AlwaysOff;
                TextFieldSingleLineNoteContent.WelveNixMods = WelveNixMods.AlwaysOff;
                TextFieldSingleLineNoteName.HideControl();
                TextFieldSingleLineNoteContent.HideControl();
                TextFieldSingleLineNoteName.DeactivateField();
                TextFieldSingleLineNoteContent.DeactivateField();

                _labelNoteName.visible = true;
                // The name label takes the field text as is; only the content goes through link
                // and Markdown processing.
                _labelNoteName.text = TextFieldNoteName.text;
                LabelNoteContent.visible = true;
                LabelNoteContent.pickingMode = PickingMode.Position;

                // Link tags are inserted before the Markdown pass, so the converter receives text
                // that already contains them.
                string parsedText = ReplaceTextWithValue(TextFieldNoteContent.text);
                var renderedText = Markdown.MarkdownToRichText(parsedText, new MarkdownRenderingSettings());

                LabelNoteContent.text = renderedText;
            }
        }
        
        /// <summary>
        /// Replaces each "@[a/b]" token with a link to a that shows b underlined in LinkColor; text
        /// without tokens comes back unchanged.
        /// </summary>
        private string ReplaceTextWithValue(string originalString)
        {
            // Both groups are lazy: the first ends at the first slash, the second at the first
            // closing bracket. For "@[doc1/Intro]", group 1 is "doc1" and group 2 is "Intro"; for
            // "@[a/b/c]", group 1 is "a" and group 2 is "b/c".
            string pattern = @"\@\[(.*?)\/(.*?)\]";
            string result = Regex.Replace(originalString, pattern,
                m => $"<link=\"{m.Groups[1].Value}\"><color={LinkColor}><u>{m.Groups[2].Value}</u></color></link>");
            return result;
        }
        
        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<NoteBlockControl, UxmlTraits> { }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
