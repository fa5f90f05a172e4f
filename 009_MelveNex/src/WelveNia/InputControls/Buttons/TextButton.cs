/*
 * Builds a bold text button entirely in code, with a label and a full-size overlay element, and
 * exposes all three for callers to use. When the button is created from UXML, UxmlTraits.Init
 * copies the Label attribute into _label and writes it to the label's text.
 */
using MelveNex.Core.GUI.WelveNia;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.InputControls.Buttons
{
    public class TextButton : WelveNixVisualElementInput
    {
        public readonly Button Button;
        /// <summary>
        /// Raw value of the Label attribute; the displayed text lives on Label.
        /// </summary>
        private string _label = "";
        public Label Label;
        public VisualElement EventHandler;

        public TextButton()
        {
            var textButton = CreateTextButton();

       

            // The queries search the built subtree from textButton, so they succeed before it is
            // added to this element.
            Button = textButton.Q<Button>("text-button");
            Label = textButton.Q<Label>("button-label");
            EventHandler = textButton.Q<VisualElement>("event-handler");


            Add(textButton);
        }

        private static VisualElement CreateTextButton()
        {
            // Create the root Button
            VisualElement button = new Button();
            button.name = "text-button";
            button.AddToClassList("text-button");

            // Apply inline styles
            button.style.unityFontStyleAndWeight = FontStyle.Bold;
            button.style.fontSize = 14;

            // Create the Label
            var label = new Label();
            label.text = "Text";
            label.name = "button-label";
            // Ignoring picking lets pointer events fall through the text to the button.
            label.pickingMode = PickingMode.Ignore;

         

            label.style.display = DisplayStyle.Flex;

            // Add label to button
            button.Add(label);

            // Create the event-handler VisualElement
            var eventHandler = new VisualElement();
            eventHandler.name = "event-handler";
            // Absolutely positioned at 100% by 100%, the overlay covers the whole button; it is
            // added after the label, so it sits above it.
            eventHandler.style.position = Position.Absolute;
            eventHandler.style.width = Length.Percent(100);
            eventHandler.style.height = Length.Percent(100);

            // Add event handler to button
            button.Add(eventHandler);

            // Return the constructed button
            return button;
        }

        private void SetLabel(string text)
        {
            Label.text = text;
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<TextButton, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            private readonly UxmlStringAttributeDescription labelText = new UxmlStringAttributeDescription
                {name = "Label", defaultValue = ""};

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                // After the base traits run, the attribute value is stored in _label and then
                // shown; an empty attribute replaces the placeholder "Text" with an empty string.
                base.Init(ve, bag, cc);

                ((ve as TextButton)!)._label = labelText.GetValueFromBag(bag, cc);
                (ve as TextButton)!.SetLabel((ve as TextButton)!._label);
            }
        }
    }
}
