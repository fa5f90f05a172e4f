/*
 * Builds the Help dropdown menu and opens it from the help button. Setup hooks select-end to hide
 * dropdown elements and help pages, makes the button open the shared Dropdown at the button's
 * bounds, fills the menu, and refills it each time mods are applied. Each item gets a
 * slash-separated path and a CustomDropdownItemData. CustomDropdownItemOperations.SetCustomItem
 * reads that data's icon list from the leaf end, so index 0 is the item's own icon and higher
 * indices belong to the outer levels. Which items exist depends on AppConfig.Platform and
 * AppliedMods at the time the menu is built.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.Dropdown;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.GuestViewer;
using MelveNex.Modules.Guides;
using MelveNex.UI.Guides.QuickGuides;
using MelveNex.UI.Guides.Tutorials.T0;
using MelveNex.UI.Guides.Tutorials.T1;
using MelveNex.UI.InputControls.GlobalInputActions;
using WelveNia.Container.Dropdowns;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Dropdowns {
    public static class HelpDropdown {
        public static void Setup() {
            GlobalInputActionManager.Instance.SelectEndedEvent.AddListener(GuestViewerInterface.HideDropdownElements);
            GlobalInputActionManager.Instance.SelectEndedEvent.AddListener(GuestViewerInterface.HideHelpPages);
            // Other dropdown panels are closed first so the Help menu opens alone, placed at the
            // button's world-space bounds.
            UIToolkitElements.HelpDropdownButton.Button.clicked += () => {
                DropdownPanel.CloseAllDropdownPanels();
                Dropdown.Open(Menu, UIToolkitElements.HelpDropdownButton.worldBound);
            };
            ResetActions();
            // The items depend on AppliedMods, so the menu is rebuilt whenever mods change.
            AppConfig.ModsAppliedEvent += ResetActions;
        }

        static void ResetActions() {
            // Clearing before appending keeps a rebuild from doubling every item.
            Menu.MenuItems().Clear();
            AppendHelpActions();
        }

        static readonly DropdownMenu Menu = new DropdownMenu();
        /// <summary>
        /// The menu is parented to the primary top panel on Platform.OculusQuest and to the screen
        /// root elsewhere.
        /// </summary>
        static readonly Dropdown Dropdown = new Dropdown(AppConfig.Platform == Platform.OculusQuest
            ? UIToolkitElements.PrimaryTopPanel
            : UIToolkitElements.Screen,
            CustomDropdownItemOperations.MakeCustomItem, CustomDropdownItemOperations.SetCustomItem);

        /// <summary>
        /// Nothing ever sets this back to false, so it stays true for the rest of the run.
        /// </summary>
        static bool helpButtonsHooked;

        static void AppendHelpActions() {
            AppendQuickGuidesActions();
            AppendTutorialActions();
            AppendExternalResourcesActions();
        }

        static void AppendQuickGuidesActions() {
            // Worked example: the path has 2 segments, so at level 1 ("Display Size")
            // SetCustomItem uses index 2-1-1=0, the monitor icon, and at level 0 ("Quick Guides")
            // it uses index 1, the help-circle icon.
            Menu.AppendAction("Quick Guides/Display Size",
                _ => GuidesInterface.Begin(DisplaySettingsQuickGuide.Guide),
                DropdownMenuAction.AlwaysEnabled, new CustomDropdownItemData(new List<Texture2D> {
                    MelveNexLoader.Addressable<Texture2D>("icons-white/monitor.png"),
                    MelveNexLoader.Addressable<Texture2D>("icons-white/help-circle.png")
                }));

            // World Navigation is left out on Platform.OculusQuest.
            if (AppConfig.Platform != Platform.OculusQuest)
                Menu.AppendAction("Quick Guides/World Navigation",
                    _ => GuestViewerInterface.ShowWorldNavigationHelpPage(),
                    DropdownMenuAction.AlwaysEnabled, new CustomDropdownItemData(new List<Texture2D> {
                        MelveNexLoader.Addressable<Texture2D>("icons-white/navigation-2.png")
                    }));

            var iconUser = MelveNexLoader.Addressable<Texture2D>("icons-white/users.png");

            // This list holds one icon only, so for the outer "Quick Guides" level (index 1) the
            // check Count > 1 fails and this item supplies no icon there.
            var menuActionLiveSession = new CustomDropdownItemData(new List<Texture2D> {
                iconUser
            });

            Menu.AppendAction(
                "Quick Guides/Live Session",
                _ => GuidesInterface.Begin(LiveSessionQuickGuide.Guide),
                DropdownMenuAction.AlwaysEnabled, menuActionLiveSession);

            // These handlers are added only on the first build, so one click starts the guide once.
            if (!helpButtonsHooked) {
                helpButtonsHooked = true;
                GuestViewerInterface.LiveSessionHelpButton.Button.clicked +=
                    async () => await GuidesInterface.Begin(LiveSessionQuickGuide.Guide);
                GuestViewerInterface.DisplaySettingsHelpButton.Button.clicked +=
                    async () => await GuidesInterface.Begin(DisplaySettingsQuickGuide.Guide);
            }
        }

        static void AppendTutorialActions() {
            // Tutorial0 sections are listed only when the Administrator bit is set in AppliedMods.
            if ((AppConfig.AppliedMods & WelveNixMods.Administrator) != 0) {
                var cur_child = 1;
                var cur_sub_child = 0;
                // Each section gets a path such as "Tutorial/1. <guide>/1.1. <first section>",
                // numbered from 1 upward, and each lambda captures its own section so every item
                // starts that section.
                foreach (var section in Tutorial0.Guide.Sections) {
                    cur_sub_child++;
                    Menu.AppendAction(
                        $"Tutorial/{cur_child}. {Tutorial0.Guide.Name}/{cur_child}.{cur_sub_child}. {section.Name}",
                        _ => GuidesInterface.Begin(section),
                        DropdownMenuAction.AlwaysEnabled, new CustomDropdownItemData(
                            new List<Texture2D> {
                                MelveNexLoader.Addressable<Texture2D>("icons-white/book-open.png"),
                                MelveNexLoader.Addressable<Texture2D>("icons-white/award.png"),
                                MelveNexLoader.Addressable<Texture2D>("icons-white/book.png")
                            })
                    );
                }
            }

            // Tutorial1 needs the Chat bit and a platform other than OculusQuest, and nothing is
            // appended after it.
            if ((AppConfig.AppliedMods & WelveNixMods.Chat) == 0)
                return;

            if (AppConfig.Platform == Platform.OculusQuest)
                return;

            {
                // The guide number is fixed at 2, so "2." still shows when the Administrator bit
                // is off and there is no guide 1.
                var cur_child = 2;
                var cur_sub_child = 0;
                foreach (var section in Tutorial1.Guide.Sections) {
                    cur_sub_child++;
                    Menu.AppendAction(
                        $"Tutorial/{cur_child}. {Tutorial1.Guide.Name}/{cur_child}.{cur_sub_child}. {section.Name}",
                        _ => GuidesInterface.Begin(section),
                        DropdownMenuAction.AlwaysEnabled, new CustomDropdownItemData(
                            new List<Texture2D> {
                                MelveNexLoader.Addressable<Texture2D>("icons-white/book-open.png"),
                                MelveNexLoader.Addressable<Texture2D>("icons-white/award.png")
                            })
                    );
                }
            }
        }

        /// <summary>
        /// These items are appended under every platform and mod setting.
        /// </summary>
        static void AppendExternalResourcesActions() {
            Menu.AppendAction("External Resources/Roadmap", _ => GuestViewerInterface.OpenRoadmap(),
                DropdownMenuAction.AlwaysEnabled, new CustomDropdownItemData(new List<Texture2D> {
                    MelveNexLoader.Addressable<Texture2D>("icons-white/corner-up-right.png"),
                    MelveNexLoader.Addressable<Texture2D>("icons-white/external-link.png")
                }));

            Menu.AppendAction("External Resources/Documentation", _ => GuestViewerInterface.OpenDocs(),
                DropdownMenuAction.AlwaysEnabled, new CustomDropdownItemData(new List<Texture2D> {
                    MelveNexLoader.Addressable<Texture2D>("icons-white/book.png")
                }));

            Menu.AppendAction("External Resources/YouTube",
                _ => GuestViewerInterface.OpenYouTube(),
                DropdownMenuAction.AlwaysEnabled, new CustomDropdownItemData(new List<Texture2D> {
                    MelveNexLoader.Addressable<Texture2D>("icons-white/youtube.png")
                }));
        }
    }
}
