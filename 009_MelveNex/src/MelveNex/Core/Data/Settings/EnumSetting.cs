/*
 * Holds one value of any enum type. The setter refuses values that the enum does not define, and
 * the overrides let collection code copy, compare and print it through the base type.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.Settings
{
    public class EnumSetting<TEnum> : SettingBase where TEnum : Enum
    {
        /// <summary>
        /// JSON writes this field directly under the name Value, so loaded values skip the
        /// IsDefined check in the setter.
        /// </summary>
        [JsonProperty("Value")] private TEnum _value;
        public TEnum Value
        {
            get => _value;
            set
            {
                // A cast number such as (TEnum)99 that matches no member is logged, and the
                // previous value is kept.
                if (!Enum.IsDefined(typeof(TEnum), value))
                {
                    Debug.LogError($"Value {value} is not defined by the enum {typeof(TEnum)}.");
                    return;
                }

                _value = value;
            }
        }
        public void CopyValueFrom(EnumSetting<TEnum> other) => Value = other.Value;
        public bool ValueEquals(EnumSetting<TEnum> other) => Value.Equals(other.Value);

        public override void CopyValueFrom(SettingBase other) => CopyValueFrom((EnumSetting<TEnum>)other);
        public override bool ValueEquals(SettingBase other) => ValueEquals((EnumSetting<TEnum>)other);
        public override string ValueToString() => Value.ToString();
    }
}
