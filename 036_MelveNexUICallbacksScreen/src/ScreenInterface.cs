/*
 * Acts as the entry point that wires the screen UI. Setup first initialises the top bar and
 * dropdown panels, then registers callbacks for login, explorer, inspector, image viewer, wizards,
 * modifiers, breadcrumbs, geolocation, collaboration, the user and network panel and the guest
 * viewer, and finally sets up the sandbox. MeshColorPicker just exposes the currently opened mesh
 * colour picker.
 */
using MelveNex.AppState;
using MelveNex.UI.Callbacks.Screen.Static;
using MelveNex.UI.Callbacks.Screen.Static.Dropdowns;
using MelveNex.UI.Callbacks.Screen.Static.Explorer;
using MelveNex.UI.Callbacks.Screen.Static.Inspector;
using MelveNex.UI.Callbacks.Screen.Static.Sandbox;
using MelveNex.UI.Callbacks.Screen.Static.Windows;
using MelveNex.UI.Callbacks.Screen.Static.Windows.Importers;
using MelveNex.UI.InputControls;
using MelveNex.UI.UIActions.Dynamic.Inspector;
using WelveNia;

namespace MelveNex.UI.Callbacks.Screen
{
    public static class ScreenInterface
    {
        public static ColorPicker MeshColorPicker => TempGUIControls.OpenedMeshColorPicker;

        public static void Setup()
        {
            TopBarCallbacks.Setup();
            TopRightDropdown.Setup();
            DropdownPanels.Setup();
            HelpDropdown.Setup();
            CameraModeDropdown.Setup();

            RegisterCallbacks();
            SandboxSetup.Setup();
        }

        private static void RegisterCallbacks()
        {
            GUILogInCallbacks.RegisterCallBackSendUserCredentials();
            GUILogInCallbacks.RegisterCallbacksSignInExtraButtons();

            GUIExplorerRemoteSpaceCallbacks.RegisterCallbacksRemoteSpace();
            GUIStaticExplorer.RegisterCallbacksExplorer();

            GUIInspector.RegisterCallbacksInspector();
            GuiImageViewerCallbacks.RegisterImageViewerCallbacks();

            GUIWizardsCallbacks.RegisterWizardsCallbacks();

            GUIModifiers.RegisterModifiersCallbacks();

            // Setup should run only once, because each call to this method adds eight more
            // breadcrumb controls, another refresh timer and another set of handlers.
            BreadcrumbsUI.RegisterBreadCrumbs();

            GeolocationUI.SetUp();

            GuiCollaborationCallbacks.RegisterCallbacksCollabMenu();

            GUIUserAndNetworkPanelCallbacks.RegisterCallbacks();
            
            GuestViewerUICallbacks.Register();
        }
    }
}
