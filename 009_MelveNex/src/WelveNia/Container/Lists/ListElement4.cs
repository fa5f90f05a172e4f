/*
 * Builds an indentable list row from a UXML template, with up to two labels, two meta labels, an
 * icon and a chevron, and redirects added children into a function container inside the row. The
 * constructor loads the template into a static cache once, attaches its first child directly to
 * the hierarchy and finds the parts by name. UxmlTraits.Init stores the attribute values in fields
 * and then calls PostInit. PostInit hides the icon or id parts depending on what was given, loads
 * the icon, writes the labels, shifts the row by its indent, draws the chevron and picks an
 * elevation class from the indent level. Rows built in code get this treatment only if PostInit is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.ExpansionPanel;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Lists
{
    /// <summary>
    /// An element that you can place into a ListView.
    /// </summary>
    public class ListElement4 : WelveNixVisualElementContainer
    {
        private readonly Label _label1;
        private readonly Label _label2;
        private readonly Label _labelMeta1;
        private readonly Label _labelMeta2;

        public readonly VisualElement Icon;

        private readonly VisualElement ListItem;

        private readonly VisualElement ChevronIcon;
        private readonly VisualElement ItemId;

        private ChevronDirection ChevronDirection;

        public int IndentLevel;

        private ExpansionPanelLower ExpansionPanel;

        /// <summary>
        /// Returned by contentContainer, so Add on this element places children inside the
        /// template's function-container element rather than beside the template.
        /// </summary>
        internal VisualElement m_Container;

        public override VisualElement contentContainer
        {
            get
            {
                return m_Container;
            }
        }

        private readonly VisualElement _listIconFrame;
        private static VisualTreeAsset _template;

        /// <summary>
        /// Indexed by IndentLevel modulo the list size. Level 0 gives dp02-overlay and levels 1 to
        /// 3 give dp01-overlay; level 5 gives 5 % 4 = 1, so dp01-overlay.
        /// </summary>
        private static readonly List<string> AllElevationStyle = new()
        {
            "dp02-overlay", "dp01-overlay", "dp01-overlay", "dp01-overlay"
        };

        private string ElevationStyle
        {
            get
            {
                return AllElevationStyle[IndentLevel % AllElevationStyle.Count];
            }
        }

        internal string _iconAddress = "";
        public string _label1Text = "";
        internal string _label2Text = "";
        internal string _labelMeta1Text = "";
        internal string _labelMeta2Text = "";

        public string LinkedVisualElement { get; internal set; } = "";

        public ListElement4()
        {
            if (_template == null)
            {
                _template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/Lists/list-element-4.uxml");
            }

            var element = _template.Instantiate().Children().First();

            
            // hierarchy.Add attaches the template root to this element itself. Plain Add goes
            // through contentContainer, which points into the template and is still unset at this
            // point.
            hierarchy.Add(element);

            m_Container = element.Q<VisualElement>("function-container");
            ItemId = element.Q<VisualElement>("item-id");
            ListItem = element;
            _label1 = element.Q<Label>("label-1");
            _label2 = element.Q<Label>("label-2");
            _labelMeta1 = element.Q<Label>("label-meta-1");
            _labelMeta2 = element.Q<Label>("label-meta-2");
            Icon = this.Q<VisualElement>("list-icon");
            _listIconFrame = this.Q<VisualElement>("list-icon-frame");
            ChevronIcon = element.Q<VisualElement>("chevron-icon");
            
            // The fields still hold their empty defaults here; PostInit, through SetLabels, writes
            // the real texts later.
            _label1.text = _label1Text;
            _label2.text = _label2Text;
            _labelMeta1.text = _labelMeta1Text;
            _labelMeta2.text = _labelMeta2Text;

            style.minWidth = 392;
        }

        /// <summary>
        /// Applies the stored field values to the visual parts and must run after those fields are
        /// set, as UxmlTraits.Init does. With no icon address, a non-empty Label1 hides only the
        /// icon frame, while an empty Label1 hides the whole item-id block. With an address, the
        /// icon is loaded and nothing is hidden here.
        /// </summary>
        internal void PostInit()
        {
            var hasIcon = !string.IsNullOrEmpty(_iconAddress);
            var hasLabel = !string.IsNullOrEmpty(_label1Text);
            
            if (!hasIcon)
            {
                if (hasLabel)
                {
                   _listIconFrame.style.display = DisplayStyle.None;
                }
                else if (!hasLabel)
                {
                    ItemId.style.display = DisplayStyle.None;
                }
            }
            else
            {
                SetImage(_iconAddress);
            }
            
            SetLabels();
            SetIndent();
            SetChevronDirectionImage();
            
            // Removing dp01-overlay first means a row whose computed class is dp02-overlay does
            // not keep both classes; for dp01-overlay rows the class is simply added back.
            ListItem.RemoveFromClassList("dp01-overlay");
            ListItem.AddToClassList(ElevationStyle);

        }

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
        /// Writes all four texts onto their labels, and an empty Label2 text hides that label.
        /// </summary>
        public void SetLabels()
        {
            var hasLabel2 = !string.IsNullOrEmpty(_label2Text);
            
            _label1.text = _label1Text;
            _label2.text = _label2Text;
            _labelMeta1.text = _labelMeta1Text;
            _labelMeta2.text = _labelMeta2Text;
            
            if (!hasLabel2)
            {
                _label2.style.display = DisplayStyle.None;
            }
            else
            {
                _label2.text = _label2Text;
            }
        }

        /// <summary>
        /// Also adds the button-standard class, so a call both styles the row and sets and draws
        /// the new chevron.
        /// </summary>
        internal void SetChevronDirectionImage(ChevronDirection chevronDirection)
        {
            AddToClassList("button-standard");
            ChevronDirection = chevronDirection;
            SetChevronDirectionImage();
        }

        /// <summary>
        /// None hides the chevron icon, and Right, Down and Up load the matching white chevron
        /// texture. A value outside the enum throws ArgumentOutOfRangeException, which PostInit
        /// does not catch.
        /// </summary>
        private void SetChevronDirectionImage()
        {
            switch (ChevronDirection)
            {
                case ChevronDirection.None:
                    ChevronIcon.style.display = DisplayStyle.None;
                    break;
                case ChevronDirection.Right:
                    ChevronIcon.style.backgroundImage = MelveNexLoader.Addressable<Texture2D>("icons-white/chevron-right.png");
                    break;
                case ChevronDirection.Down:
                    ChevronIcon.style.backgroundImage = MelveNexLoader.Addressable<Texture2D>("icons-white/chevron-down.png");
                    break;
                case ChevronDirection.Up:
                    ChevronIcon.style.backgroundImage = MelveNexLoader.Addressable<Texture2D>("icons-white/chevron-up.png");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetIndent()
        {
            // Each level moves the item-id block right by 55 pixels through its left offset, so
            // IndentLevel 2 gives left = 110.
            const int MARGIN_PER_LAYER = 55;
            
            ItemId.style.left = IndentLevel * MARGIN_PER_LAYER;
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<ListElement4, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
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

            /// <summary>
            /// Defaults to None, which makes PostInit hide the chevron.
            /// </summary>
            readonly UxmlEnumAttributeDescription<ChevronDirection> chevronDirection = new()
            {
                name = "chevron",
                defaultValue = ChevronDirection.None,
            };

            readonly UxmlIntAttributeDescription indentLevel = new()
            {
                name = "indent-level",
                defaultValue = 0,
            };

            readonly UxmlStringAttributeDescription linkedVisualElement = new()
            {
                name = "linked-visual-element",
                defaultValue = "",
            };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var e = (ve as ListElement4);
                // Called before this element's own attributes are read.
                GrabWelveNixValuesFromUxml(e, bag, cc);

                e._iconAddress = iconAddress.GetValueFromBag(bag, cc);
                e._label1Text = labelText1.GetValueFromBag(bag, cc);
                e._label2Text = labelText2.GetValueFromBag(bag, cc);
                e._labelMeta1Text = labelText3.GetValueFromBag(bag, cc);
                e._labelMeta2Text = labelText4.GetValueFromBag(bag, cc);
                e.ChevronDirection = chevronDirection.GetValueFromBag(bag, cc);
                e.IndentLevel = indentLevel.GetValueFromBag(bag, cc);
                e.LinkedVisualElement = linkedVisualElement.GetValueFromBag(bag, cc);

                // Runs last, so PostInit sees every attribute value, including IndentLevel for the
                // indent and elevation class and ChevronDirection for the chevron.
                e.PostInit();
            }
        }
    }
}
