/*
 * Builds a text button with an icon in code, without a template: a Button holding a full-size
 * overlay, an icon and a label. UXML creation fills IconAddress and Label through UxmlTraits.Init,
 * which then calls PostInit to load the icon texture and set the text. Code-built instances keep
 * the placeholder text "Text" and no icon until the fields are set and PostInit runs, or until
 * SetLabel is called directly.
 */
using System;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.InputControls.Buttons
{
    public class TextButtonWithIcon : WelveNixVisualElementInput
    {
        public Button Button;
        public readonly Label LabelElement;
        private static VisualTreeAsset _template;
        public readonly VisualElement Icon;
        public VisualElement EventHandler;
        
        /// <summary>
        /// Applied only by PostInit; an empty address leaves the icon without a background image.
        /// </summary>
        public string IconAddress = "";
     
        
        public string Label = "";
        
        internal void PostInit()
        {
            if (!string.IsNullOrEmpty(IconAddress))
            {
                SetImage(IconAddress);
            }


            // Always applied, so an empty Label attribute clears the placeholder text.
            SetLabel(Label);
        }
        
        public TextButtonWithIcon()
        {
            var instance = CreateTextButtonWithIcon();
            Add(instance);


            LabelElement = instance.Q<Label>("button-label");
            
            Button = instance.Q<Button>("button");
            
            // Searching from this finds the same icon as searching from instance, since instance
            // was added first.
            Icon = this.Q<VisualElement>("icon");
            EventHandler = instance.Q<VisualElement>("event-handler");
        }
        
        /// <summary>
        /// Applies inline styles meant mostly for non-liquidpedia win
        /// buttons in a window or container
        /// </summary>
        private static VisualElement CreateTextButtonWithIcon()
        {
            // Create the root Button
            VisualElement button = new Button();
            button.name = "button";
            button.AddToClassList("text-button");


            // Create the event-handler VisualElement
            var eventHandler = new VisualElement();
            eventHandler.name = "event-handler";
            // Added first, the overlay lies beneath the icon and label, which both ignore picking
            // so pointer events reach the button or the overlay.
            eventHandler.style.position = Position.Absolute;
            eventHandler.style.width = Length.Percent(100);
            eventHandler.style.height = Length.Percent(100);

            // Add event handler to button
            button.Add(eventHandler);

            var icon = new VisualElement();
            icon.name = "icon";
            icon.pickingMode = PickingMode.Ignore;
            icon.AddToClassList("button-icon-standard");
            icon.AddToClassList("icon");

            

            // Add icon to button
            button.Add(icon);

            // Create the Label
            var label = new Label();
            // Elided text shows its full value as a tooltip.
            label.displayTooltipWhenElided = true;
            label.text = "Text";
            label.pickingMode = PickingMode.Ignore;
            label.name = "button-label";
            label.style.marginRight = 4;
            label.style.marginTop = 2;
            label.style.marginBottom = 2;

            // Add label to button
            button.Add(label);

            

            // Return the constructed button
            return button;
        }

        private void SetImage(string address)
        {
            // A failing load is logged as a warning, and the icon keeps its current background.
            try
            {
                var texture = MelveNexLoader.Addressable<Texture2D>(address);

                Icon.style.backgroundImage = new StyleBackground(texture);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        public new void SetLabel(string text)
        {
            // Looks the label up by name on each call; it finds the same element stored in
            // LabelElement.
            this.Q<Label>("button-label").text = text;
        }


        [Preserve]
        public new class UxmlFactory : UxmlFactory<TextButtonWithIcon, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = new UxmlStringAttributeDescription
                {name = "IconAddress", defaultValue = ""};
            private readonly UxmlStringAttributeDescription labelText = new UxmlStringAttributeDescription
                {name = "Label", defaultValue = ""};

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                var buttonWithLabel = ve as TextButtonWithIcon;
                // Base-class values are read before this class's attributes, and PostInit runs
                // last so the icon and text use the copied values.
                GrabWelveNixValuesFromUxml(buttonWithLabel, bag, cc);
                
                buttonWithLabel.IconAddress = iconAddress.GetValueFromBag(bag, cc);
                buttonWithLabel.Label = labelText.GetValueFromBag(bag, cc);
                
                buttonWithLabel.PostInit();
            }
        }
    }
}
