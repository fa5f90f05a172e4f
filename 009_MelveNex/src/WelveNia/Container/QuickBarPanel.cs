/*
 * A panel that takes its icon, label and Liquidpedia entry from its first child, switching on the
 * child's concrete type to find where that control keeps them. Icon and Label are computed on
 * every read, not cached. ListView children are handled by the icon and label lookups but not by
 * the entry lookup. The UXML traits read one boolean attribute and then call PostInit.
 */
using System;
using System.Linq;
using MelveNex.Core.GUI.WelveNia;
using WelveNia.Advanced;
using WelveNia.Container.Advanced;
using WelveNia.Container.Lists;
using WelveNia.InputControls.Buttons;
using UnityEngine.UIElements;

namespace WelveNia.Container
{
    public class QuickBarPanel : SimplePanel
    {
        /// <summary>
        /// Filled from the is-block-container UXML attribute, and false when the attribute is
        /// absent.
        /// </summary>
        public bool IsBlockContainer;

        public VisualElement Icon => GetIconFromChild();

        public string Label => GetLabelFromChild();


        public QuickBarPanel()
        {
            // Zeroes the top and bottom padding of the content area; horizontal padding is left as
            // styled.
            contentContainer.style.paddingBottom = 0;
            contentContainer.style.paddingTop = 0;
        }

        /// <summary>
        /// Sealed so subclasses cannot move the content container; it stays the one from
        /// SimplePanel that the constructor pads.
        /// </summary>
        public sealed override VisualElement contentContainer => base.contentContainer;

        private VisualElement GetIconFromChild()
        {
            // FirstOrDefault makes an empty panel return null instead of throwing, unlike the
            // label and entry lookups below.
            var directChild = this.Children().FirstOrDefault();
            if (directChild is null)
                return null;

            // Type patterns are tried in order, so the SimplePanel arm, placed after the specific
            // controls, also covers a nested QuickBarPanel. ListView has no icon and yields null,
            // and any other type throws.
            return directChild switch
            {
                PanelSection panelSection => panelSection.TitleIcon,
                ExpandDown expandDown => expandDown.ListElement.Icon,
                ListElement4 listElement4 => listElement4.Icon,
                TransformControl transformControl => transformControl.ExpandDown.ListElement.Icon,
                IconButtonWithLabel iconButtonWithLabel => iconButtonWithLabel.Icon,
                TextButtonWithIcon textButtonWithIcon => textButtonWithIcon.Icon,
                SimplePanel regularPanel => regularPanel.TitleIcon,
                ListView listView => null,
                _ => throw new ArgumentOutOfRangeException(nameof(directChild), directChild,
                    $"Visual Element Type {directChild.GetType()} is not implemented")
            };
        }
        /// <summary>
        /// Returns null and logs an error when the panel has no child, since First throws on an
        /// empty sequence. ListView is not matched here, so a ListView child reaches the default
        /// branch, which logs and then throws.
        /// </summary>
        public MelveNex.Core.Data.GUI.LiquidpediaEntry GetLiquidpediaEntryFromChild()
        {
            VisualElement directChild;
            try
            {
                directChild = this.Children().First();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(
                    $"No child found for {this.name} {e}. Make sure the direct child has a different mod applied.");
                return null;
            }

            switch (directChild)
            {
                case PanelSection panelSection: return panelSection.LiquidpediaEntryInstance;
                case ExpandDown expandDown: return expandDown.LiquidpediaEntryInstance;
                case ListElement4 listElement4: return listElement4.LiquidpediaEntryInstance;
                case TransformControl transformControl: return transformControl.LiquidpediaEntryInstance;
                case IconButtonWithLabel iconButtonWithLabel: return iconButtonWithLabel.LiquidpediaEntryInstance;
                case TextButtonWithIcon textButtonWithIcon: return textButtonWithIcon.LiquidpediaEntryInstance;
                case SimplePanel regularPanel: return regularPanel.LiquidpediaEntryInstance;
                default:
                    UnityEngine.Debug.LogError(
                        $"Visual Element Type {directChild.GetType()} (name {directChild.name}) is not implemented");
                    throw new ArgumentOutOfRangeException(nameof(directChild), directChild,
                        $"Visual Element Type {directChild.GetType()} is not implemented");
            }
        }

        /// <summary>
        /// Uses the same dispatch as the entry lookup, but an empty panel yields the text "Not
        /// found" and a ListView child yields its header title.
        /// </summary>
        private string GetLabelFromChild()
        {
            VisualElement directChild;
            try
            {
                directChild = this.Children().First();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(
                    $"No child found for {this.name} {e}. Make sure the direct child has a different mod applied.");
                return "Not found";
            }

            switch (directChild)
            {
                case PanelSection panelSection: return panelSection.Label;
                // ExpandDown and TransformControl read the label of their inner ListElement, with
                // TransformControl going through its ExpandDown.
                case ExpandDown expandDown: return expandDown.ListElement._label1Text;
                case ListElement4 listElement4: return listElement4._label1Text;
                case TransformControl transformControl: return transformControl.ExpandDown.ListElement._label1Text;
                case IconButtonWithLabel iconButtonWithLabel: return iconButtonWithLabel.LabelText;
                case TextButtonWithIcon textButtonWithIcon: return textButtonWithIcon.Label;
                case SimplePanel regularPanel: return regularPanel.Label;
                case ListView listView: return listView.headerTitle;
                default:
                    UnityEngine.Debug.LogError(
                        $"Visual Element Type {directChild.GetType()} (name {directChild.name}) is not implemented");
                    throw new ArgumentOutOfRangeException(nameof(directChild), directChild,
                        $"Visual Element Type {directChild.GetType()} is not implemented");
            }
        }


        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<QuickBarPanel, UxmlTraits> { }
        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private UxmlBoolAttributeDescription m_IsBlockContainer = new()
            {
                name = "is-block-container", defaultValue = false
            };


            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                var wrapper = ve as QuickBarPanel;
                GrabWelveNixValuesFromUxml(wrapper, bag, cc);

                // Set before PostInit so the flag is in place when initialisation runs.
                wrapper.IsBlockContainer = m_IsBlockContainer.GetValueFromBag(bag, cc);

                wrapper.PostInit();
            }
        }
    }
}
