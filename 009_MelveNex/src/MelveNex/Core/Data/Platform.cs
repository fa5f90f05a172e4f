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
        HMD,
        Xr,
        MixedReality,
        Mr,
        MR,
        VirtualReality,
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
        UWP,
        Vision,
        AppleVisionOS,
        LeiaXR,
        CAVE,
        Taction,
        Steam,
        Standalone,
        ComputerEditor,
        ComputerStandalone,
        Server,
        Unassigned,
        Unknown,
        /// <summary>
        /// A desktop player on Linux, such as the stand-in player.
        /// </summary>
        Linux = Desktop,
    }
}
