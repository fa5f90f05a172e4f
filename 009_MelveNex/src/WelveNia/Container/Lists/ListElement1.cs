/*
 * Builds a list row from a shared UXML template with an icon, a main label, a meta label and an
 * optional more-options button, and can bind the row to a named element elsewhere in the UI. The
 * constructor only instantiates the template and finds its parts. UxmlTraits.Init then copies the
 * UXML attributes into the private fields and calls PostInit, which shows or hides the icon and
 * button and, when a linked element name is set, hooks pointer-up to SelectThisPage.
 * SelectThisPage resolves the linked element once, asks it to become its notebook's page, fades it
 * in when the page really changed, and finally activates the row.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container;
using WelveNia.InputControls.Buttons;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Lists
{
    public class ListElement1:WelveNixVisualElementContainer
    {
        /// <summary>
        /// These four values come from UXML attributes and stay empty until UxmlTraits.Init assigns
        /// them, which happens after the constructor has run.
        /// </summary>
        string IconAddress = "";
        string LinkedVisualElementName = "";
        string Label1Text = "";
        string LabelMeta1Text = "";
        /// <summary>
        /// Resolved by name on the first SelectThisPage call and reused afterwards; a lookup that
        /// finds nothing leaves it null, so the next call searches again.
        /// </summary>
        private WelveNixVisualElement LinkedElement;


        public Label Label1;
        public Label LabelMeta1;
        public bool isDefaultPage = false;
        private bool _moreOptions;

        public readonly VisualElement Icon;
        private IconButtonWithLabel _moreOptionsElement;
        
        /// <summary>
        /// Static, so the template is loaded through MelveNexLoader once and shared by every
        /// ListElement1 instance.
        /// </summary>
        private static VisualTreeAsset _template;
        
        public ListElement1()
        {

            if (_template == null)
                _template = MelveNexLoader.Addressable<VisualTreeAsset>(
                    "UXML_Templates/Containers/Lists/list-element-1.uxml");
            // Only the first root child of the instantiated tree is kept and added, so the row
            // holds the template content without the wrapper that Instantiate returns.
            var e = _template.Instantiate().Children().First();
            Add(e);

            Label1 = e.Q<Label>("item-label");
            LabelMeta1 = e.Q<Label>("label-meta-1");
            Icon = this.Q<VisualElement>("item-icon");
            _moreOptionsElement = e.Q<IconButtonWithLabel>("more-options-button");
            // The text fields are still empty here, so both labels start blank; the real text is
            // written later by UxmlTraits.Init.
            Label1.text = Label1Text;
            LabelMeta1.text = LabelMeta1Text;
        }

        /// <summary>
        /// We need to apply states on PostInit because the Uxml Traits do some funky initialisation with after
        /// CreateAsset callback (this is done because this way random order of initialisations are handled)
        /// Before Traits the container would be disassociated - therefor it is done after traits ( a bit laggy)
        /// </summary>
        public void PostInit()
        {
            // Apply Image
            if (!string.IsNullOrEmpty(IconAddress))
            {
                SetImage(IconAddress);
            }
            else
            {
                // With no icon address the icon element stays in the tree but is hidden with
                // display none.
                Icon.style.display = DisplayStyle.None;
            }
            
            // MoreOptions
            _moreOptionsElement.style.display =_moreOptions? DisplayStyle.Flex: DisplayStyle.None;
           
            // Set ActiveContent
            if (!string.IsNullOrEmpty(LinkedVisualElementName))
            {
                // Only rows with a linked element name get a pointer-up handler; a row without one
                // does nothing when clicked.
                RegisterCallback<PointerUpEvent>((_) => { SelectThisPage(false); });
            }
        }

        /// <summary>
        /// Opens the linked SectionLarge as the current notebook page and then marks this row
        /// active. With isDefault false, the first lookup also closes the linked element without a
        /// transition before it is selected.
        /// </summary>
        public async Task SelectThisPage(bool isDefault = false)
        {
            var elementName = LinkedVisualElementName;
            if (LinkedElement == null)
            {
                // Only logs an error when the first lookup happens during the Awake or Start
                // phase; the lookup still runs.
                if (PrimalState.InitPhase == InitPhase.Awake || PrimalState.InitPhase==InitPhase.Start)
                {
                    Debug.LogError("Default Select this page was not done in Awake");
                }

                LinkedElement = UIToolkitQueries.QueryFirst<WelveNixVisualElement>(elementName);
                if (!isDefault) WelveNixVisualElement.CloseWithoutTransition(LinkedElement, true, 0);
            }
            
            if (LinkedElement != null)
            {
                var e = LinkedElement;
                // Only SectionLarge is handled; any other linked type throws, and SetActive is
                // then not reached.
                switch (e)
                {
                    case SectionLarge p:
                        // SectionLarge.SelectThisPage returns false when this page was already the
                        // notebook's last opened page, so the fade-in below runs only for a real
                        // page change.
                        if (await p.SelectThisPage(false, SectionLarge.PageDirection.Right))
                        {
                            // This part is undesirable but necessary. Since the element is deleted and
                            // restructured a transition does not work. Therefor the element is being blended
                            // out via CSS, is being moved, and blended back in via C#.
                            p.AddToClassList("page-up-close");
                            p.AddToClassList("transition-page-fast");
                            p.style.opacity = 0;
                            // The trigger and zero opacity must reach a rendered frame before the
                            // wait starts, which is why Task.Yield sits between adding the trigger
                            // and waiting for the transition to end.
                            p.AddTransitionTrigger(0);
                            await Task.Yield();
                            await p.WaitForTransitionToEnd();
                            p.RemoveTransitionTrigger(0);
                            p.style.opacity = 1;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException($"LinkedElementwith name: {LinkedElement.name} is not a supported Type (e.g. SectionLarge)");
                }
            }

            // Runs whether or not a linked element was found, so the row becomes active with a
            // left tab direction even when no page changed.
            SetActive(true, true, WelveNixVisualElement.TabDirection.Left);
        }

      

        /// <summary>
        /// Any exception from loading the texture is logged as a warning, so a bad icon address
        /// leaves the icon without an image instead of aborting UXML creation.
        /// </summary>
        private void SetImage(string address)
        {
            try
            {
                var iconImage = MelveNexLoader.Addressable<Texture2D>(address);

                Icon.style.backgroundImage = iconImage;
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<ListElement1, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            /// <summary>
            /// UXML attribute names map to fields: IconAddress, linked-visual-element, Label1,
            /// label-meta1 into LabelMeta1Text, and more-options into the button visibility flag.
            /// </summary>
            private readonly UxmlStringAttributeDescription iconAddress =
                new() { name = "IconAddress", defaultValue = "" };

            private readonly UxmlStringAttributeDescription linkedVisualElement =
                new() { name = "linked-visual-element", defaultValue = "" };


            private readonly UxmlStringAttributeDescription labelText1 =
                new() { name = "Label1", defaultValue = "" };

            private readonly UxmlStringAttributeDescription labelText3 =
                new() { name = "label-meta1", defaultValue = "" };

            private readonly UxmlBoolAttributeDescription moreOptions =
                new() { name = "more-options", defaultValue = false };

            /// <summary>
            /// PostInit runs before GrabWelveNixValuesFromUxml here, unlike the other
            /// containers, so PostInit cannot depend on the shared welvenix values.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var parent = ve as ListElement1;

                // Get relevant Values from UI
                parent.IconAddress = iconAddress.GetValueFromBag(bag, cc);
                parent.LinkedVisualElementName = linkedVisualElement.GetValueFromBag(bag, cc);
                parent.Label1Text = labelText1.GetValueFromBag(bag, cc);
                parent.LabelMeta1Text = labelText3.GetValueFromBag(bag, cc);

                // Apply LabelText
                if (!string.IsNullOrEmpty(parent.IconAddress)) parent.SetImage(parent.IconAddress);

                // The labels are written again here because only now do the text fields hold the
                // attribute values read above.
                parent.Label1.text = parent.Label1Text;
                parent.LabelMeta1.text = parent.LabelMeta1Text;
                // Must be read before PostInit, which uses it to show or hide the more-options
                // button.
                parent._moreOptions = moreOptions.GetValueFromBag(bag, cc);
                parent.PostInit();


                GrabWelveNixValuesFromUxml(parent, bag, cc);
            }
        }
    }
}
