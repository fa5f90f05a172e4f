/*
 * Defines one colour palette twice: as Unity Colors built from 0–255 channel values divided by
 * 255, and as hex strings. The Colors list fixes a cycle order. GetNextColor walks that order with
 * a private cursor, while GetRandomColor picks uniformly from the same list. Most extra shades are
 * private and reachable only through that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.Core.PrimalAppState
{
    public static class WelveNixColors
    {
        /// <summary>
        /// Channels are bytes over 255, so Petrol's red 8 becomes about 0.031; alpha 1 is fully
        /// opaque.
        /// </summary>
        public static Color Petrol = new Color(8f / 255f, 97f / 255f, 104f / 255f, 1);
        public static Color Red = new Color(199f / 255f, 81f / 255f, 70f / 255f, 1);
        public static Color Green = new Color(165f / 255f, 204f / 255f, 107f / 255f, 1);
        public static Color Yellow = new Color(224f / 255f, 171f / 255f, 76f / 255f, 1);
        public static Color White = Color.white;


        /// <summary>
        /// Each pair of hex digits matches a Color's bytes: RedHex C7 51 46 is 199, 81, 70, as in
        /// Red, and the trailing FF is alpha. BlueHex and the strings after it have only six
        /// digits.
        /// </summary>
        public static readonly string RedHex = "#C75146FF";
        public static readonly string GreenHex = "#A5CC6BFF";
        public static readonly string YellowHex = "#E0AB4CFF";
        public static readonly string BlueHex = "#59BE9A";
        private static Color Blue = new Color(89f / 255f, 190f / 255f, 154f / 255f, 1);

        public static readonly string Green2Hex = "#458F62";
        private static Color Green2 = new Color(69f / 255f, 143f / 255f, 98f / 255f, 1);
        public static readonly string Green3Hex = "#9ECEA4";
        private static Color Green3 = new Color(158f / 255f, 206f / 255f, 164f / 255f, 1);

        public static readonly string Green4Hex = "#3F6037";
        private static Color Green4 = new Color(63f / 255f, 96f / 255f, 55f / 255f, 1);

        public static readonly string Yellow2Hex = "#E4E7B0";
        private static Color Yellow2 = new Color(228f / 255f, 231f / 255f, 176f / 255f, 1);

        public static readonly string Red2Hex = "#794434";
        private static Color Red2 = new Color(121f / 255f, 68f / 255f, 52f / 255f, 1);
        public static readonly string Yellow3Hex = "#D1AA8F";
        private static Color Yellow3 = new Color(209f / 255f, 170f / 255f, 143f / 255f, 1);

        public static readonly string Blue2Hex = "#4382B0";
        public static Color Blue2 = new Color(67f / 255f, 130f / 255f, 176f / 255f, 1);
        public static readonly string Blue3Hex = "#336878";
        private static Color Blue3 = new Color(51f / 255f, 104f / 255f, 120f / 255f, 1);

        public static readonly string Yellow4Hex = "#C4B4A2";
        private static Color Yellow4 = new Color(196f / 255f, 180f / 255f, 162f / 255f, 1);

        public static readonly string Blue4Hex = "#818498";
        private static Color Blue4 = new Color(129f / 255f, 132f / 255f, 152f / 255f, 1);

        public static readonly string Blue5Hex = "#716A99";
        private static Color Blue5 = new Color(113f / 255f, 106f / 255f, 153f / 255f, 1);

        public static readonly string Red3Hex = "#A05A5A";
        private static Color Red3 = new Color(160f / 255f, 90f / 255f, 90f / 255f, 1);

        public static readonly string Green5Hex = "#6DB68C";
        private static Color Green5 = new Color(109f / 255f, 182f / 255f, 140f / 255f, 1);

        public static readonly string Green6Hex = "#355133";
        private static Color Green6 = new Color(53f / 255f, 81f / 255f, 51f / 255f, 1);

        /// <summary>
        /// Static initializers run in textual order, so every colour above is already set when this
        /// list copies it. A colour declared below this line would enter the list as its default
        /// value. The order here, Red at 0 through Green4 at 17, is the GetNextColor cycle.
        /// </summary>
        public static List<Color> Colors = new List<Color>()
        {
            Red,
            Green,
            Yellow,
            Blue,
            Red2,
            Green2,
            Yellow2,
            Blue2,
            Green3,
            Yellow3,
            Blue4,
            Green6,
            Yellow4,
            Blue5,
            Red3,
            Green5,
            Blue3,
            Green4
        };

        /// <summary>
        /// Starts as default(Color), all channels 0, which matches no list entry.
        /// </summary>
        private static Color _currentColor;

        public static Color GetRandomColor()
        {
            // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
            // Count − 1.
            return Colors[Random.Range(0, Colors.Count)];
        }

        public static Color GetNextColor()
        {
            // IndexOf compares exact channel values and returns the first match. The initial
            // cursor gives −1, so −1 + 1 = 0 and the first call returns Red; after Green4 at index
            // 17 it wraps back to 0.
            int currentColorIndex = Colors.IndexOf(_currentColor);
            Color nextColor = currentColorIndex == (Colors.Count - 1) ? Colors[0] : Colors[currentColorIndex + 1];
            _currentColor = nextColor;
            return nextColor;
        }
    }
}
