#if MULTIPLAYER_ENABLED
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.Modules.Multiplayer
{
    internal class MultiplayerColor
    {
        private static List<Color> AvatarColors = new List<Color>()
        {
            new Color(0.98f, 0.38f, 0.388f),
            new Color(0.964f, 0.709f, 0.054f),
            new Color(0.603f, 0.964f, 0.054f),
            new Color(0.054f, 0.674f, 0.964f),
            new Color(0.509f, 0.054f, 0.964f),
            new Color(0.964f, 0.054f, 0.427f),
            new Color(0.988f, 0.647f, 0.62f),
            new Color(0.27f, 0.51f, 0.71f),
            new Color(0.98f, 0.5f, 0.45f),
            new Color(0.4f, 0.4f, 0.98f),
            new Color(0.6f, 0.8f, 0.2f),
            new Color(0.0f, 0.0f, 0.55f),
            new Color(0.25f, 0.41f, 0.88f),
            new Color(0.56f, 0.93f, 0.56f),
            new Color(0.94f, 0.5f, 0.5f),
            new Color(1, 0.86f, 0.73f),
            new Color(1, 0.08f , 0.58f),
            new Color(0.83f, 0.71f , 0.55f),
            new Color(1, 0.65f, 0),
            new Color(0.58f, 0, 0.83f),
            new Color(0, 0.5f, 0.5f),
            new Color(1, 0, 1f),
            new Color(1, 0.41f, 0.71f ),
            new Color(0.5f, 0.5f, 0),
            new Color(1, 0.5f, 0.31f),
            new Color(0.53f, 0.8f, 0.92f),
            new Color(0.63f, 0.32f, 0.18f),
            new Color(0.93f, 0.51f, 0.93f),
            new Color(1, 0.27f, 0),
            new Color(1, 0, 0),
            new Color(1, 0.65f, 0),
            new Color(0.68f, 0.85f, 0.99f),
            new Color(0.92f, 0.59f, 0.48f),
            new Color(0, 1f, 0),
            new Color(0, 0.39f, 0),
            new Color(0.98f, 0.84f, 0.65f),
            new Color(0, 0.56f, 1f ),
            new Color(0.84f, 0, 0),
            new Color(0.5f, 0, 1f ),
            new Color(0.98f, 0.6f, 0.6f),
            new Color(0.67f, 0.33f, 0),
            new Color(0.85f, 0.44f, 0.84f)
        };

        public static Color GetColorFromId(string id)
        {
            return GetColorByIndex(GetIndex(id));
        }

        private static int GetIndex(string id)
        {
            System.Random rand = new System.Random(id.GetHashCode());
            return rand.Next(0, 100);
        }

        private static Color GetColorByIndex(int index)
        {
            int listIndex = index % AvatarColors.Count;
            return AvatarColors[listIndex];
        }
    }
}
#endif
