/*
 * A UI Toolkit element wraps a DropdownField, loaded from a UXML template, whose choices can be
 * strings, ints, floats or enum names, and keeps it in step with a setting object or an enum
 * property. Choices are filled once, either from UXML attributes through UxmlTraits.Init and
 * PostInit or through a Bind overload that calls SetUpDropdown and then registers callbacks. Each
 * binding works both ways: a change callback parses the selected text into the setting, and a
 * repeating scheduled poll writes the setting's value back into the field without raising change
 * events. All values are kept as strings in the field, and the typed getters parse them on demand,
 * using itemValueType and EnumType recorded at setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.InputControls
{
    public class DropdownSelectorControl : WelveNixVisualElementInput
    {
        /// <summary>
        /// Every choice and selected value lives in this inner field as a string, so every getter
        /// and setter goes through it.
        /// </summary>
        public readonly DropdownField _dropdownField;
        /// <summary>
        /// Raw semicolon-separated text from the "dropdown-items" attribute; for example
        /// "Low;Medium;High" becomes three choices in PostInit.
        /// </summary>
        private string _dropdownItems;
        private string _dropdownLabel;
        internal int _dropdownIndex;
        /// <summary>
        /// Records which setup overload filled the choices; the SetSelectedItem overloads compare
        /// against it, but on a mismatch they only log and still write the value.
        /// </summary>
        public DropdownItemValueType itemValueType;
        /// <summary>
        /// Set by CommonSetup; CommonSetup and CanBind both refuse once it is true.
        /// </summary>
        private bool _dropdownHasBeenSetUp;
        /// <summary>
        /// Round-trip format used both when building float choices and in SetSelectedItem(float),
        /// so the same float always yields the same choice string.
        /// </summary>
        private const string FloatStringFormat = "R";
        /// <summary>
        /// Only BindToProperty sets this; CanBind and BindToProperty refuse when it is true.
        /// </summary>
        private bool _bound;
        /// <summary>
        /// Holds the one external callback so RegisterValueChangedCallback can remove it before
        /// adding a replacement.
        /// </summary>
        private EventCallback<ChangeEvent<string>> RegisteredCallback;

        public DropdownSelectorControl()
        {
            style.width = Length.Percent(100);

            TemplateContainer visualTree = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/InputControls/dropdown-selector.uxml").Instantiate();
            hierarchy.Add(visualTree);
            // Q returns the first DropdownField inside the instantiated template.
            _dropdownField = visualTree.Q<DropdownField>();
        }

        /// <summary>
        /// Preserve keeps these types from Unity's code stripping, since they are reached only by
        /// reflection when UXML is loaded.
        /// </summary>
        [Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            private readonly UxmlStringAttributeDescription dropDownItems = new()
            {
                name = "dropdown-items",
                defaultValue = "",
                
            };

            private readonly UxmlStringAttributeDescription dropDownLabel = new()
            {
                name = "dropdown-label",
                defaultValue = "",
               
            };

            private readonly UxmlIntAttributeDescription dropDownIndex = new()
            {
                name = "dropdown-index",
                defaultValue = 0,
               
            };

            /// <summary>
            /// The three attributes are copied before PostInit runs, because PostInit reads them.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                ((DropdownSelectorControl)ve)._dropdownItems = dropDownItems.GetValueFromBag(bag, cc);
                ((DropdownSelectorControl)ve)._dropdownLabel = dropDownLabel.GetValueFromBag(bag, cc);
                ((DropdownSelectorControl)ve)._dropdownIndex = dropDownIndex.GetValueFromBag(bag, cc);
                ((DropdownSelectorControl)ve).PostInit();
            }
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<DropdownSelectorControl, UxmlTraits>
        {
        }

        public Type EnumType { get; private set; }
        public Type ListType { get; private set; }


        #region UXML AND EXTERNAL ACCESS

        private void PostInit()
        {
            // With no items attribute, the dropdown stays unconfigured, so a later Bind or
            // SetUpDropdown is not blocked by CommonSetup; the label is also applied only in this
            // branch.
            if (!string.IsNullOrEmpty(_dropdownItems))
            {
                // Split keeps empty entries, so "A;;B" yields three choices, one of them empty.
                List<string> dropdownItems = _dropdownItems.Split(';').ToList();
                SetUpDropdown(dropdownItems);
                // Runs after SetUpDropdown, which resets the index to 0, so the "dropdown-index"
                // attribute wins.
                _dropdownField.index = _dropdownIndex;
                _dropdownField.label = _dropdownLabel;
            }
        }

        /// <summary>
        /// Disables the dropdown and changes the style accordingly.
        /// </summary>
        public void Disable()
        {
            _dropdownField.SetEnabled(false);
            // Enable removes the same class, so the two calls toggle the style symmetrically.
            _dropdownField.AddToClassList("disabled-dropdown");
        }

        /// <summary>
        /// Enables the dropdown and changes the style accordingly.
        /// </summary>
        public void Enable()
        {
            _dropdownField.SetEnabled(true);
            _dropdownField.RemoveFromClassList("disabled-dropdown");
        }

        #endregion

        #region NO BINDING

        #region SETUP METHODS

        public void SetUpDropdown<TEnum>() where TEnum : struct, Enum
        {
            if (!CommonSetup())
            {
                return;
            }

            // EnumType must be set before any read of EnumValue, which parses the displayed text
            // with it.
            itemValueType = DropdownItemValueType.Enum;
            EnumType = typeof(TEnum);

            // Choices are the enum's values in order, each once under its name (an alias adds none), and values are matched by name.
            _dropdownField.choices = Enum.GetValues(EnumType).Cast<Enum>().Distinct().Select(v => v.ToString()).ToList();
        }

        /// <summary>
        /// Only this overload selects the first entry; the other overloads leave the selection to a
        /// binding poll or to SetSelectedItem.
        /// </summary>
        private void SetUpDropdown(List<string> list)
        {
            if (!CommonSetup())
            {
                return;
            }

            itemValueType = DropdownItemValueType.String;
            ListType = typeof(string);

            _dropdownField.choices = list;
            _dropdownField.index = 0;
        }

        private void SetUpDropdown(List<int> list)
        {
            if (!CommonSetup())
            {
                return;
            }

            itemValueType = DropdownItemValueType.Int;
            ListType = typeof(int);

            // Ints are shown with plain ToString, which IntValue reverses with int.TryParse.
            _dropdownField.choices = list.ConvertAll(m => m.ToString());
        }

        private void SetUpDropdown(List<float> list)
        {
            if (!CommonSetup())
            {
                return;
            }

            itemValueType = DropdownItemValueType.Float;
            ListType = typeof(float);

            _dropdownField.choices = list.ConvertAll(m => m.ToString(FloatStringFormat));
        }

        private void SetUpDropdown<TEnum>(List<TEnum> list) where TEnum : struct, Enum
        {
            if (!CommonSetup())
            {
                return;
            }

            itemValueType = DropdownItemValueType.Enum;
            ListType = typeof(TEnum);
            // Both types are set: ListType records the element type, and EnumType is what
            // EnumValue parses with.
            EnumType = typeof(TEnum);

            _dropdownField.choices = list.ConvertAll(m => m.ToString());
        }

        /// <summary>
        /// This overload skips CommonSetup, so it leaves _dropdownHasBeenSetUp false.
        /// </summary>
        private void SetUpDropdown<TEnum>(TEnum enumeratorField) where TEnum : Enum
        {
            itemValueType = DropdownItemValueType.Enum;
            EnumType = typeof(TEnum);

            _dropdownField.choices = Enum.GetValues(EnumType).Cast<Enum>().Distinct().Select(v => v.ToString()).ToList();

            // Selects by the enum's underlying number, which matches the choice position only when
            // values run 0, 1, 2… in numeric order; for example, with A=0, B=1, C=2, passing B
            // selects index 1.
            _dropdownField.index = Convert.ToInt32(enumeratorField);
        }

        /// <summary>
        /// Both lambdas capture the same parameter variable: the change callback stores the user's
        /// choice in it, and the poll every 10 ms quietly re-selects it whenever the displayed
        /// value differs.
        /// </summary>
        private void RegisterBindingCallbacks<TEnum>(TEnum enumeratorField) where TEnum : Enum
        {
            schedule.Execute(() =>
            {
                if (!Equals(enumeratorField, EnumValue))
                {
                    SetSelectedItem(enumeratorField, true);
                }
            }).Every(10);

            _dropdownField.RegisterValueChangedCallback(_ => { enumeratorField = (TEnum)EnumValue; });
        }

        #endregion

        #region BINDING METHODS

        /// <summary>
        /// ignoreSafety skips every CanBind check (null, already set up, already bound).
        /// </summary>
        public void Bind<TEnum>(TEnum enumeratorField, bool ignoreSafety = false) where TEnum : Enum
        {
            if (!ignoreSafety && !CanBind(enumeratorField))
            {
                return;
            }

            SetUpDropdown(enumeratorField);
            RegisterBindingCallbacks(enumeratorField);
        }

        #endregion

        #region COMMON

        /// <summary>
        /// The first call marks the dropdown as set up and returns true; every later call logs and
        /// returns false, which turns the calling SetUpDropdown overload into a no-op.
        /// </summary>
        private bool CommonSetup()
        {
            if (_dropdownHasBeenSetUp)
            {
                Debug.LogError("Dropdown has already been set up.");
                return false;
            }

            _dropdownHasBeenSetUp = true;

            return true;
        }

        #endregion

        #endregion

        #region VALUE GETTERS/SETTERS

        public string StringValue => _dropdownField.value;

        public int IntValue
        {
            get
            {
                // The TryParse result is ignored, so empty or non-numeric text yields 0.
                int.TryParse(_dropdownField.value, out int result);
                return result;
            }
        }

        public float FloatValue
        {
            get
            {
                // Parses with the current culture, the same culture ToString("R") used to build
                // the choice, so the text round-trips.
                float.TryParse(_dropdownField.value, out float result);
                return result;
            }
        }

        public Enum EnumValue
        {
            get
            {
                // When the text does not parse as EnumType, result stays null and the property
                // returns null.
                Enum.TryParse(EnumType, _dropdownField.value, out object result);
                return (Enum)result;
            }
        }

        /// <summary>
        /// suppressChangeEvent uses SetValueWithoutNotify, so no ChangeEvent fires; the binding
        /// polls pass true so that their writes do not trigger the write-back callbacks.
        /// </summary>
        public void SetSelectedItem(string value, bool suppressChangeEvent = false)
        {
            if (itemValueType != DropdownItemValueType.String)
            {
                Debug.LogError($"Cannot set `string` value to dropdown of value type {itemValueType}");
            }

            if (suppressChangeEvent)
            {
                _dropdownField.SetValueWithoutNotify(value);
            }
            else
            {
                _dropdownField.value = value;
            }
        }

        public void SetSelectedItem(int value, bool suppressChangeEvent = false)
        {
            if (itemValueType != DropdownItemValueType.Int)
            {
                Debug.LogError($"Cannot set `int` value to dropdown of value type {itemValueType}");
            }

            if (suppressChangeEvent)
            {
                _dropdownField.SetValueWithoutNotify(value.ToString());
            }
            else
            {
                _dropdownField.value = value.ToString();
            }
        }

        public void SetSelectedItem(float value, bool suppressChangeEvent = false)
        {
            if (itemValueType != DropdownItemValueType.Float)
            {
                Debug.LogError($"Cannot set `float` value to dropdown of value type {itemValueType}");
            }

            if (suppressChangeEvent)
            {
                // The same "R" format as the float choices, so the string matches an existing
                // choice exactly.
                _dropdownField.SetValueWithoutNotify(value.ToString(FloatStringFormat));
            }
            else
            {
                _dropdownField.value = value.ToString(FloatStringFormat);
            }
        }

        public void SetSelectedItem(Enum value, bool suppressChangeEvent = false)
        {
            if (itemValueType != DropdownItemValueType.Enum)
            {
                Debug.LogError($"Cannot set `enum` value to dropdown of value type {itemValueType}");
            }

            if (suppressChangeEvent)
            {
                // The enum's ToString name is the same form the enum setup overloads put into
                // choices.
                _dropdownField.SetValueWithoutNotify(value.ToString());
            }
            else
            {
                _dropdownField.value = value.ToString();
            }
        }

        #endregion


        #region BINDING CALLBACKS

        /// <summary>
        /// Each Bind overload checks CanBind first, then fills the choices from the setting, then
        /// registers the two-way callbacks; the order matters because the callbacks read the choice
        /// type set during setup.
        /// </summary>
        public void Bind(ListRestrictedSetting<string> setting)
        {
            if (!CanBind(setting))
            {
                return;
            }

            SetUpDropdown(setting.PossibleValues);
            RegisterBindingCallbacks(setting);
        }

        public void Bind(ListRestrictedSetting<int> setting)
        {
            if (!CanBind(setting))
            {
                return;
            }

            SetUpDropdown(setting.PossibleValues);
            RegisterBindingCallbacks(setting);
        }

        public void Bind(ListRestrictedSetting<float> setting)
        {
            if (!CanBind(setting))
            {
                return;
            }

            SetUpDropdown(setting.PossibleValues);
            RegisterBindingCallbacks(setting);
        }

        /// <summary>
        /// Offers every value of the enum rather than a restricted list.
        /// </summary>
        public void Bind<TEnum>(EnumSetting<TEnum> setting) where TEnum : struct, Enum
        {
            if (!CanBind(setting))
            {
                return;
            }

            SetUpDropdown<TEnum>();
            RegisterBindingCallbacks(setting);
        }

        public void Bind<TEnum>(ListRestrictedSetting<TEnum> setting) where TEnum : struct, Enum
        {
            if (!CanBind(setting))
            {
                return;
            }

            SetUpDropdown<TEnum>(setting.PossibleValues);
            RegisterBindingCallbacks(setting);
        }


        /// <summary>
        /// Checks run in order: null setting, already set up, already bound; the first failure logs
        /// and returns false.
        /// </summary>
        private bool CanBind(object setting)
        {
            if (setting == null)
            {
                Debug.LogError("Cannot bind to null object.");
                return false;
            }

            if (_dropdownHasBeenSetUp)
            {
                Debug.LogError("Cannot bind dropdown that has already been set up.");
                return false;
            }

            if (_bound)
            {
                Debug.LogError("Dropdown cannot be rebound to other data.");
                return false;
            }

            return true;
        }

        #endregion BINDING CALLBACKS


        #region REGISTERING BINDING CALLBACKS

        private void RegisterBindingCallbacks(ListRestrictedSetting<string> setting)
        {
            // Every 10 ms the setting's value is written into the field without notification, so
            // the setting always wins over the display; the change callback updates the setting
            // first, so the next poll agrees with the user's choice.
            schedule.Execute(() => { SetSelectedItem(setting.Value, true); }).Every(10);

            _dropdownField.RegisterValueChangedCallback(_ => { setting.Value = StringValue; });
        }


        private void RegisterBindingCallbacks(ListRestrictedSetting<int> setting)
        {
            schedule.Execute(() => { SetSelectedItem(setting.Value, true); }).Every(10);

            _dropdownField.RegisterValueChangedCallback(_ => { setting.Value = IntValue; });
        }

        private void RegisterBindingCallbacks(ListRestrictedSetting<float> setting)
        {
            schedule.Execute(() => { SetSelectedItem(setting.Value, true); }).Every(10);

            _dropdownField.RegisterValueChangedCallback(_ => { setting.Value = FloatValue; });
        }

        private void RegisterBindingCallbacks<TEnum>(EnumSetting<TEnum> setting) where TEnum : struct, Enum
        {
            schedule.Execute(() =>
            {
                // Unlike the list polls, this one writes only when the setting and the displayed
                // value differ.
                if (!Equals(setting.Value, EnumValue))
                {
                    SetSelectedItem((Enum)setting.Value, true);
                }
            }).Every(10);

            _dropdownField.RegisterValueChangedCallback(_ => setting.Value = (TEnum)EnumValue);
        }


        private void RegisterBindingCallbacks<TEnum>(ListRestrictedSetting<TEnum> setting) where TEnum : struct, Enum
        {
            schedule.Execute(() =>
            {
                SetSelectedItem((Enum)setting.Value, true);
            }).Every(10);

            _dropdownField.RegisterValueChangedCallback(_ => { setting.Value = (TEnum)EnumValue; });
        }

        #endregion REGISTERING BINDING CALLBACKS

        /// <summary>
        /// Checks only _bound, not CanBind or CommonSetup, and replaces the choices directly with
        /// every value of TField.
        /// </summary>
        public void BindToProperty<T, TField>(T instance, System.Linq.Expressions.Expression<Func<TField>> propertyExpression) where T : class where TField : Enum
        {
            if (_bound)
            {
                Debug.LogError("Dropdown cannot be rebound to other data.");
                return;
            }

            _dropdownField.choices = Enum.GetValues(typeof(TField)).Cast<Enum>().Distinct().Select(v => v.ToString()).ToList();


            // The expression body must be a property access such as () => obj.Mode; any other
            // shape makes these casts throw InvalidCastException. Reads and writes then go through
            // the given instance.
            var memberExpression = (System.Linq.Expressions.MemberExpression)propertyExpression.Body;

            System.Reflection.PropertyInfo propertyInfo = (System.Reflection.PropertyInfo)memberExpression.Member;
            var _ = (TField)propertyInfo.GetValue(instance);

            TField initialValue = (TField)propertyInfo.GetValue(instance);
            // This assignment notifies, but it happens before the write-back callback below is
            // registered, so it does not write to the property.
            _dropdownField.value = initialValue.ToString();

            _bound = true;

            _dropdownField.RegisterValueChangedCallback(evt =>
            {
                // Enum.Parse throws if newValue is not a name of TField.
                TField fieldValue = (TField)Enum.Parse(typeof(TField), evt.newValue);
                propertyInfo.SetValue(instance, fieldValue);
            });

            // Polls every 100 ms on the inner field's scheduler and writes silently only when the
            // text differs, so it triggers no write-back.
            _dropdownField.schedule.Execute(() =>
            {
                TField currentValue = (TField)propertyInfo.GetValue(instance);
                string currentDisplayedEnumValue = _dropdownField.value;
                string currentStringValue = currentValue.ToString();
                if (currentStringValue != currentDisplayedEnumValue)
                {
                    _dropdownField.SetValueWithoutNotify(currentStringValue);
                }
            }).Every(100);
        }

        /// <summary>
        /// Keeps at most one external callback: a new one replaces the previous one, while the
        /// callbacks registered by Bind stay in place.
        /// </summary>
        public void RegisterValueChangedCallback(EventCallback<ChangeEvent<string>> callback)
        {
            if (RegisteredCallback != null)
            {
                _dropdownField.UnregisterValueChangedCallback(RegisteredCallback);
            }

            RegisteredCallback = callback;
            _dropdownField.RegisterValueChangedCallback(callback);
        }
    }
}
