/*
 * Describes one GemPy surface by name, series, colour and id.
 */
using UnityEngine;

namespace MelveNex.Core.Data.GemPy
{
    public class Surface
    {
        public string surface;
        public string series;
        public Color color;
        public int id;
    }
}
