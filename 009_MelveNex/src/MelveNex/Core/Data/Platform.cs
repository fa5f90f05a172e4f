namespace MelveNex.Core.Data
{
    /// <summary>
    /// Coarse device class; None is the default.
    /// </summary>
    public enum Platform
    {
        None,
        Desktop,
        Mobile,
        XR,
        StandaloneServer,
        Windows,
        MacOS,
        WebGL,
        Web,
        PCWeb,
        Android,
        AndroidMobile,
        iOS,
        Handheld,
        Smartphone,
        MobileAccessibility,
        OpenXR,
        OpenXr,
        OculusXR,
        Oculus,
        OculusQuest,
        Quest,
        META_QUEST_2,
        META_QUEST_3,
        MetaQuest3,
        TabletQuest,
        HoloLens,
        HoloLens2,
        WSA,
        Vision,
        AppleVisionOS,
        LeiaXR,
        CAVE,
        Taction,
        Steam,
        ComputerEditor,
        ComputerStandalone,
        Server,
        Unassigned,
        Unknown,
        /// <summary>
        /// A handheld mixed-reality player: mobile layout with touch transform.
        /// </summary>
        MR,
        /// <summary>
        /// A desktop player on Linux, such as the stand-in player.
        /// </summary>
        Linux = Desktop,
        /// <summary>
        /// A desktop player (Unity's "standalone" build), as the OBJ importer names it.
        /// </summary>
        Standalone = Desktop,
        /// <summary>
        /// A Windows desktop player, as the first tutorial names it (keyboard, ESC deselects).
        /// </summary>
        UWP = Desktop,
        /// <summary>
        /// Other names the code uses for a headset (XR/MR) player.
        /// </summary>
        HMD = XR,
        Xr = XR,
        MixedReality = XR,
        Mr = XR,
        VirtualReality = XR,
    }
}
