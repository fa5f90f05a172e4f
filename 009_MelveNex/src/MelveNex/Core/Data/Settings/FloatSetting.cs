/*
 * Holds a float kept between Min and Max. Each of the three setters clamps its input against the
 * other two, logs a warning whenever it changes what was asked for, and writes the backing fields
 * directly so that the setters do not call each other.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.Settings
{
    public class FloatSetting : SettingBase
    {
        /// <summary>
        /// Starts at 0, which is also what Min and Max are first compared against.
        /// </summary>
        private float _value;

        /// <summary>
        /// The property, not the field, carries JsonProperty, so loaded values pass through the
        /// clamp against whatever Min and Max the object already has.
        /// </summary>
        [JsonProperty]
        public float Value
        {
            get => _value;
            set
            {
                // With Min 0 and Max 1, setting 1.5 stores 1, and setting -2 stores 0.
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
        /// Starts at float.MinValue, so values have no lower bound until Min is set.
        /// </summary>
        private float _min = float.MinValue;
        public float Min
        {
            get => _min;
            set
            {
                // A minimum above the maximum is stored as the maximum itself, so Min never
                // exceeds Max.
                if (value > Max)
                {
                    Debug.LogWarning($"Minimum {value} would be above maximum ({Max}) for setting {Label}. " +
                                     $"Setting to maximum value instead.");

                    _min = Max;
                }
                else _min = value;

                // The test uses the requested value and not the stored one. With Max 5 and Value
                // 3, setting Min to 8 stores a Min of 5 and raises Value to 5.
                if (value > Value)
                {
                    Debug.LogWarning($"New minimum {Min} is above value ({Value}) for setting {Label}. " +
                                     $"Setting value to the new minimum.");

                    // Assigning the field directly skips the Value setter, which would log a
                    // second warning.
                    _value = Min;
                }
            }
        }

        /// <summary>
        /// Starts at float.MaxValue, so values have no upper bound until Max is set.
        /// </summary>
        private float _max = float.MaxValue;
        public float Max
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

        public void CopyValueFrom(FloatSetting other) => Value = other.Value;
        public override void CopyValueFrom(SettingBase other) => CopyValueFrom((FloatSetting)other);
        public bool ValueEquals(FloatSetting other) => Value.Equals(other.Value);
        public override bool ValueEquals(SettingBase other) => ValueEquals((FloatSetting)other);
        /// <summary>
        /// The "R" round-trip format gives a string that parses back to the same float.
        /// </summary>
        public override string ValueToString() => Value.ToString("R");
    }
}
