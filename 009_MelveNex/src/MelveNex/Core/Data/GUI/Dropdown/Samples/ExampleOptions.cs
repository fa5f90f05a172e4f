/*
 * Each animal owns one bit, so Koala | Wombat is 9 and None is 0.
 */
using System;

namespace MelveNex.Core.Data.GUI.Dropdown.Samples
{
    [Flags]
    public enum ExampleOptions
    {
        None = 0,
        Koala = 1 << 0,
        Kangaroo = 1 << 1,
        Platypus = 1 << 2,
        Wombat = 1 << 3
    }
}
