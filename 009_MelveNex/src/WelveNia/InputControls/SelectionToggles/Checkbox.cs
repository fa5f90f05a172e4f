/*
 * Builds a labelled checkbox from a shared UXML template that holds two toggle-and-label pairs,
 * one in a left-aligned container and one in a right-aligned one. When the control is created from
 * UXML, the traits' Init reads the label text and side into fields and then calls PostInit.
 * PostInit keeps only the container for the chosen side and writes the label into it. Toggle and
 * Label then resolve to the kept pair. The binding methods link that toggle to a bool property
 * both ways: user changes write the property, and a 100 ms poll copies outside changes back into
 * the toggle.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
using Label = UnityEngine.UIElements.Label;

namespace WelveNia.InputControls.SelectionToggles
{
    public class Checkbox : WelveNixVisualElementInput
    {
        /// <summary>
        /// Both pairs are captured in the constructor, before either container is removed, so these
        /// references stay valid after one container leaves the hierarchy.
        /// </summary>
        private readonly Toggle _leftToggle;
        private readonly Toggle _rightToggle;

        private readonly Label _leftAlignedLabel;
        private readonly Label _rightAlignedLabel;

        /// <summary>
        /// The side actually applied to the layout. Only SetCheckboxDirection sets it, and Toggle
        /// and Label read it to choose their pair.
        /// </summary>
        private CheckboxDirection _checkboxDirection;

        internal string _label = "";

        private static VisualTreeAsset _template;

        /// <summary>
        /// The side read from UXML, held until PostInit applies it.
        /// </summary>
        private CheckboxDirection _side;

        /// <summary>
        /// The direction must be applied before the label. SetLabel writes to Label, which picks
        /// its element from the applied direction, so reversing the calls could put the text in the
        /// pair that is then removed.
        /// </summary>
        internal void PostInit()
        {
            SetCheckboxDirection(_side);
            SetLabel(_label);
        }

        /// <summary>
        /// For Uxml
        /// </summary>
        [Preserve]
        public class UxmlFactory : UxmlFactory<Checkbox, UxmlTraits>
        {
        }

        /// <summary>
        /// Variables that exist in the UXML file need to be defined here
        /// Then you'll need to call Init() and grab their values from the Bag
        /// If this declaration fails,
        /// </summary>
        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription _labelText = new UxmlStringAttributeDescription
            {
                name = "Label",
                defaultValue = ""
            };

            private readonly UxmlEnumAttributeDescription<CheckboxDirection> _side =
                new UxmlEnumAttributeDescription<CheckboxDirection>
                {
                    name = "CheckboxDirection",
                    defaultValue = CheckboxDirection.Right
                };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                Checkbox goldCheckbox = (Checkbox) ve;

                // Shared base values are read first; the checkbox attributes below take effect
                // only when PostInit runs.
                GrabWelveNixValuesFromUxml(goldCheckbox, bag, cc);

                goldCheckbox._label = _labelText.GetValueFromBag(bag, cc);
                // With no CheckboxDirection attribute, the side defaults to Right, so the
                // right-aligned pair is kept.
                goldCheckbox._side = _side.GetValueFromBag(bag, cc);

                goldCheckbox.PostInit();
            }
        }

        public Toggle Toggle => _checkboxDirection == CheckboxDirection.Left ? _leftToggle : _rightToggle;

        public Label Label => _checkboxDirection == CheckboxDirection.Left ? _leftAlignedLabel : _rightAlignedLabel;

        public Checkbox()
        {
            // The template is loaded once and cached in a static field shared by every Checkbox;
            // Instantiate still gives each instance its own tree.
            _template ??= MelveNexLoader.Addressable<VisualTreeAsset>(
                "UXML_Templates/InputControls/SelectionToggles/checkbox.uxml");
            // Instantiate returns a wrapper element, so its first child becomes the root; a
            // template with no children makes First throw InvalidOperationException.
            VisualElement uxml = ((VisualElement)_template.Instantiate()).Children().First();
            Add(uxml);

            VisualElement leftContainer = uxml.Q<VisualElement>("left-aligned");
            VisualElement rightContainer = uxml.Q<VisualElement>("right-aligned");

            // Q returns the first match in each container, or null when the container has no
            // Toggle or Label.
            _leftToggle = leftContainer.Q<Toggle>();
            _rightToggle = rightContainer.Q<Toggle>();

            _leftAlignedLabel = leftContainer.Q<Label>();
            _rightAlignedLabel = rightContainer.Q<Label>();
        }

        public void SetLabel(string text)
        {
            Label.text = text;
        }

        private void SetCheckboxDirection(CheckboxDirection direction)
        {
            _checkboxDirection = direction;

            VisualElement leftContainer = this.Q<VisualElement>("left-aligned");
            VisualElement rightContainer = this.Q<VisualElement>("right-aligned");

            // The chosen container is made visible and the other is detached, so only one toggle
            // takes input; any value other than Left or Right throws ArgumentOutOfRangeException.
            switch (_checkboxDirection)
            {
                case CheckboxDirection.Left:
                    leftContainer.style.display = DisplayStyle.Flex;
                    rightContainer?.RemoveFromHierarchy();
                    break;

                case CheckboxDirection.Right:
                    rightContainer.style.display = DisplayStyle.Flex;
                    leftContainer.RemoveFromHierarchy();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Binds to an instance property, e.g.,
        /// BindToProperty(this, () => Switch.showBounds)
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="propertyExpression"></param>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TField"></typeparam>
        public void BindToProperty<T, TField>(T instance, Expression<Func<TField>> propertyExpression)
        {
            // The lambda body must be a property access such as () => obj.Flag; a field, constant
            // or method call fails a cast with InvalidCastException. Only the PropertyInfo is
            // kept, and reads and writes go to the instance argument, not to the object named in
            // the lambda.
            MemberExpression memberExpression = (MemberExpression)propertyExpression.Body;
            PropertyInfo propertyInfo = (PropertyInfo)memberExpression.Member;

            // The value is unboxed to bool, so a property of any other type throws
            // InvalidCastException even though TField is generic.
            bool initialValue = (bool)propertyInfo.GetValue(instance);
            Toggle.value = initialValue;

            // When the poll below sets Toggle.value, the change event writes that same value back,
            // which leaves the property unchanged.
            Toggle.RegisterValueChangedCallback(evt => propertyInfo.SetValue(instance, evt.newValue));

            // Polls every 100 ms. For example, if code sets the property from false to true, the
            // checkbox shows as checked within about 100 ms.
            Toggle.schedule.Execute(() =>
            {
                bool propertyValue = (bool)propertyInfo.GetValue(instance);
                if (propertyValue != Toggle.value)
                {
                    Toggle.value = propertyValue;
                }
            }).Every(100);
        }

        /// <summary>
        /// Binds to a static property, e.g.,
        /// BindToStaticProperty(() => Switch.showBounds)
        /// </summary>
        /// <param name="propertyExpression"></param>
        public void BindToStaticProperty(Expression<Func<bool>> propertyExpression)
        {
            MemberExpression memberExpression = (MemberExpression)propertyExpression.Body;
            PropertyInfo propertyInfo = (PropertyInfo)memberExpression.Member;

            // A null target means the expression must name a static bool property; an instance
            // property makes GetValue throw TargetException.
            bool initialValue = (bool)propertyInfo.GetValue(null);
            Toggle.value = initialValue;

            Toggle.RegisterValueChangedCallback(evt => propertyInfo.SetValue(null, evt.newValue));

            Toggle.schedule.Execute(() =>
            {
                bool propertyValue = (bool)propertyInfo.GetValue(null);
                if (propertyValue != Toggle.value)
                {
                    Toggle.value = propertyValue;
                }
            }).Every(100);
        }
    }
}
