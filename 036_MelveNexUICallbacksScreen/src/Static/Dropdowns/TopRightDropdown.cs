/*
 * Builds the menu opened by the settings "more" button and rebuilds its entries whenever the
 * applied mods change. Setup wires the button click to close other dropdown panels and open one
 * shared Dropdown over one shared DropdownMenu, anchored at the button. ResetActions clears that
 * menu and appends settings, account and, for developers, extra entries, so its contents follow
 * AppConfig.AppliedMods. Each entry carries a CustomDropdownItemData holding its icon textures as
 * user data. A small ModifierTabs enum is also declared.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.Dropdown;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalRoutines;
using WelveNia;
using WelveNia.Container.Dropdowns;
using MelveNex.UI.UIActions;
using MelveNex.UI.UIActions.DeepLinkingUI;
using UnityEngine;
using UnityEngine.UIElements;
using static MelveNex.UI.UIActions.UIActionsInterface;

namespace MelveNex.UI.Callbacks.Screen.Static.Dropdowns
{
    public static class TopRightDropdown
    {
        /// <summary>
        /// The single menu instance is both filled by ResetActions and passed to Dropdown.Open, so
        /// a rebuild changes what the next click shows without rebinding the click handler.
        /// </summary>
        private static readonly DropdownMenu BtnMenu = new();

        /// <summary>
        /// On mobile the dropdown is hosted in the primary top panel, otherwise in the whole
        /// screen; the platform check runs once, when the static fields are initialized.
        /// </summary>
        private static readonly Dropdown Dropdown = new(
            AppConfig.Platform == Platform.Mobile
                ? UIToolkitElements.PrimaryTopPanel
                : UIToolkitElements.Screen,
            CustomDropdownItemOperations.MakeCustomItem,
            CustomDropdownItemOperations.SetCustomItem,
            null);
        
        /// <summary>
        /// Expected to run once: each call adds another click handler and another ModsAppliedEvent
        /// subscription.
        /// </summary>
        internal static void Setup()
        {
            UIToolkitElements.SettingsMoreButton.Button.clicked += () =>
            {
                // Closing every other dropdown panel first leaves only this menu open.
                DropdownPanel.CloseAllDropdownPanels();
                // worldBound is the button's rectangle in panel space, so the menu opens next to
                // the button wherever the layout has placed it.
                Dropdown.Open(BtnMenu, UIToolkitElements.SettingsMoreButton.worldBound);
            };
            ResetActions();
            AppConfig.ModsAppliedEvent += ResetActions;
        }

        private static void ResetActions()
        {
            // Clearing first keeps a rebuild after a mods change from duplicating entries.
            BtnMenu.MenuItems().Clear();
            AppendSettingsActions();
            AppendAccountActions();
            
            // Developer entries are added last, and only while the Developer flag is among the
            // applied mods.
            if (AppConfig.AppliedMods.HasFlag(WelveNixMods.Developer))
            {
                AppendSuperActions();
            }
        }

        private static void AppendSettingsActions()
        {
            var icon = MelveNexLoader.Addressable<Texture2D>("icons-white/settings.png");
            var additionalData = new CustomDropdownItemData(new List<Texture2D> { icon });
            BtnMenu.AppendAction($"Settings", p =>
                {
                    UIToolkitElements.SettingsPanel.Open();
                }, DropdownMenuAction.AlwaysEnabled,
                additionalData);
        }

        private static void AppendAccountActions()
        {
            // LoginWithTelegram wins: with both it and ShowLoginPanel set, only Log Out is added;
            // with neither, no account entry appears.
            if (AppConfig.AppliedMods.HasFlag(WelveNixMods.LoginWithTelegram))
            {
                var icon = MelveNexLoader.Addressable<Texture2D>("icons-white/log-out.png");
                var additionalData = new CustomDropdownItemData(new List<Texture2D> { icon });
                BtnMenu.AppendAction($"Log Out", _ =>
                    {
                        LogOut();
                    }, DropdownMenuAction.AlwaysEnabled,
                    additionalData);
            }
            else if (AppConfig.AppliedMods.HasFlag(WelveNixMods.ShowLoginPanel))
            {
                var icon = MelveNexLoader.Addressable<Texture2D>("icons-white/user.png");
                var additionalData = new CustomDropdownItemData(new List<Texture2D> { icon });
                BtnMenu.AppendAction($"Log In or Create Account", static _ =>
                    {
                        OpenLoginPanel();
                    }, DropdownMenuAction.AlwaysEnabled,
                    additionalData);
            }
        }

        private static void AppendSuperActions()
        {
            // The separator divides the developer entries from the regular ones above them.
            BtnMenu.AppendSeparator();
            {
                var icon = MelveNexLoader.Addressable<Texture2D>("icons-white/terminal.png");
                var icon2 = MelveNexLoader.Addressable<Texture2D>("icons-white/terminal.png");
                var icon3 = MelveNexLoader.Addressable<Texture2D>("icons-white/key.png");
                // This entry lists three textures, the first two being the same terminal icon.
                var additionalData = new CustomDropdownItemData(new List<Texture2D> { icon, icon2, icon3 });
                // The developer entries share the name prefixes Super/Consoles and Super/Actions,
                // which group them by path.
                BtnMenu.AppendAction($"Super/Consoles/Lunar Console", _ =>
                    {
                        ShowDebugLog();
                    }, DropdownMenuAction.AlwaysEnabled,
                    additionalData);
            }
            {
                var icon = MelveNexLoader.Addressable<Texture2D>("icons-white/terminal.png");
                var additionalData = new CustomDropdownItemData(new List<Texture2D> { icon });
                BtnMenu.AppendAction($"Super/Consoles/Quantum Console", _ =>
                    {
                        ToggleConsole();
                    }, DropdownMenuAction.AlwaysEnabled,
                    additionalData);
            }
            {
                var icon = MelveNexLoader.Addressable<Texture2D>("icons-white/cloud-off.png");
                var icon2 = MelveNexLoader.Addressable<Texture2D>("icons-white/bar-chart.png");
                var additionalData = new CustomDropdownItemData(new List<Texture2D> { icon, icon2 });
                // Go offline and Go online are both always enabled, whatever mode the app is
                // currently in.
                BtnMenu.AppendAction($"Super/Actions/Go offline", _ =>
                    {
                        UIActionsOfflineMode.GoOffline();
                    }, DropdownMenuAction.AlwaysEnabled,
                    additionalData);
            }
            {
                var icon = MelveNexLoader.Addressable<Texture2D>("icons-white/cloud.png");
                var additionalData = new CustomDropdownItemData(new List<Texture2D> { icon });
                BtnMenu.AppendAction($"Super/Actions/Go online", _ =>
                    {
                        UIActionsOfflineMode.GoOnline();
                    }, DropdownMenuAction.AlwaysEnabled,
                    additionalData);
            }
            {
                var icon = MelveNexLoader.Addressable<Texture2D>("icons-white/link.png");
                var additionalData = new CustomDropdownItemData(new List<Texture2D> { icon });
                BtnMenu.AppendAction($"Super/Actions/Activate link from clipboard", _ =>
                    {
                        DeepLinkingUIActions.ProcessDeepLinkFromClipboard();
                    }, DropdownMenuAction.AlwaysEnabled,
                    additionalData);
            }
        }
    }
}

namespace MelveNex.UI.Callbacks.Screen.Static.Windows
{
    /// <summary>
    /// No member sets an explicit value, so Manual is 0 and CoordSys is 1.
    /// </summary>
    internal enum ModifierTabs
    {
        Manual,
        CoordSys,
    }
}
