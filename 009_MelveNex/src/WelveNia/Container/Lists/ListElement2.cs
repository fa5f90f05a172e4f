/*
 * Builds a list row from a UXML template holding two text labels, two meta labels and an icon, and
 * lets UXML attributes fill them. The constructor loads the template once into a static cache,
 * instantiates it and looks up the labels and icon by name; at that point the labels get the empty
 * default texts. When the element comes from UXML, UxmlTraits.Init reads the attribute values into
 * the text properties, loads the icon if an address was given, and copies the texts onto the
 * labels.
 */
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Lists
{
    /// <summary>
    /// An element that you can place into a ListView.
    /// </summary>
    public class ListElement2 : VisualElement
    {
        public Label Label1;
        public Label Label2;
        public Label LabelMeta1;
        public Label LabelMeta2;

        public readonly VisualElement Icon;

        public string IconAddress { get; private set; } = "";
        public string Label1Text { get; private set; } = "";
        public string Label2Text { get; private set; } = "";
        public string LabelMeta1Text { get; private set; } = "";
        public string LabelMeta2Text { get; private set; } = "";

        /// <summary>
        /// Shared by every instance: it is loaded on the first construction and reused by every
        /// later one.
        /// </summary>
        static VisualTreeAsset _template;
        public ListElement2()
        {
            if(_template == null)
            {
                _template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/Lists/list-element-2.uxml");
            }

            var elements = _template.Instantiate();

            // The whole instantiated TemplateContainer is added as a child, wrapper included.
            Add(elements);

            Label1 = elements.Q<Label>("label-1");
            Label2 = elements.Q<Label>("label-2");
            LabelMeta1 = elements.Q<Label>("label-meta-1");
            LabelMeta2 = elements.Q<Label>("label-meta-2");

            // Queried from this element rather than from elements, which here covers the same
            // subtree because elements is the only child.
            Icon = this.Q<VisualElement>("item-icon");

            // The text properties still hold their empty defaults here, so the labels start blank
            // until UxmlTraits.Init overwrites them.
            Label1.text = Label1Text;
            Label2.text = Label2Text;
            LabelMeta1.text = LabelMeta1Text;
            LabelMeta2.text = LabelMeta2Text;
        }

        /// <summary>
        /// Any exception thrown while loading the texture or assigning it is logged as a warning,
        /// which leaves the icon's previous background in place.
        /// </summary>
        public void SetImage(string address)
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

        [Preserve]
        public new class UxmlFactory : UxmlFactory<ListElement2, UxmlTraits>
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

                var e = (ve as ListElement2);

                e.IconAddress = iconAddress.GetValueFromBag(bag, cc);
                e.Label1Text = labelText1.GetValueFromBag(bag, cc);
                e.Label2Text = labelText2.GetValueFromBag(bag, cc);
                e.LabelMeta1Text = labelText3.GetValueFromBag(bag, cc);
                e.LabelMeta2Text = labelText4.GetValueFromBag(bag, cc);

                // An empty or missing address skips loading, so the icon keeps whatever background
                // the template gives it.
                if (!string.IsNullOrEmpty(e.IconAddress))
                {
                    e.SetImage(e.IconAddress);
                }

                e.Label1.text = e.Label1Text;
                e.Label2.text = e.Label2Text;
                e.LabelMeta1.text = e.LabelMeta1Text;
                e.LabelMeta2.text = e.LabelMeta2Text;
            }
        }
    }
}
