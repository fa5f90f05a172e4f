using System.Globalization;
using UnityEngine;

namespace MelveNex.Core.Data.Modifiers
{
    /// <summary>
    /// Maps data coordinates to the scene: the shift (the extent's centre) is taken off and the
    /// result multiplied by the scale (one over the extent's diagonal). It sits in a space's data
    /// modifiers, where it comes from the space's metadata and cannot be removed.
    /// </summary>
    public class ScalingParam : ModifierBase
    {
        public Vector3 Shift;
        public float Scale;

        public ScalingParam(Vector3 shift, float scale)
        {
            Type = ModifierType.Metadata;
            Name = "Scaling";
            CanBeRemoved = false;
            Shift = shift;
            Scale = scale;
        }

        public Vector3 ScaleAndShift(Vector3 position)
        {
            return TranslateAndScale(position, Shift, Scale);
        }

        public Vector3 ScaleAndShiftInverted(Vector3 position)
        {
            return position / Scale + Shift;
        }

        public float ScaleInverted(float length)
        {
            return length / Scale;
        }

        public override string GetTooltip(ScalingParam scalingParam)
        {
            return $"{Name}\nShift: {Format(Shift)}\nScale: {Scale.ToString("0.######", CultureInfo.InvariantCulture)}";
        }
    }
}
