/*
 * Holds shared icon textures for UI Toolkit. The static constructor loads all five through
 * MelveNexLoader.Addressable the first time any field is read, so later reads reuse the same
 * textures; the fields stay writable.
 */
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.Data.GUI
{
    public static class UIToolkitIcons
    {
        public static Texture2D ChevronDown;
        public static Texture2D ChevronRight;
        public static Texture2D Globe;
        public static Texture2D Box;
        public static Texture2D EyeUnknown;
        static UIToolkitIcons()
        {
            ChevronDown = MelveNexLoader.Addressable<Texture2D>("icons-white/chevron-down.png");
            ChevronRight = MelveNexLoader.Addressable<Texture2D>("icons-white/chevron-right.png");
            Globe = MelveNexLoader.Addressable<Texture2D>("icons-white/globe.png");
            Box = MelveNexLoader.Addressable<Texture2D>("icons-white/x.png");
            EyeUnknown = MelveNexLoader.Addressable<Texture2D>("Icons/custom-icons/eye-unknown.png");
        }
    }
}
