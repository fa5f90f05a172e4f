using System.Globalization;
using UnityEngine;

namespace MelveNex.Core.Data.Modifiers
{
    /// <summary>
    /// A placement change kept in a content's meta: a position offset, an euler rotation and a
    /// scale, with the kind, name and flags the inspector list shows.
    /// </summary>
    public class ModifierBase
    {
        public ModifierType Type = ModifierType.GeoLocated;
        public string Name = "Modifier";
        public bool CanBeRemoved = true;
        public bool IsApplied = true;

        public Vector3 Position = Vector3.zero;
        public Vector3 Rotation = Vector3.zero;
        public Vector3 scaleVector3 = Vector3.one;

        public ModifierBase()
        {
        }

        /// <summary>
        /// A modifier typed in by the user; the position has already been turned into the
        /// content's local frame by the caller.
        /// </summary>
        public ModifierBase(ModifierInput input, Vector3 processedPosition)
        {
            Name = "Manual";
            Position = processedPosition;
            Rotation = input.rotation;
            scaleVector3 = input.scale;
        }

        /// <summary>
        /// Moves a data position into the scaled frame: the shift is taken off, then the result is
        /// multiplied by the scale.
        /// </summary>
        public static Vector3 TranslateAndScale(Vector3 position, Vector3 shift, float scale)
        {
            return (position - shift) * scale;
        }

        /// <summary>
        /// Position (back in data units through the space's scaling), rotation and scale, one per
        /// line.
        /// </summary>
        public virtual string GetTooltip(ScalingParam scalingParam)
        {
            Vector3 position = scalingParam == null ? Position : scalingParam.ScaleAndShiftInverted(Position);
            return $"{Name}\nPosition: {Format(position)}\nRotation: {Format(Rotation)}\nScale: {Format(scaleVector3)}";
        }

        protected static string Format(Vector3 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", v.x, v.y, v.z);
        }
    }
}
