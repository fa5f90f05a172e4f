using UnityEngine;

namespace MelveNex.Core.Data.Modifiers
{
    /// <summary>
    /// The values read from the modifier window's fields; a field written with a leading sign is
    /// relative to the present value.
    /// </summary>
    public class ModifierInput
    {
        public readonly Vector3 position;
        public readonly Vector3 rotation;
        public readonly Vector3 scale;
        public readonly bool isRelativePosition;
        public readonly bool isRelativeRotation;
        public readonly bool isRelativeScale;

        public ModifierInput(Vector3 position, Vector3 rotation, Vector3 scale, bool isRelativePosition,
            bool isRelativeRotation, bool isRelativeScale)
        {
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
            this.isRelativePosition = isRelativePosition;
            this.isRelativeRotation = isRelativeRotation;
            this.isRelativeScale = isRelativeScale;
        }
    }
}
