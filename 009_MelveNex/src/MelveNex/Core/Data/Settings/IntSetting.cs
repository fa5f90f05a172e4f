/*
 * Holds an int kept between Min and Max. Each of the three setters clamps its input against the
 * other two, logs a warning when it changes what was asked for, and writes the backing fields
 * directly so that the setters do not call each other.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.Settings
{
    public class IntSetting : SettingBase
    {
        /// <summary>
        /// Starts at 0. Setting Min above 0 before Value therefore moves this up and logs a
        /// warning.
        /// </summary>
        private int _value;

        /// <summary>
        /// The property carries JsonProperty, so loaded values are clamped against the Min and Max
        /// the object already has. Min and Max themselves are not saved.
        /// </summary>
        [JsonProperty]
        public int Value
        {
            get => _value;
            set
            {
                // With Min 1 and Max 90, setting 120 stores 90, and setting 0 stores 1.
                if (value < Min)
                {
                    Debug.LogWarning($"Value {value} is below minimum ({Min}) for setting {Label}. " +
                                     $"Setting minimum value instead.");
                    
                    _value = Min;
                }
                else if (value > Max)
                {
                    Debug.LogWarning($"Value {value} is above maximum ({Max}) for setting {Label}. " +
                                     $"Setting maximum value instead.");
                    
                    _value = Max;
                }
                else
                    _value = value;
            }
        }

        /// <summary>
        /// Starts at int.MinValue, so values have no lower bound until Min is set.
        /// </summary>
        private int _min = int.MinValue;
        public int Min
        {
            get => _min;
            set
            {
                // A minimum above the maximum is stored as the maximum, so Min never exceeds Max.
                if (value > Max)
                {
                    Debug.LogWarning($"Minimum {value} would be above maximum ({Max}) for setting {Label}. " +
                                     $"Setting to maximum value instead.");

                    _min = Max;
                }
                else _min = value;

                // The requested value is compared, not the stored Min. With Max 5 and Value 3,
                // setting Min to 8 stores a Min of 5 and raises Value to 5.
                if (value > Value)
                {
                    Debug.LogWarning($"New minimum {Min} is above value ({Value}) for setting {Label}. " +
                                     $"Setting value to the new minimum.");

                    // Writing the field directly skips the Value setter and its second warning.
                    _value = Min;
                }
            }
        }

        /// <summary>
        /// Starts at int.MaxValue, so values have no upper bound until Max is set.
        /// </summary>
        private int _max = int.MaxValue;
        public int Max
        {
            get => _max;
            set
            {
                if (value < Min)
                {
                    Debug.LogWarning($"Maximum {value} would be below minimum ({Min}) for setting {Label}. " +
                                     $"Setting to minimum value instead.");

                    _max = Min;
                }
                else _max = value;

                // This mirrors Min. With Min 2 and Value 6, setting Max to 4 lowers Value to 4.
                if (value < Value)
                {
                    Debug.LogWarning($"New maximum {Max} is below value ({Value}) for setting {Label}. " +
                                     $"Setting value to the new maximum.");

                    _value = Max;
                }
            }
        }
        /// <summary>
        /// The copy goes through the setter, so the other setting's value is clamped to this
        /// instance's bounds.
        /// </summary>
        public void CopyValueFrom(IntSetting other) => Value = other.Value;
        public override void CopyValueFrom(SettingBase other) => CopyValueFrom((IntSetting)other);
        public bool ValueEquals(IntSetting other) => Value.Equals(other.Value);
        public override bool ValueEquals(SettingBase other) => ValueEquals((IntSetting)other);
        /// <summary>
        /// Prints with the current culture's integer format, for example "60".
        /// </summary>
        public override string ValueToString() => Value.ToString();
    }
}
