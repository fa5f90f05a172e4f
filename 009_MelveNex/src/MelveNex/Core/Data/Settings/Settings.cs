/*
 * Enums for display resolution presets, with Native as default value 0, and a PositionToLoadSpace
 * choice between UserCamera and WorldOrigin.
 */
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;
// ReSharper disable All

namespace MelveNex.Core.Data.Settings
{
    public enum DisplayResolution
    {
        Native,
        Custom,
        FullHD,
        QHD,
        UHD
    }

    public enum PositionToLoadSpace
    {
        UserCamera,
        WorldOrigin
    }
}
