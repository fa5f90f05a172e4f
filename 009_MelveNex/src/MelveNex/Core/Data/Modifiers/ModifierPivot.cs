using UnityEngine;

namespace MelveNex.Core.Data.Modifiers
{
    /// <summary>
    /// The pivot a space turns and scales around, taken from its transform.
    /// </summary>
    public class ModifierPivot : ModifierBase
    {
        public float scaleScalar = 1f;

        public Vector3 Scale => scaleVector3;

        public ModifierPivot()
        {
        }

        public ModifierPivot(Transform transform, string name)
        {
            Type = ModifierType.GeoLocated;
            Name = name;
            Position = transform.position;
            Rotation = transform.eulerAngles;
            scaleVector3 = transform.localScale;
            scaleScalar = transform.localScale.x;
        }
    }
}
