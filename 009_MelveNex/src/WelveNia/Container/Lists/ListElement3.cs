/*
 * Builds a list row from a UXML template with two labels, two meta labels and a thumbnail, and can
 * mark the row as invalid through a style class. The constructor loads the template into a static
 * cache on first use, takes the template's first child and adds only that. It then finds the
 * labels and thumbnail by name and lets the row and its first label overflow. UxmlTraits.Init
 * fills private text fields from UXML attributes, loads the thumbnail when an address is present,
 * and writes the texts onto the labels.
 */
using System.Linq;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Lists
{
    /// <summary>
    /// An element that you can place into a ListView.
    /// </summary>
    public class ListElement3 : WelveNixVisualElementContainer
    {
        public readonly Label Label1;
        public readonly Label Label2;
        public readonly Label LabelMeta1;
        public readonly Label LabelMeta2;

        public readonly VisualElement Icon;

        private static VisualTreeAsset _template;

        private string _iconAddress = "";
        private string _label1Text = "";
        private string _label2Text = "";
        private string _labelMeta1Text = "";
        private string _labelMeta2Text = "";

        public ListElement3()
        {
            if (_template == null)
            {
                _template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/Lists/list-element-3.uxml");
            }

            var elements = _template.Instantiate();
            // Only the first child of the instantiated TemplateContainer is kept and added. The
            // row's root is therefore the template's own top element instead of the wrapper, and
            // any other top-level siblings in the template are dropped.
            var pe = elements.Children().FirstOrDefault();
            
            Add(pe);

            Label1 = pe.Q<Label>("label-1");
            Label2 = pe.Q<Label>("label-2");
            LabelMeta1 = pe.Q<Label>("label-meta-1");
            LabelMeta2 = pe.Q<Label>("label-meta-2");

            // Looked up from this element after pe is attached, so the search covers the whole
            // row.
            Icon = this.Q<VisualElement>("project-list-thumbnail");

            // Visible overflow here and on Label1 lets content that lies outside the element's box
            // still be drawn, such as the label after it is moved down by its 15 pixel top margin.
            style.overflow = Overflow.Visible;

            Label1.text = _label1Text;

            Label1.style.marginTop = 15f;
            Label1.style.overflow = Overflow.Visible;

            Label2.text = _label2Text;
            LabelMeta1.text = _labelMeta1Text;
            LabelMeta2.text = _labelMeta2Text;
        }

        /// <summary>
        /// This is private and is called only from UxmlTraits.Init. Exceptions from loading or
        /// assigning the texture are logged as warnings instead of being thrown.
        /// </summary>
        void SetImage(string address)
        {
            try
            {
                var texture2D = MelveNexLoader.Addressable<Texture2D>(address);

                Icon.style.backgroundImage = texture2D;
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }

        /// <summary>
        /// Toggles the invalid-entry style class. Adding the class when it is already present, or
        /// removing it when it is absent, leaves the class list unchanged.
        /// </summary>
        public void SetInvalid(bool invalid)
        {
            if (invalid)
            {
                AddToClassList("base-melvenex-list-invalid-entry");
            }
            else
            {
                RemoveFromClassList("base-melvenex-list-invalid-entry");
            }
        }
        
        [Preserve]
        public new class UxmlFactory : UxmlFactory<ListElement3, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            readonly UxmlStringAttributeDescription iconAddress = new()
            {
                name = "IconAddress",
                defaultValue = "",
            };

            readonly UxmlStringAttributeDescription labelText1 = new()
            {
                name = "Label1",
                defaultValue = "",
            };
            readonly UxmlStringAttributeDescription labelText2 = new()
            {
                name = "Label2",
                defaultValue = "",
            };
            readonly UxmlStringAttributeDescription labelText3 = new()
            {
                name = "label-meta1",
                defaultValue = ""
            };
            readonly UxmlStringAttributeDescription labelText4 = new()
            {
                name = "label-meta2",
                defaultValue = ""
            };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                var e = (ve as ListElement3);

                e._iconAddress = iconAddress.GetValueFromBag(bag, cc);
                e._label1Text = labelText1.GetValueFromBag(bag, cc);
                e._label2Text = labelText2.GetValueFromBag(bag, cc);
                e._labelMeta1Text = labelText3.GetValueFromBag(bag, cc);
                e._labelMeta2Text = labelText4.GetValueFromBag(bag, cc);

                // An empty address leaves the thumbnail untouched.
                if (!string.IsNullOrEmpty(e._iconAddress))
                {
                    e.SetImage(e._iconAddress);
                }

                e.Label1.text = e._label1Text;
                e.Label2.text = e._label2Text;
                e.LabelMeta1.text = e._labelMeta1Text;
                e.LabelMeta2.text = e._labelMeta2Text;
            }
        }
    }
}
