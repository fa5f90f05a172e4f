/*
 * Builds the settings "more" menu: Settings and LogOut items with icons, then a Developer submenu
 * holding two console entries and a clipboard deep-link action. Setup wires the button click to
 * open the menu, and each call appends the items again. The console entries are enabled only when
 * the first configured mod value is at least LACKING_SOURCE_CODE, while the deep-link entry is
 * always disabled. Rows are drawn like those of the camera dropdown but without hotkey text.
 */
using System;
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.Dropdown;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalRoutines;
using MelveNex.UI.UIActions;
using MelveNex.UI.UIActions.DeepLinkingUI;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Dropdowns
{
    public static class SettingsDropdown
    {
        private static readonly DropdownMenu BtnMenu = new DropdownMenu();
        
        private static readonly Dropdown Dropdown = new Dropdown(
            visualElement: AppConfig.Platform == Platform.iOS
                ? UIToolkitElements.PrimaryTopPanel
                : UIToolkitElements.Screen, 
            itemFunc: MakeCustomItem,
            bindFunc: SetCustomItem);

        /// <summary>
        /// Stored delegates that the item handlers call, ignoring the action argument.
        /// </summary>
        private static readonly Action SettingsAction = () => 
            WelveNixVisualElement.Open(UIToolkitElements.SettingsPanel);

        private static readonly Action LogoutAction = () => 
            UIActionsInterface.LogOut();

        internal static void Setup()
        {
            UIToolkitElements.SettingsMoreButton.Button.clicked += ()
                => Dropdown.Open(BtnMenu, UIToolkitElements.SettingsMoreButton.worldBound);
            
            // The cast gives the conditional a common delegate type, since two method groups alone
            // have none. If Mods is empty, FirstOrDefault yields the type's default value for the
            // comparison.
            var unlockedFeatures = AppConfig.Mods.FirstOrDefault() >= WelveNixMods.LACKING_SOURCE_CODE
                ? (Func<DropdownMenuAction, DropdownMenuAction.Status>)DropdownMenuAction.AlwaysEnabled
                : DropdownMenuAction.AlwaysDisabled;

            var settingsIconImage = MelveNexLoader.Addressable<Texture2D>("icons-white/settings.png");
            var settingsUserData = new CustomDropdownItemData { Icon = settingsIconImage };
            BtnMenu.AppendAction(
                actionName: "Settings",
                handler: _ => SettingsAction(),
                actionStatusCallback: DropdownMenuAction.AlwaysEnabled,
                userData: settingsUserData);

            BtnMenu.AppendSeparator();


            var logOutIconImage = MelveNexLoader.Addressable<Texture2D>("icons-white/log-out.png");
            var logOutUserData = new CustomDropdownItemData { Icon = logOutIconImage };
            BtnMenu.AppendAction(
                actionName: "LogOut",
                handler: _ => LogoutAction(),
                actionStatusCallback: DropdownMenuAction.AlwaysEnabled,
                userData: logOutUserData);
            
            BtnMenu.AppendSeparator();
            
            // Slashes in the name nest the entry, here as Developer, then Consoles, then Lunar
            // Console.
            BtnMenu.AppendAction(
                actionName: "Developer/Consoles/Lunar Console",
                handler: _ => UIActionsInterface.ShowDebugLog(),
                actionStatusCallback: unlockedFeatures);
            
            BtnMenu.AppendAction(
                actionName: "Developer/Consoles/Quantum Console",
                handler: _ => UIActionsInterface.ToggleConsole(),
                actionStatusCallback: unlockedFeatures);
            
            // Disabled regardless of the mods setting.
            BtnMenu.AppendAction(
                actionName: "Developer/Actions/Activate link from clipboard",
                handler: _ => DeepLinkingUIActions.ProcessDeepLinkFromClipboard(),
                actionStatusCallback: DropdownMenuAction.AlwaysDisabled);
        }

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

            return root;
        }
        
        static void SetCustomItem(VisualElement ve, DropdownMenuItem item, string[] path, int level)
        {
            var text = ve.Q<Label>("text");
            text.text = path[level];

            // Only leaf rows with custom data get an icon, so the Developer entries, which carry
            // no userData, show none.
            if (path.Length - 1 == level)
            {
                if (item is DropdownMenuAction { userData: CustomDropdownItemData iconData })
                {
                    var icon = ve.Q("icon");
                    icon.style.backgroundImage = iconData.Icon;
                    return;
                }
            }
            // Clears the icon for submenu rows and for items without CustomDropdownItemData.
            ve.Q("icon").style.backgroundImage = StyleKeyword.Null;
        }
    }
}
