/*
 * Builds the camera-mode dropdown on the camera mode icon button, with two exclusive items that
 * switch between free and orbiting camera and a toggle for geo-located pointer coordinates. On iOS
 * and Android, Setup hides the button and adds no items. Item handlers update the static selection
 * and geolocation flags, and GetOptionStatus reads those flags to mark items as checked whenever
 * the menu asks for their status. MakeCustomItem and SetCustomItem are the Dropdown's row builder
 * and binder, drawing an icon, a label and a hotkey hint from each item's CustomDropdownItemData.
 */
using MelveNex.API.App.Routines;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.Dropdown;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalRoutines;
using MelveNex.UI.InputControls.Components;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;
using PrimalAppState = MelveNex.Core.PrimalAppState;

namespace MelveNex.UI.Callbacks.Screen.Static.Dropdowns
{
    public static class ControlModeDropdown
    {
        private enum SelectedItem
        {
            FreeCamera,
            Orbiting
        }

        /// <summary>
        /// Starts as FreeCamera and is not read back from the camera, so it reflects only
        /// selections made through this menu.
        /// </summary>
        private static SelectedItem _selectedItem = SelectedItem.FreeCamera;
        /// <summary>
        /// Kept in step with the component's enabled flag by the toggle handler, which flips both.
        /// </summary>
        private static bool _geolocationEnabled = false;
        private static readonly DropdownMenu BtnMenu = new DropdownMenu();

        /// <summary>
        /// The host element is chosen once, when the type is first used: the top panel on iOS, the
        /// screen otherwise.
        /// </summary>
        private static readonly Dropdown Dropdown = new Dropdown(
            visualElement: AppConfig.Platform == Platform.iOS
                ? UIToolkitElements.PrimaryTopPanel
                : UIToolkitElements.Screen, 
            itemFunc: MakeCustomItem,
            bindFunc: SetCustomItem);

        internal static DropdownMenu PrimaryDropdown => BtnMenu;

        /// <summary>
        /// The open menu, or null while it is closed.
        /// </summary>
        internal static VisualElement MenuElement => Dropdown.Layer;

        /// <summary>
        /// Each call appends the items and the click handler again, so this is meant to run once.
        /// </summary>
        internal static void Setup()
        {
            var platform = AppConfig.Platform;
            bool hiddenForPlatform = platform == Platform.iOS || platform == Platform.Android;
            if (hiddenForPlatform)
            {
                UIToolkitElements.CameraModeIconButton.WelveNixMods = WelveNixMods.ANY;
                UIToolkitElements.CameraModeIconButton.HideControl();
                return; 
            }
            
            // Opens the menu anchored at the button's world-space bounds.
            UIToolkitElements.CameraModeIconButton.Button.clicked += ()
                => Dropdown.Open(BtnMenu, UIToolkitElements.CameraModeIconButton.worldBound);
            
            UIToolkitElements.CameraModeIconButton.Icon.style.unityBackgroundImageTintColor =
                PrimalAppState.WelveNixColors.Yellow;

            {
                // The same path is used for the button image after selection and for the icon
                // loaded into the item data.
                var iconsCustomIconsCameraFreePNG = "icons-white/video.png";
                BtnMenu.AppendAction(
                    actionName: "Free Camera",
                    handler: _ =>
                    {
                        CameraActions.ToggleOrbitMode(false);
                        UIToolkitElements.CameraModeIconButton.SetImage(iconsCustomIconsCameraFreePNG);
                        _selectedItem = SelectedItem.FreeCamera;
                    },
                    actionStatusCallback: GetOptionStatus,
                    userData: new CustomDropdownItemData
                    {
                        _icon = MelveNexLoader.Addressable<Texture2D>(iconsCustomIconsCameraFreePNG),
                        _hotkey = "WSDA",
                    }
                );
            }

            {
                var iconsCustomIconsCameraOrbitPNG = "Icons/custom-icons/camera-orbit.png";
                BtnMenu.AppendAction(
                    actionName: "Orbiting",
                    handler: _ =>
                    {
                        CameraActions.ToggleOrbitMode(true);
                        UIToolkitElements.CameraModeIconButton.SetImage(iconsCustomIconsCameraOrbitPNG);
                        _selectedItem = SelectedItem.Orbiting;
                    },
                    actionStatusCallback: GetOptionStatus,
                    userData: new CustomDropdownItemData
                    {
                        _icon = MelveNexLoader.Addressable<Texture2D>(iconsCustomIconsCameraOrbitPNG),
                        _hotkey = "HOLD: ALT + RMB",
                    }
                );
            }
            
            BtnMenu.AppendSeparator();
            

            {
                // The component is looked up once, during Setup, and captured by the handler, so
                // the named object must already exist at that point.
                GetPointerGeoLocatedCoordsComponent mousePointerGeoLocComponent =
                    GameObject.Find("MelveNex.UI.InputControls")
                        .GetComponent<GetPointerGeoLocatedCoordsComponent>();
                
                BtnMenu.AppendAction(
                    actionName: "Toggle Geo-located Coordinates",
                    handler: _ =>
                    {
                        mousePointerGeoLocComponent.enabled = !mousePointerGeoLocComponent.enabled;
                        _geolocationEnabled = !_geolocationEnabled;
                    },
                    actionStatusCallback: GetOptionStatus);
            }
        }

