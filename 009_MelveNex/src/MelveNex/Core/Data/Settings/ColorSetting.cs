/*
 * Stores a colour as four floats and builds a Unity Color from them. Equality compares the
 * elements in order, and the text form joins them with commas.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.Settings
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ColorSetting : SettingBase
    {
        /// <summary>
        /// The accessors read indices 0 to 3 as red, green, blue and alpha, so the array needs at
        /// least four elements.
        /// </summary>
        [JsonProperty] public float[] Value = new float[4];
        public float RedValue => Value[0];
        public float GreenValue => Value[1];
        public float BlueValue => Value[2];
        public float AlphaValue => Value[3];
        public Color Color => new(RedValue, GreenValue, BlueValue, AlphaValue);
        /// <summary>
        /// Arrays are reference types, so after the copy both settings share one array, and writing
        /// an element in one shows in the other.
        /// </summary>
        public void CopyValueFrom(ColorSetting other) => Value = other.Value;
        public override void CopyValueFrom(SettingBase other) => CopyValueFrom((ColorSetting)other);
        public bool ValueEquals(ColorSetting other) => Value.SequenceEqual(other.Value);
        public override bool ValueEquals(SettingBase other) => ValueEquals((ColorSetting)other);
        /// <summary>
        /// A red colour prints as "1, 0, 0, 1".
        /// </summary>
        public override string ValueToString() => string.Join(", ", Value);
    }
}
