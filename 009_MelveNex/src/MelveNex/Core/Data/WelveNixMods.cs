/*
 * Bit flags in an int for access rights, platforms, login, app switches and modes, plus masks
 * built from them: licenses, role and offline changes, and composite feature checks. Bits 0 to 11
 * hold access and space rights, bits 12 to 22 app-set switches, bits 23 to 26 platforms, bit 27
 * login, and bits 29 and 30 preview and dev mode. Every one of the 32 bits is taken, so a new
 * independent flag has no free bit left in an int.
 */
using System;
using JetBrains.Annotations;

namespace MelveNex.Core.Data
{
    [Flags]
    public enum WelveNixMods
    {
        /// <summary>
        /// Undefined and its alias ANY are 0, so a HasFlag test against them is true for every
        /// value.
        /// </summary>
        Undefined = 0,
        AlwaysOff = 1,
        SuperAccess = 2,
        BasicAccess = 1 << 2,
        FreeAccess = 1 << 3,
        GuestViewer = 1 << 4,
        
        SpaceOwnership = 1 << 5,
        SpaceAdministration = 1 << 6,
        SpaceContribution = 1 << 7,
        SpaceAnnotation = 1 << 8,

        Geomodelling = 1 << 9,
        AvailableSpaces = 1 << 10,
        LiveSession = 1 << 11,

        StandaloneServerPlatform = 1 << 23,
        DesktopPlatform = 1 << 24,
        MobilePlatform = 1 << 25,
        XRPlatform = 1 << 26,
        
        LoggedIn = 1 << 27,
        
        Bit28 = 1 << 28,
        
        PreviewModeEnabled = 1 << 29,
        DevModeEnabled = 1 << 30,

        // flags set by the app itself (platform restrictions, login and collaboration switches), on the free bits
        UnlockFeatures = 1 << 12,
        UnlockFeaturesFromPrimals = 1 << 13,
        PreventsBuilderMenu = 1 << 14,
        PreventsMemberOnlyMenu = 1 << 15,
        WebGLRestrictions = 1 << 16,
        LinuxRestrictions = 1 << 17,
        PreventsLogin = 1 << 18,
        PreventsCollaboration = 1 << 19,
        PrimalCollaborationAutoConnect = 1 << 20,
        LoginWithTelegram = 1 << 21,
        ShowLoginPanel = 1 << 22,
        /// <summary>
        /// Shares bit 28 with the unused Bit28; compared as a threshold, so only the preview and
        /// dev bits above it reach it.
        /// </summary>
        LACKING_SOURCE_CODE = Bit28,
        PM = 1 << 31,

        // pure license access masks
        GuestViewerLicense = GuestViewer | LiveSession | LoggedIn,
        /// <summary>
        /// Each license holds the one before it. FreeLicense is bits 3, 8, 10, 11 and 27; Basic
        /// adds bits 2, 5, 6 and 7; Super adds bits 1 and 9.
        /// </summary>
        FreeLicense = FreeAccess | SpaceAnnotation | AvailableSpaces | LiveSession | LoggedIn,
        BasicLicense = FreeLicense | BasicAccess | SpaceOwnership | SpaceAdministration | SpaceContribution,
        SuperLicense = BasicLicense | SuperAccess | Geomodelling,
        
        // spoofing masks
        OfflineModeAdds = AvailableSpaces,
        /// <summary>
        /// OwnerRoleRemoves is 0, so clearing it from any value changes nothing.
        /// </summary>
        [UsedImplicitly]OwnerRoleRemoves = 0,
        /// <summary>
        /// Each role mask holds the previous one plus the next right down. Clearing
        /// ContribRoleRemoves from BasicLicense would keep SpaceContribution and SpaceAnnotation
        /// but drop ownership and administration.
        /// </summary>
        AdminRoleRemoves = SpaceOwnership, // same as owner+1
        ContribRoleRemoves = SpaceOwnership | SpaceAdministration, // owner+1+2
        AnnotRoleRemoves = SpaceOwnership | SpaceAdministration | SpaceContribution, // owner+1+2+3
        GuestRoleRemoves = SpaceOwnership | SpaceAdministration | SpaceContribution | SpaceAnnotation, // owner+1+2+3+4
        
        /// <summary>
        /// Clearing this from SuperLicense and adding OfflineModeAdds would leave Geomodelling and
        /// AvailableSpaces, the only SuperLicense bits it does not list.
        /// </summary>
        OfflineModeRemoves = GuestRoleRemoves | LoggedIn | LiveSession | GuestViewer | FreeAccess | BasicAccess |
                             SuperAccess,
        /// <summary>
        /// On BasicLicense this would clear ownership, administration, contribution and live
        /// session but keep annotation, which the Adds mask also sets.
        /// </summary>
        TutorialSharedSpaceModeRemoves = AnnotRoleRemoves | LiveSession,
        TutorialSharedSpaceModeAdds = SpaceAnnotation,

        // composite masks
        [UsedImplicitly]Views = PreviewModeEnabled | SpaceContribution,
        /// <summary>
        /// Each composite joins a mode bit with a right or platform bit, so a test for all of its
        /// bits holds only when both are set.
        /// </summary>
        [UsedImplicitly]ARCameraOptional = PreviewModeEnabled | MobilePlatform,
        Analysis = DevModeEnabled | SpaceAnnotation,
        [UsedImplicitly]Field = DevModeEnabled | SpaceContribution,

        // names the callers use for the rights above
        ANY = Undefined,
        /// <summary>
        /// Aliases share their target's bit, so moving that bit changes every name on it. For a
        /// value with several names, ToString may print any of them.
        /// </summary>
        Activated = LoggedIn,
        Online = LoggedIn,
        WriteUserData = LoggedIn,
        WriteToUser = LoggedIn,
        Super = SuperAccess,
        GeoModeling = Geomodelling,
        Red = Geomodelling,
        Administrator = SpaceAdministration,
        EDIT_SUBSPACES = SpaceAdministration,
        AccessOtherUserData = SpaceAdministration,
        TURN_USER_TO_ADMIN = SpaceOwnership,
        ALL_PERMISSION = SpaceOwnership,
        CanPushMyPersonalSpaceState = SpaceOwnership,
        WriteRights = SpaceContribution,
        ObjectContribution = SpaceContribution,
        BaseAllowSceneManipulations = SpaceContribution,
        BlockPushRestriction = SpaceContribution,
        PushingStates = SpaceContribution,
        PushingContentState = SpaceContribution,
        CanPushSharedState = SpaceContribution,
        StateAndVersionPersistenceInServer = SpaceContribution,
        Multiplayer = LiveSession,
        FEATURE_MULTIPLAYER = LiveSession,
        CollaborationSystem = LiveSession,
        PrimalCollaboration = LiveSession,
        Chat = LiveSession,
        OfflineMod = OfflineModeAdds,
        MultiplayerServer = StandaloneServerPlatform,
        UI_ShowMRTKLevelDesignTools = XRPlatform,
        Preview = PreviewModeEnabled,
        Dev = DevModeEnabled,
        Developer = DevModeEnabled,
        Debug = DevModeEnabled,
        AnalysisModifiers = Analysis,
        ConstructionFieldTrip = Field,
        GeoTrailAugmentedReality = ARCameraOptional,
    }
}
