// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities (Handedness, ClippingPrimitive,
// ClippingPlane, HoverLight): components keep the values set and the renderers added or removed; nothing is
// clipped or lit, as nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Flags]
    public enum Handedness : byte
    {
        None = 0,
        Left = 1 << 0,
        Right = 1 << 1,
        Both = Left | Right,
        Other = 1 << 2,
        Any = Other | Left | Right
    }

    public abstract class ClippingPrimitive : MonoBehaviour
    {
        public enum Side
        {
            Inside = 1,
            Outside = -1
        }

        readonly List<Renderer> _renderers = new List<Renderer>();

        public Side ClippingSide { get; set; } = Side.Inside;

        /// <summary>Set when the clipped renderers must be refreshed.</summary>
        public bool IsDirty { get; set; }

        public IReadOnlyList<Renderer> Renderers => _renderers;

        public void AddRenderer(Renderer renderer)
        {
            if (renderer != null && !_renderers.Contains(renderer))
            {
                _renderers.Add(renderer);
                IsDirty = true;
            }
        }

        public void RemoveRenderer(Renderer renderer)
        {
            if (_renderers.Remove(renderer))
            {
                IsDirty = true;
            }
        }
    }

    public class ClippingPlane : ClippingPrimitive
    {
    }

    public class HoverLight : MonoBehaviour
    {
        public float Radius { get; set; } = 0.15f;
        public Color Color { get; set; } = new Color(0.3f, 0.3f, 0.3f, 1.0f);
    }
}
