/*
 * Converts strings from UI events to floats, and flattens vector arrays into float arrays in
 * column order: all x values first, then y, then z.
 */
using System.Globalization;
using UnityEngine;

namespace MelveNex.Core.Helpers
{
    public static class TypeConverter
    {
        /// <summary>
        /// Parses the string passed by a string event into a float. An empty string gives 0.
        /// </summary>
        public static float StringEventToFloat(string numericString)
        {
            var returnedFloat = 0f;
            // Empty input is parsed as 0 and null skips parsing, so both give 0; other text goes
            // to float.Parse under the current culture and throws FormatException if it is not a
            // number.
            var workingString = string.IsNullOrEmpty(numericString) ? "0" : numericString;

            if (numericString != null)
            {
                returnedFloat = float.Parse(workingString, NumberStyles.Float);
            }

            return returnedFloat;
        }
         
        public static float[] Vector3ToFloatArrayInFortranOrder(Vector3[] vector3s) // Fortran order.
        {
            // Example: (1,2,3) and (4,5,6) give 1, 4, 2, 5, 3, 6.
            var floatArray = new float[vector3s.Length * 3];
            
            for (int i = 0; i < vector3s.Length; i++)
            {
                floatArray[i] = vector3s[i].x;
                floatArray[i + vector3s.Length] = vector3s[i].y;
                floatArray[i + vector3s.Length * 2] = vector3s[i].z;
            }

            return floatArray;
        }
        
        public static float[] Vector2ToFloatArrayInFortranOrder(Vector2[] vector2s) // Fortran order.
        {
            var floatArray = new float[vector2s.Length * 2];
            
            for (int i = 0; i < vector2s.Length; i++)
            {
                // x values fill the first half and y values the second, so (1,2) and (3,4) give 1,
                // 3, 2, 4.
                floatArray[i] = vector2s[i].x;
                floatArray[i + vector2s.Length] = vector2s[i].y;
            }

            return floatArray;
        }
    }
}
