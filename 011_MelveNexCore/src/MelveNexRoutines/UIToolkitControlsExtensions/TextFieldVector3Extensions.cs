/*
 * Binds the X, Y and Z text fields of a TextFieldVector3 to a Vector3 in both directions. The
 * Update methods register UI Toolkit scheduled items that, every 50 ms, pull a fresh vector and
 * write the matching component into each field as invariant-culture text. Writes are skipped while
 * a field is disabled or its text ends in a half-typed '.' or '-'. GetValuesFromTextFields goes
 * the other way, parsing each field's text back into the component chosen by the field's label.
 */
using System;
using System.Globalization;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using WelveNia.InputControls.TextFields;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.MelveNexRoutines.UIToolkitControlsExtensions
{
    public static class TextFieldVector3Extensions
    {
        /// <summary>
        /// Updates the text field values based on the provided Vector3
        /// </summary>
        /// <param name="textFieldVector3"></param>
        /// <param name="getVector3"></param>
        public static void UpdateTextFieldsFromVector3(this TextFieldVector3 textFieldVector3, Func<Vector3> getVector3)
        {
            // Every field gets its own repeating item, stored in ScheduledActions on the
            // TextFieldVector3 before the focus in and out handlers are registered.
            textFieldVector3.XYZFields.ForEach(schedule);
            textFieldVector3.RegisterOnFocusInPause();
            textFieldVector3.RegisterOnFocusOutResume();

            void schedule(TextField textField)
            {
                var action = ActionToSchedule(textField);
                var scheduledAction = textField.schedule.Execute(action);
                textFieldVector3.ScheduledActions.Add(scheduledAction);
                // Every(50) repeats the item at a 50 ms interval after its first run.
                scheduledAction.Every(50);
                return;

                Action ActionToSchedule(TextField textField) => () => { UpdateFieldFromVector3Func(textField, getVector3); };
            }
        }

        public static void SetTextFieldsFromVector3(this TextFieldVector3 textFieldVector3, Vector3 vector3)
        {
            textFieldVector3.XYZFields.ForEach(textField => { SetValueOnField(textField, vector3); });
        }

        /// <summary>
        /// Updates the text field values based on the provided Vector3
        /// Note: Use vector3 signature that does not use addresses where possible, as it updates faster.
        /// </summary>
        /// <param name="textFieldVector3"></param>
        /// <param name="getVector3"></param>
        public static void UpdateTextFieldsFromVector3(this TextFieldVector3 textFieldVector3, Func<string, Vector3> getVector3, string address)
        {
            // Matches every descendant TextField whose name is "TextField" rather than XYZFields,
            // and the items scheduled here are not added to ScheduledActions.
            var query = textFieldVector3.Query<TextField>("TextField");
            query.ForEach(textField =>
            {
                textField.schedule.Execute(() => UpdateFieldFromVector3Func(textField, getVector3, address)).Every(50);
            });
        }

        /// <summary>
        /// Reads each field by label into x, y or z. A field with any other label throws
        /// ArgumentOutOfRangeException, and any component without a field stays 0.
        /// </summary>
        public static Vector3 GetValuesFromTextFields(this TextFieldVector3 textFieldVector3, out bool isRelative)
        {
            var returnValue = default(Vector3);
            var isRelativeInner = false;
            textFieldVector3.XYZFields.ForEach(textFieldInner =>
            {
                // Update the corresponding float in the Vector3 based on the Text field's name
                var text = textFieldInner.value;

                // [ParseCheck] when user sets an absolute value positive or negative, then 
                // display the position value as relative i.e., Just add '(+) or (-)' to the 00 180 are ambiguous for the user.
                if (text.StartsWith("+") || text.StartsWith("-"))
                {
                    isRelativeInner = true;
                } 
                isRelativeInner = false;

                switch (textFieldInner.label)
                {
                    case "X":
                        returnValue.x = NewValueToFloat(text);
                        break;
                    case "Y":
                        returnValue.y = NewValueToFloat(text);
                        break;
                    case "Z":
                        returnValue.z = NewValueToFloat(text);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });

            isRelative = isRelativeInner;
            return returnValue;
        }

        private static void SetValueOnField(TextField textFieldInner, Vector3 vector3)
        {
            // Leaves the field alone while its text ends in '.' or '-', such as "12." or "-", so a
            // half-typed number is not overwritten. It also does nothing whenever
            // OtherVolatileState.IsLoading is set, whatever the text.
            if (textFieldInner.value != null && (textFieldInner.value.EndsWith(".") ^ textFieldInner.value.EndsWith("-")) || OtherVolatileState.IsLoading)
                return;

            if (!textFieldInner.enabledInHierarchy) return;

            // Dip and Azimuth fields take x and y, and an unknown label writes back its current
            // text, leaving the field as it was.
            var newValue = textFieldInner.label switch
            {
                "X" => vector3.x.ToString(CultureInfo.InvariantCulture),
                "Y" => vector3.y.ToString(CultureInfo.InvariantCulture),
                "Z" => vector3.z.ToString(CultureInfo.InvariantCulture),
                "Dip" => vector3.x.ToString(CultureInfo.InvariantCulture),
                "Azimuth" => vector3.y.ToString(CultureInfo.InvariantCulture),
                _ => textFieldInner.value,
            };

            textFieldInner.value = newValue;
        }

        internal static void UpdateFieldFromVector3Func(TextField textFieldInner, Func<Vector3> getVector3)
        {
            var newVelocity = getVector3();
            SetValueOnField(textFieldInner, newVelocity);
        }

        /// <summary>
        /// In this address-based variant, unlike SetValueOnField, there is no IsLoading check and
        /// only the X, Y and Z labels are mapped.
        /// </summary>
        internal static void UpdateFieldFromVector3Func(TextField textFieldInner, Func<string, Vector3> getVector3, string address)
        {
            if (!textFieldInner.enabledInHierarchy) return;

            // A null or empty value passes this check, so the field is updated.
            if ((textFieldInner.value?.EndsWith(".") ^ textFieldInner.value?.EndsWith("-")) == true)
                return;

            var newValue = getVector3(address);
            if (!textFieldInner.enabledInHierarchy) return;
            var newValueString = textFieldInner.label switch
            {
                "X" => newValue.x.ToString(CultureInfo.InvariantCulture),
                "Y" => newValue.y.ToString(CultureInfo.InvariantCulture),
                "Z" => newValue.z.ToString(CultureInfo.InvariantCulture),
                _ => textFieldInner.value,
            };
            textFieldInner.value = newValueString;
        }

        /// <summary>
        /// Null or empty text gives 0, and so does text that fails to parse, since TryParse leaves
        /// outValue at 0. For example, "+3" gives 3 and "-2.5" gives -2.5, but "1,5" fails under
        /// the invariant culture.
        /// </summary>
        internal static float NewValueToFloat(string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                return 0;
            }

            float.TryParse(newValue, NumberStyles.Float | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var outValue);
            return outValue;
        }
    }
}