        private static DropdownMenuAction.Status GetOptionStatus(DropdownMenuAction action)
        {
            // Matches on the exact action names passed to AppendAction, and any other name yields
            // Disabled. For example, after "Orbiting" is chosen, Orbiting reports Checked and Free
            // Camera reports Normal.
            return action.name switch
            {
                "Free Camera" => _selectedItem != SelectedItem.FreeCamera
                    ? DropdownMenuAction.Status.Normal
                    : DropdownMenuAction.Status.Checked,
                "Orbiting" => _selectedItem != SelectedItem.Orbiting
                    ? DropdownMenuAction.Status.Normal
                    : DropdownMenuAction.Status.Checked,
                "Toggle Geo-located Coordinates" => !_geolocationEnabled
                    ? DropdownMenuAction.Status.Normal
                    : DropdownMenuAction.Status.Checked,
                _ => DropdownMenuAction.Status.Disabled,
            };
        }

        /// <summary>
        /// Attached as userData to the camera items. _hotkey defaults to empty, so an item created
        /// without a hotkey shows no hint text.
        /// </summary>
        class CustomDropdownItemData
        {
            internal Texture2D _icon;
            internal string _hotkey = string.Empty;
        }

        /// <summary>
        /// Names the children so that SetCustomItem can find them with Q.
        /// </summary>
        static VisualElement MakeCustomItem()
        {
            var root = new VisualElement();
            VisualElement icon = new VisualElement()
                .WithClass(Dropdown.itemIconClassname)
                .WithName("icon");
            root.Add(icon);

            var text = new Label()
                .WithClass(Dropdown.itemTextClassname)
                .WithName("text");
            root.Add(text);

            //add hotkey text
            var hotkeyText = new Label()
                .WithClass(Dropdown.itemTextClassname)
                .WithName("hotkey-text");
            // Right-aligned, smaller grey text sets the hotkey hint apart from the item label.
            hotkeyText.style.unityTextAlign = TextAnchor.MiddleRight;
            hotkeyText.style.marginLeft = 24f;
            hotkeyText.style.fontSize = 10f;
            hotkeyText.style.color = new Color(.5f, .5f, .5f);
            root.Add(hotkeyText);

            return root;
        }

        /// <summary>
        /// path holds the segments of the item's name, and level is the index of the segment this
        /// row shows.
        /// </summary>
        static void SetCustomItem(VisualElement ve, DropdownMenuItem item, string[] path, int level)
        {
            var text = ve.Q<Label>("text");
            text.text = path[level];

            // Only the last segment, the item itself, gets an icon and hotkey. A submenu row, such
            // as level 0 of a two-part path, falls through.
            if (path.Length - 1 == level)
            {
                if (item is DropdownMenuAction { userData: CustomDropdownItemData iconData })
                {
                    var icon = ve.Q("icon");
                    icon.style.backgroundImage = iconData._icon;

                    var hotkeyText = ve.Q<Label>("hotkey-text");
                    hotkeyText.text = iconData._hotkey;
                    return;
                }
            }
            // Resets the icon and hotkey for submenu rows and for items without custom data, such
            // as the geolocation toggle.
            ve.Q("icon").style.backgroundImage = StyleKeyword.Null;
            ve.Q<Label>("hotkey-text").text = string.Empty;
        }
    }
}
