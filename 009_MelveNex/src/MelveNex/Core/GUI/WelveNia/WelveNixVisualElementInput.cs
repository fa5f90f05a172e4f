/*
 * Base for WelveNia input controls that share default-value reset, a toggle state flag and two-way
 * binding to a BoolSetting. The constructor stops pointer capture events from travelling further
 * through the element tree. Bind works only for Checkbox and SwitchControl: a 10 ms scheduled poll
 * copies the setting into the Toggle, and a value-change callback writes user edits back into the
 * setting.
 */
using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.Settings;
using WelveNia;
using WelveNia.Container;
using WelveNia.InputControls;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using WelveNia.InputControls.TextFields;
using UnityEngine.UIElements;

namespace MelveNex.Core.GUI.WelveNia
{
    public abstract class WelveNixVisualElementInput : WelveNixVisualElement
    {
        public bool ToggleStateChecked;

        protected WelveNixVisualElementInput()
        {
            // Registered in the trickle-down phase, so the event is stopped on the way down before
            // it reaches this element's children.
            RegisterCallback<PointerCaptureEvent>(evt => { evt.StopPropagation(); }, TrickleDown.TrickleDown);
        }

        public void SetDefaultValue()
        {
            switch (this)
            {
                case DropdownSelectorControl dropdownSelectorControl:
                    // Restores the dropdown to the index the control stored, not to the first
                    // item.
                    dropdownSelectorControl._dropdownField.index = dropdownSelectorControl._dropdownIndex;
                    break;
                case Checkbox checkbox:
                    checkbox.Toggle.value = false;
                    break;
                // Switches keep their value; types not listed here are left untouched.
                case SwitchControl _:
                    break;
                case TextFieldSingleLine textFieldSingleLine:
                    textFieldSingleLine.TextFieldElement.value = "";
                    textFieldSingleLine.SetHelpState(HelpState.None);
                    break;
            }
        }

        /// <summary>
        /// Unknown inverts the flag, Active forces true and Inactive forces false. For example, a
        /// false flag becomes true with Unknown and stays true after a later Active. Any other
        /// value throws.
        /// </summary>
        protected internal void FlipToggleState(VisualElementTree visualElementTree = VisualElementTree.Unknown)
        {
            ToggleStateChecked = visualElementTree switch
            {
                VisualElementTree.Unknown => !ToggleStateChecked,
                VisualElementTree.Active => true,
                VisualElementTree.Inactive => false,
                _ => throw new ArgumentOutOfRangeException(nameof(visualElementTree), visualElementTree, null)
            };
        }

        private bool _bindingCallbacksRegistered;
        private SettingBase _boundSetting;

        /// <summary>
        /// Controls other than Checkbox and SwitchControl ignore this call.
        /// </summary>
        public void Bind(BoolSetting setting)
        {
            switch (this)
            {
                case Checkbox checkboxControl:
                    Bind(setting, checkboxControl.Toggle);
                    break;
                case SwitchControl switchControl:
                    Bind(setting, switchControl.Toggle);
                    break;
            }
        }

        private void Bind(BoolSetting setting, Toggle toggle)
        {
            _boundSetting = setting;
            // Callbacks are registered only once, so a later Bind just swaps _boundSetting and the
            // same Toggle starts following the new setting.
            if (!_bindingCallbacksRegistered)
            {
                SetBindingCallbacks(toggle);
                _bindingCallbacksRegistered = true;
            }
            return;

            void SetBindingCallbacks(Toggle elementToBindTo)
            {
                // Pushes the setting into the toggle every 10 ms, so changes made elsewhere show
                // up in the control.
                schedule.Execute(() =>
				{
                    if (_boundSetting == null)
                        return;
                    toggle.value = ((BoolSetting)_boundSetting).Value;
				}).Every(10);

                // The cast is sound because only BoolSetting values are ever assigned to
                // _boundSetting.
                elementToBindTo.RegisterValueChangedCallback(evt =>
                {
                    if (_boundSetting == null)
                        return;

                    ((BoolSetting)_boundSetting).Value = evt.newValue;
                });
            }
        }
    }
}
