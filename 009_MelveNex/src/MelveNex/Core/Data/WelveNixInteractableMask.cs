/*
 * Any is the zero value, so a mask with no bits set reads as Any, while None is bit 1.
 */
using System;

namespace MelveNex.Core.Data
{
    [Flags]
    public enum WelveNixInteractableMask
    {
        Any = 0,
        None = 1,
        SketchCanvas = 2,
        SketchContent = 4,
        Gemstones = 8,
    }
}
