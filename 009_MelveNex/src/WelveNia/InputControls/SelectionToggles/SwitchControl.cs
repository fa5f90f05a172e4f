/*
 * Builds an on/off switch from a cached UXML template with a toggle named "switch" in both a
 * left-aligned and a right-aligned container. The UXML traits first write the label into every
 * "switch-label" element. They then keep only the container for the chosen side, and read the
 * shared base values last. Toggle resolves to the kept side's toggle. Three binding methods tie it
 * to a bool property, found by name, by expression or as a static member: user edits write the
 * property, and a 100 ms poll copies outside changes back.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.InputControls.SelectionToggles
{
    public class SwitchControl : WelveNixVisualElementInput
    {
        /// <summary>
        /// Both toggles are captured before either container is removed, so Toggle keeps a valid
        /// reference whichever side survives.
        /// </summary>
        private readonly Toggle _leftToggle;
        private readonly Toggle _rightToggle;

        /// <summary>
        /// The side applied to the layout; Toggle reads it to pick which of the two toggles is
        /// live.
        /// </summary>
        internal CheckboxDirection _checkboxDirection;

        /// <summary>
        /// For Uxml
        /// </summary>
        [Preserve]
        public class UxmlFactory : UxmlFactory<SwitchControl, UxmlTraits>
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
            private readonly UxmlStringAttributeDescription labelText = new UxmlStringAttributeDescription
            {
                name = "Label",
                defaultValue = ""
            };

            /// <summary>
            /// Unlike Checkbox, the side defaults to Left when the attribute is absent.
            /// </summary>
            private readonly UxmlEnumAttributeDescription<CheckboxDirection> side =
                new UxmlEnumAttributeDescription<CheckboxDirection>
                {
                    name = "CheckboxDirection",
                    defaultValue = CheckboxDirection.Left
                };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                SwitchControl goldSwitch = (SwitchControl)ve;

                // The label is set while both containers are still attached, so SetLabel's query
                // reaches the labels on both sides; only the one whose container survives stays
                // visible.
                goldSwitch.Label = labelText.GetValueFromBag(bag, cc);
                goldSwitch.SetLabel(goldSwitch.Label);

                goldSwitch._checkboxDirection = side.GetValueFromBag(bag, cc);
                // The attribute is read again and applied, which detaches the unchosen container,
                // so this must follow SetLabel.
                goldSwitch.SetCheckboxDirection(side.GetValueFromBag(bag, cc));

                // Here the base values are read after the layout change, whereas Checkbox reads
                // them first.
                GrabWelveNixValuesFromUxml(goldSwitch, bag, cc);
            }
        }

        private static VisualTreeAsset _template;

        public Toggle Toggle => _checkboxDirection == CheckboxDirection.Left ? _leftToggle : _rightToggle;

        /// <summary>
        /// This only stores the text. Changing it after construction does not update the displayed
        /// labels, because only SetLabel writes them.
        /// </summary>
        public string Label { get; internal set; } = "";

        public SwitchControl()
        {
            // Loaded once and cached statically for all switches; the first child of each
            // instantiated copy becomes this switch's root.
            _template ??= MelveNexLoader.Addressable<VisualTreeAsset>(
                "UXML_Templates/InputControls/SelectionToggles/switch.uxml");
            VisualElement uxml = ((VisualElement)_template.Instantiate()).Children().First();
            Add(uxml);

            VisualElement leftContainer = uxml.Q<VisualElement>("left-aligned");
            VisualElement rightContainer = uxml.Q<VisualElement>("right-aligned");

            // Q returns the first Toggle named "switch" in each container, or null if the template
            // lacks one.
            _leftToggle = leftContainer.Q<Toggle>("switch");
            _rightToggle = rightContainer.Q<Toggle>("switch");
        }

        private void SetLabel(string text)
        {
            // Every matching label gets the text, including one in a container that is removed
            // later.
            this.Query<Label>("switch-label").ForEach(label => label.text = text);
        }

        private void SetCheckboxDirection(CheckboxDirection direction)
        {
            _checkboxDirection = direction;

            VisualElement leftContainer = this.Q<VisualElement>("left-aligned");
            VisualElement rightContainer = this.Q<VisualElement>("right-aligned");

            // Shows the chosen container and detaches the other; any other enum value throws
            // ArgumentOutOfRangeException.
            switch (_checkboxDirection)
            {
                case CheckboxDirection.Left:
                    leftContainer.style.display = DisplayStyle.Flex;
                    rightContainer.RemoveFromHierarchy();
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
        /// BindToProperty(myMODInstance, "showBounds")
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="propertyName"></param>
        /// <typeparam name="T"></typeparam>
        public void BindToProperty<T>(T instance, string propertyName)
        {
            // The lookup uses the runtime type of instance, not T, and finds only a public
            // property with exactly this name; a null instance throws NullReferenceException here.
            PropertyInfo property = instance.GetType().GetProperty(propertyName);
            if (property == null)
            {
                throw new Exception($"Property {propertyName} not found in {instance.GetType().Name}");
            }

            // The property must hold a bool, or the unboxing cast throws InvalidCastException. For
            // example, a true property turns the switch on. Turning the switch off sets the
            // property to false, and if code sets it true again, the poll flips the switch back
            // within about 100 ms.
            bool initialValue = (bool)property.GetValue(instance);
            Toggle.value = initialValue;

            // When the poll sets Toggle.value, the change event writes that same value back to the
            // property.
            Toggle.RegisterValueChangedCallback(evt => property.SetValue(instance, evt.newValue));

            Toggle.schedule.Execute(() =>
            {
                bool propertyValue = (bool)property.GetValue(instance);
                if (propertyValue != Toggle.value)
                {
                    Toggle.value = propertyValue;
                }
            }).Every(100);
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
            // The body must be a property access, because fields or method calls fail these casts.
            // The object in the lambda only identifies the property; reads and writes go to
            // instance.
            MemberExpression memberExpression = (MemberExpression)propertyExpression.Body;
            PropertyInfo propertyInfo = (PropertyInfo)memberExpression.Member;

            bool initialValue = (bool)propertyInfo.GetValue(instance);
            Toggle.value = initialValue;

            Toggle.RegisterValueChangedCallback(evt => propertyInfo.SetValue(instance, evt.newValue));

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

            // A null target means the property must be static; an instance property makes GetValue
            // throw TargetException.
            bool initialValue = (bool)propertyInfo.GetValue(null);
            Toggle.value = initialValue;

            Toggle.RegisterValueChangedCallback(evt => propertyInfo.SetValue(null, evt.newValue));

            // Same 100 ms poll as the instance bindings, reading the static value.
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
