using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.Core.Data.WelveNix
{
    /// <summary>
    /// How one attribute is coloured: the value range mapped onto the colours, a colour per value
    /// and a texture of the colour scale.
    /// </summary>
    public abstract class AttributeVisualizationParam
    {
        /// <summary>The value drawn with the first colour of the scale.</summary>
        public float ColorMin;

        /// <summary>The value drawn with the last colour of the scale.</summary>
        public float ColorMax;

        public abstract Texture2D ColorTexture { get; }

        protected AttributeVisualizationParam(float colorMin, float colorMax)
        {
            ColorMin = colorMin;
            ColorMax = colorMax;
        }

        /// <summary>
        /// Ranges over the named attribute, read from the vertex attributes first and else from the
        /// cell attributes; NaN values are left out. Without values the range stays 0 to 1.
        /// </summary>
        protected AttributeVisualizationParam(string attrName, WelveNixMesh mesh)
        {
            float[] values = null;
            if (mesh.VertexAttributes != null && mesh.VertexAttributes.TryGetValue(attrName, out float[] vertexValues))
            {
                values = vertexValues;
            }
            else if (mesh.CellAttributes != null && mesh.CellAttributes.TryGetValue(attrName, out float[] cellValues))
            {
                values = cellValues;
            }

            float min = float.MaxValue;
            float max = float.MinValue;
            foreach (float value in values ?? new float[0])
            {
                if (float.IsNaN(value))
                {
                    continue;
                }
                min = Mathf.Min(min, value);
                max = Mathf.Max(max, value);
            }

            ColorMin = min <= max ? min : 0f;
            ColorMax = min <= max ? max : 1f;
        }

        public abstract Color EvaluateColor(float itemNumber);
    }
}
