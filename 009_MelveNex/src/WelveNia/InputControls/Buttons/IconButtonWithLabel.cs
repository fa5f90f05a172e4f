/*
 * Builds an icon button from a shared UXML template, with an optional short label, a second icon
 * drawn beside the first, and an image that can follow a checked state. The constructor clones the
 * template, grabs the named child elements and runs PostInit with default field values. When the
 * element comes from UXML, UxmlTraits.Init copies the attributes into the fields and runs PostInit
 * again so they take effect. PostInit turns those fields into label text, background images,
 * toggle visibility and click handlers, and those handlers call into the base class's
 * ToggleStateChecked and OpenOrClose.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;
using Image = UnityEngine.UIElements.Image;
using Toggle = UnityEngine.UIElements.Toggle;

namespace WelveNia.InputControls.Buttons
{
    public class IconButtonWithLabel : WelveNixVisualElementInput
    {
        /// <summary>
        /// Address of the main icon texture; PostInit loads it only when it is non-empty, and the
        /// toggle handlers switch back to it when the button is unchecked.
        /// </summary>
        public string  IconAddress;
        /// <summary>
        /// Second icon address; it is shown only when IconAddress is also set, through
        /// ConstructCompoundedIcon.
        /// </summary>
        private string _iconAddress2;
        /// <summary>
        /// Image shown while checked; when it is non-empty, PostInit adds a pointer-up handler that
        /// swaps between this image and IconAddress.
        /// </summary>
        internal string _iconAddressChecked;

        [System.Obsolete("Use ToggleState instead")]
        public bool IsToggle;
        
        public string LabelText = "";
        
        
        

        public readonly Toggle Toggle;
        public readonly Button Button;
        private readonly Label _label;
        /// <summary>
        /// Shared by every instance: the first constructor call loads the asset and later calls
        /// clone that same asset.
        /// </summary>
        private static VisualTreeAsset _template;
        public readonly VisualElement Icon;
        private readonly VisualElement _icon2;
        public readonly VisualElement EventHandler;

        internal Dragger _dragger;
        private IconButtonWithLabel _ghostIconButtonWithLabel;
        /// <summary>
        /// Holds only the action from the latest RegisterButtonActionAndRememberIt call; earlier
        /// actions stay subscribed to clicked.
        /// </summary>
        public Action RememberedAction;

        public IconButtonWithLabel()
        {
  
            // Load and clone the XML template
            var template = "UXML_Templates/InputControls/icon-button-with-label.uxml";

            if (_template is null)
            {
                _template = MelveNexLoader.Addressable<VisualTreeAsset>(template);
     
            }

            var instance = _template.Instantiate();


            // Instantiate wraps the template in a container, and adding its first child directly
            // keeps that wrapper out of the hierarchy. Any other top-level children of the
            // template are dropped.
            var icon_container = instance.Children().First();

            Add(icon_container);

            // Query and store references
            Button = this.Q<Button>("icon-button-with-label");
            // These queries search this element's subtree, so they only succeed because the
            // template child was added just above.
            Toggle = this.Q<Toggle>("toggle");
            Icon = this.Q<VisualElement>("icon-button-icon");
            _icon2 = this.Q<VisualElement>("icon2");
            _label = this.Q<Label>("icon-button-label");

            EventHandler = icon_container.Q<VisualElement>("event-handler");

            // Code-built buttons start with IsToggle false, so PostInit hides the toggle unless
            // the field is set and PostInit runs again.
            IsToggle = false;

           

            PostInit();
        
            style.justifyContent = Justify.Center;
            style.alignItems = Align.Center;
            style.flexShrink = 0;
        }

        /// <summary>
        /// Reads the current field values, so it must run after they are assigned; each call also
        /// adds the value-changed and click handlers from RegisterControlCallbacks.
        /// </summary>
        internal void PostInit()
        {
            SetLabel(LabelText);

            // The second icon is considered only when the main icon is set; with no IconAddress,
            // neither element gets an image.
            if (! string.IsNullOrEmpty(IconAddress))
            {
                SetImage(IconAddress);
                if (!string.IsNullOrEmpty(_iconAddress2))
                {
                    ConstructCompoundedIcon();
                }
            }

            RegisterControlCallbacks();

            // The toggle is hidden unless IsToggle is set, and only then is its picking mode set
            // to Position so it can receive pointer events.
            Toggle.style.display = IsToggle ? DisplayStyle.Flex : DisplayStyle.None;
            if (IsToggle)
            {
                Toggle.pickingMode = PickingMode.Position;
            }
            if (!string.IsNullOrEmpty(_iconAddressChecked))
            {
                RegisterFlipImageWithToggleState();
            }
        }

        public void RegisterButtonActionAndRememberIt(Action action)
        {
            // Not the pretties, but get the job done. We'll call it when we delete the socket
            RememberedAction = action;
            Button.clicked += action;
        }

        public void RegisterToggleState(Action callback = null)
        {
            // Each pointer-up on the button inverts ToggleStateChecked and then invokes the
            // optional callback; the button is passed as user data, so the handler reads state
            // from that argument.
            Button.RegisterCallback<PointerUpEvent, IconButtonWithLabel>((evt, thisIconButtonWithLabel) =>
            {
                Debug.Log("I am on the flipping toggle state");
                thisIconButtonWithLabel.FlipToggleState();
                callback?.Invoke();
            }, this);
        }

        private void RegisterFlipImageWithToggleState()
        {
            Button.RegisterCallback<PointerUpEvent, IconButtonWithLabel>(async (e, thisIconButtonWithLabel) =>
            {
                // Innocent await to trigger the state change before being rendered
                await Task.Yield();
                // Task.Yield lets the remaining pointer-up handlers run first, so the checked
                // state read here already includes a flip made by a handler such as
                // RegisterToggleState's, whichever was registered first.
                thisIconButtonWithLabel.SetImage(thisIconButtonWithLabel.ToggleStateChecked
                    ? thisIconButtonWithLabel._iconAddressChecked
                    : thisIconButtonWithLabel.IconAddress);
            }, this);
        }

        private void RegisterFlipButtonStateWithToggleState()
        {
            Button.RegisterCallback<PointerUpEvent, IconButtonWithLabel>((evt, thisIconButtonWithLabel) =>
            {
                // Inverts the checked state on every pointer-up without touching the image or any
                // callback.
                thisIconButtonWithLabel.ToggleStateChecked = !thisIconButtonWithLabel.ToggleStateChecked;
            }, this);
        }

     

        /// <summary>
        /// Shrinks the main icon and its parent to make room for the second icon; a missing label
        /// allows the larger size.
        /// </summary>
        private void ConstructCompoundedIcon()
        {
            // Remove label and set icon in its place if not icon
            if (string.IsNullOrEmpty(LabelText))
            {
                // With no label the icon is 15 by 15 in a 20-wide parent; with a label it narrows
                // to 10 by 15 in a 15-wide parent.
                Icon.style.width = new StyleLength(15f);
                Icon.style.height = new StyleLength(15f);
                Icon.parent.style.width = new StyleLength(20f);
            }
            else
            {
                Icon.style.width = new StyleLength(10f);
                Icon.style.height = new StyleLength(15f);
                Icon.parent.style.width = new StyleLength(15f);
            }

            // Equip icon2
            _icon2.style.display = DisplayStyle.Flex;
            SetImage(_iconAddress2, _icon2);
        }

        /// <summary>
        /// Wires the toggle's value change to the image swap, and the button's click to the base
        /// class's open or close transition, chosen by which transition element names are set.
        /// </summary>
        private void RegisterControlCallbacks()
        {
            // Toggle callbacks
            Toggle.RegisterValueChangedCallback(evt =>
            {
                // Value changes are ignored unless IsToggle is set, and the image only changes
                // when a checked image address exists.
                if (!IsToggle) return;
                if (!string.IsNullOrEmpty(_iconAddressChecked))
                {
                    SetImage(evt.newValue ? _iconAddressChecked : IconAddress);
                }
            });

            // Transition states for "closing" an existing element
            if (_transitionElementStartsClosed == "liquidpedia-window")
            {
                // leave it to transitions controller
                return;
            }

            // Reached for every name except that single window name; for that name no click
            // handler is added and ToggleStateChecked is left as it was.
            var hasClosedElement = !string.IsNullOrEmpty(_transitionElementStartsClosed);
            var hasOpenedElement = !string.IsNullOrEmpty(_transitionElementStartsOpened);

            if (hasClosedElement || hasOpenedElement)
            {
                // Any transition target starts the button in the checked state.
                ToggleStateChecked = true;
            }

            // A closed element takes precedence: with both names set, a click still targets
            // ClosedElement. OpenedElement is used only when it is the sole name, and with neither
            // name no handler is added.
            switch (hasClosedElement)
            {
                // Only for closing a view or window
                case true when hasOpenedElement:
                    Button.clicked += () => OpenOrClose(TransitionsElementsSet.ClosedElement);
                    break;
                case true:
                    Button.clicked += () => OpenOrClose(TransitionsElementsSet.ClosedElement);
                    break;
                // For opening a chosen view inside elements container
                case false when hasOpenedElement:
                    Button.clicked += () => OpenOrClose(TransitionsElementsSet.OpenedElement);
                    break;
                case false:
                    // no transition here; leave it to button runner
                    return;
            }
        }


        public void OpenOrCloseLiquidpediaWindow()
        {
             // Runs the same ClosedElement transition a click would trigger, for callers that
             // drive it directly.
             OpenOrClose(TransitionsElementsSet.ClosedElement);
        }


        public void SetImage(string address, VisualElement icon = null)
        {
            // Defaults to the main icon, so callers pass a target only for the second icon.
            icon ??= Icon;
            // If the loader throws, the exception is logged as a warning and the element keeps its
            // current background.
            try
            {
                var texture = MelveNexLoader.Addressable<Texture2D>(address);

                icon.style.backgroundImage = new StyleBackground(texture);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }


        public void SetLabel(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                HideLabel();
            }
            else
            {
                // Crude hardcoded for now
                if (text.Length > 10)
                {
                    ShowLabel();
                    // Text over 10 characters is cut to 10 plus a period: "ResearchLab1" (12
                    // characters) shows as "ResearchLa.".
                    _label.text = text.Substring(0, 10) + ".";
                }
                else
                {
                    ShowLabel();
                    _label.text = text;
                }
            }
        }

        public void HideLabel()
        {
            _label.style.display = DisplayStyle.None;
            // The two class names are swapped so the button carries the standard class when the
            // label is hidden and the with-label class when it is shown, never both through these
            // methods.
            Button.AddToClassList("icon-button-standard");
            Button.RemoveFromClassList("icon-button-with-label");
        }

        private void ShowLabel()
        {
            _label.style.display = DisplayStyle.Flex;
            Button.AddToClassList("icon-button-with-label");
            Button.RemoveFromClassList("icon-button-standard");
        }

        public void ClosePanelOnClick(VisualElement panelToClose)
        {
            // Each call adds another handler; the panel is hidden and disabled on every click, and
            // nothing here shows it again.
            Button.clicked += () =>
            {
                panelToClose.style.display = DisplayStyle.None;
                panelToClose.SetEnabled(false);
            };
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<IconButtonWithLabel, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            /// <summary>
            /// UXML attribute names map as IconAddress, icons-address-2, icon-address-checked,
            /// is-toggle and Label; all default to empty or false.
            /// </summary>
            private readonly UxmlStringAttributeDescription _iconAddress = new UxmlStringAttributeDescription
                {name = "IconAddress", defaultValue = ""};

            private readonly UxmlStringAttributeDescription _iconAddress2 = new UxmlStringAttributeDescription
                {name = "icons-address-2", defaultValue = ""};

            private readonly UxmlStringAttributeDescription _iconAddressChecked = new UxmlStringAttributeDescription
                {name = "icon-address-checked", defaultValue = ""};

            private readonly UxmlBoolAttributeDescription _isToggle = new UxmlBoolAttributeDescription
                {name = "is-toggle", defaultValue = false};

            private readonly UxmlStringAttributeDescription _labelText = new UxmlStringAttributeDescription
                {name = "Label", defaultValue = ""};

         

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                var buttonWithLabel = ve as IconButtonWithLabel;

                buttonWithLabel.IconAddress = _iconAddress.GetValueFromBag(bag, cc);
                buttonWithLabel._iconAddress2 =
                    _iconAddress2.GetValueFromBag(bag, cc);
                buttonWithLabel.LabelText = _labelText.GetValueFromBag(bag, cc);
                buttonWithLabel._iconAddressChecked = _iconAddressChecked.GetValueFromBag(bag, cc);
                buttonWithLabel.IsToggle = _isToggle.GetValueFromBag(bag, cc);

                // Base-class values are read after this class's fields, just before PostInit
                // applies everything.
                GrabWelveNixValuesFromUxml(buttonWithLabel, bag, cc);


                // Runs PostInit a second time, now with the attribute values, so the label,
                // images, toggle visibility and handlers reflect the UXML.
                buttonWithLabel.PostInit();
            }
        }
    }
}
