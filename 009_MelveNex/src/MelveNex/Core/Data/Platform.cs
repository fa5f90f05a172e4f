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
        MacOS,
        WebGL,
        Web,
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
        /// The mods' Linux build, a case of its own in ModsAPI; the desktop player runs Desktop.
        /// </summary>
        Linux,
        /// <summary>
        /// The desktop player, as its desktop-only steps name it (camera speeds, gizmo, tooltips,
        /// Liquidpedia, scenery, level design, 3D object drops).
        /// </summary>
        Windows = Desktop,
        /// <summary>
        /// The desktop player's mouse input, as the spawned objects' dragger names it.
        /// </summary>
        PCWeb = Desktop,
        /// <summary>
        /// A desktop player (Unity's "standalone" build), as the OBJ importer names it.
        /// </summary>
        Standalone = Desktop,
        /// <summary>
        /// A Windows desktop player, as the first tutorial names it (keyboard, ESC deselects).
        /// </summary>
        UWP = Desktop,
        /// <summary>
        /// Names of the mobile player (an iOS or Android build of Mobile, as AppConfig's build table
        /// maps them): its mobile layout with touch transform (MR), AR camera (iOS), touch drag
        /// (Android), gizmo (AndroidMobile), selection (Handheld) and sketching (Smartphone).
        /// </summary>
        MR = Mobile,
        iOS = Mobile,
        Android = Mobile,
        AndroidMobile = Mobile,
        Handheld = Mobile,
        Smartphone = Mobile,
        /// <summary>
        /// Other names the code uses for a headset (XR) player.
        /// </summary>
        HMD = XR,
        Xr = XR,
        MixedReality = XR,
        Mr = XR,
        VirtualReality = XR,
    }
}
