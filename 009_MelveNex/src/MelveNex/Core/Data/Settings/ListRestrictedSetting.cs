/*
 * Holds a value that must be one of a fixed list given to the constructor. The setter rejects
 * anything outside the list, and the overrides let collection code copy, compare and print it
 * through the base type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.Settings
{
    public class ListRestrictedSetting<T> : SettingBase
    {
        /// <summary>
        /// JSON writes this field directly as Value, so a loaded value skips the membership check.
        /// </summary>
        [JsonProperty("Value")] private T _value;
        /// <summary>
        /// Only the value is saved. The allowed list comes from the constructor each time.
        /// </summary>
        [NonSerialized] public List<T> PossibleValues;

        public T Value
        {
            get => _value;
            set 
            {
                // Uses the list's default equality. A rejected value is logged and the old one
                // kept, and default(T), such as 0 for int, stands until a valid value is set.
                if (!PossibleValues.Contains(value))
                {
                    Debug.LogError("This list setting cannot be set to this value.");
                    return;
                }

                _value = value;
            }
        }

        public void CopyValueFrom(ListRestrictedSetting<T> other) => Value = other.Value;

        public override void CopyValueFrom(SettingBase other) => CopyValueFrom((ListRestrictedSetting<T>)other);

        public ListRestrictedSetting(List<T> possibleValues)
        {
            // Copying into a new list means later changes to the caller's list do not change what
            // is allowed.
            PossibleValues = new List<T>();
            PossibleValues.AddRange(possibleValues);
        }

        public bool ValueEquals(ListRestrictedSetting<T> other) => Value.Equals(other.Value);
        public override bool ValueEquals(SettingBase other) => ValueEquals((ListRestrictedSetting<T>)other);
        public override string ValueToString() => Value.ToString();
    }
}
