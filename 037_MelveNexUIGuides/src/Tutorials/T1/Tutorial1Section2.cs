using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.Selection;
using MelveNex.API.User;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.UI.Guides.UI;
using MelveNex.UI.Settings;
using WelveNia.Container.Advanced;
using WelveNia.InputControls;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using UIToolkitElements = MelveNex.Core.Data.GUI.UIToolkitElementsQueries.UIToolkitElements;

namespace MelveNex.UI.Guides.Tutorials.T1
{
    [PublicAPI]
    internal static class Tutorial1Section2
    {
        /// <summary>
        /// Filled by the static constructor together with the steps. Other tutorial code reads it.
        /// </summary>
        internal static readonly GuideSection Section;

        private static readonly HyperLink SharingLinkDocHyperLink;
        private static readonly HyperLink GeneralSharingDocHyperLink;

        private static PopupFloatingWindow _popup;
        private static int _popupCountJustBeforeCreatingLink;

        private static DropdownSelectorControl _dropdownSelectorControl;
        private static int _managingPermissionsExceptionCount;

        /// <summary>
        /// Builds the whole chapter once, on first access to the class. Steps run in the order they
        /// are added. Later steps assume the state earlier ones leave, such as the space being
        /// selected, the sharing panel open, and edit mode active.
        /// </summary>
        static Tutorial1Section2()
        {
            Section = new GuideSection(
                "Sharing a Space",
                "",
                async () =>
                {
                    await Tutorial1Common.ReloadSpace(true);
                    await UIToolkitInterface.OpenLocalExplorer();
                    UIToolkitInterface.OpenInspector();
                    Tutorial1Common.SetCommonStateChecksForSectionsAfterFirst();
                }
            );

            // The hyperlinks are built before the last step, whose text interpolates them when
            // that step is constructed.
            SharingLinkDocHyperLink = new HyperLink(GuidesInterface.GuideFloatingPanelText,
                "public sharing links", "https://docs.example/Public-Sharing-Link");

            GeneralSharingDocHyperLink = new HyperLink(GuidesInterface.GuideFloatingPanelText,
                $"sharing spaces in general", "https://docs.example/Share-a-Space");


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    PanelHeader: "Sharing a Space",
                    BeforeArrowHighlightTarget: () => GuidesInterface.GuideBarElement,
                    GuideParagraphAdditional1Text: "WelveNix is designed to make it easy to share your spaces, i.e. projects and data, with other users for viewing and collaboration."
                )
            );


            // Each click step registers its button when the step starts. The step completes when
            // that click is reported, so Next stays disabled until the user presses the
            // highlighted control.
            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.ProjectsTabButton);

                        return Task.CompletedTask;
                    },
                    Target: () => UIToolkitElements.ProjectsTabButton,

                    requirementCompleted: () => GuidesInterface.RequiredButtonClicked,
                    PanelHeader: "Sharing a Space",
                    GuideParagraphAdditional1Text: "To share a space, you need to use the remote explorer.",
                    NextButtonText: "Switch to the remote explorer to continue."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    Target: () => Tutorial1Common.AvailableSpace?.Element,

                    requirementCompleted: () => Tutorial1Common.OnlySpaceMetaIsSelected,
                    PanelHeader: "Sharing a Space",
                    GuideParagraphAdditional1Text: "In the remote explorer list, select the space you want to share.",
                    NextButtonText: "Select your new tutorial space."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    Target: () => UIToolkitElements.OpenInspectorButton,

                    requirementCompleted: () => UIToolkitElements.InspectorPanel.IsVisible(),
                    PanelHeader: "Sharing a Space",
                    NextButtonText: "Expand the Inspector."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    Target: () => UIToolkitElements.InspectorContent,

                    requirementCompleted: null,
                    BeforeArrowHighlightTarget: null,
                    PanelHeader: "Sharing a Space",
                    GuideParagraphAdditional1Text: "The inspector now displays the space's metadata, as well as several space management functions including sharing at the bottom.",
                    GuideParagraphAdditional2Text: "Note that by having selected the space in the remote explorer, it is now no longer selected locally (see the empty breadcrumb trail)."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    Target: () => UIToolkitElements.ProjectThumbnail,

                    requirementCompleted: () => UIToolkitElements.AddThumbnailButton.IsVisible(),
                    PanelHeader: "Capturing a Space Thumbnail",
                    GuideParagraphAdditional1Text: "Now that you have populated your space with data, it is a good idea to capture an image thumbnail for better content representation before sharing.",
                    NextButtonText: "Move your cursor over the current thumbnail."
                )
            );
            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.AddThumbnailButton);

                        return Task.CompletedTask;
                    },
                    Target: () => UIToolkitElements.AddThumbnailButton,

                    requirementCompleted: () => GuidesInterface.RequiredButtonClicked,
                    BeforeArrowHighlightTarget: () => UIToolkitElements.ProjectThumbnail,
                    PanelHeader: "Capturing a Space Thumbnail",
                    GuideParagraphAdditional1Text: "Use the button in the top right of the thumbnail window to capture a screenshot of your current view of the loaded space.",
                    GuideParagraphAdditional2Text: "It makes sense to adjust your camera position and view of the space before capturing a thumbnail.",
                    NextButtonText: "Capture a thumbnail to continue."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.OpenSharingButton);

                        return Task.CompletedTask;
                    },
                    Target: () => UIToolkitElements.OpenSharingButton,

                    requirementCompleted: () => GuidesInterface.RequiredButtonClicked,
                    PanelHeader: "Sharing a Space",
                    GuideParagraphAdditional1Text: "Now that the space has a thumbnail, let's take a look at the sharing options.",
                    NextButtonText: "Open the sharing panel to continue."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    Target: () => UIToolkitElements.ShareSpaceTextField,

                    requirementCompleted: null,
                    BeforeArrowHighlightTarget: null,
                    PanelHeader: "Sharing Directly with WelveNix Users",
                    GuideParagraphAdditional1Text: "A space can be shared directly with another user using the email address associated with their WelveNix account."
                )
            );

            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",

                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        UIToolkitElements.ShareSpaceTextField.value = "leia@test.example";
                        return Task.CompletedTask;
                    },
                    Target: () => UIToolkitElements.ShareSpaceTextField,

                    requirementCompleted: null,
                    BeforeArrowHighlightTarget: null,
                    PanelHeader: "Sharing Directly with WelveNix Users",
                    GuideParagraphAdditional1Text: "For this tutorial, we have pre-filled the email address of one of our test accounts named 'Leia' for you to share with."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",

                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.ShareSpaceButton);
                        return Task.CompletedTask;
                    },
                    Target: () => UIToolkitElements.ShareSpaceButton,

                    requirementCompleted: () => GuidesInterface.RequiredButtonClicked,
                    PanelHeader: "Sharing Directly with WelveNix Users",
                    GuideParagraphAdditional1Text: "Let's share this space with Leia.",
                    NextButtonText: "Press the sharing button to continue."
                )
            );

            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",

                    RequiredButtonToEnableProceed: async () =>
                    {
                        //Displays the share settings for the tutorial space.
                        await SelectionAPI.SelectSpaceMeta(Tutorial1Common.Space.MetaData);
                        await UIToolkitInterface.OpenRemoteExplorer();
                        UIToolkitInterface.OpenInspector();
                    },
                    Target: () => UIToolkitElements.UsersWithAccessList.parent,

                    requirementCompleted: null,
                    BeforeArrowHighlightTarget: null,

                    PanelHeader: "Users with Access to the Space",
                    GuideParagraphAdditional1Text: "This list shows all users who have access to the selected space. After sharing with Leia, this user should appear here."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    Target: () => UIToolkitElements.UsersWithAccessList,

                    requirementCompleted: null,
                    BeforeArrowHighlightTarget: null,
                    PanelHeader: "Managing Roles (Permissions)",
                    GuideParagraphAdditional1Text: "Each user with access to a space has a role with certain permissions. As the owner of a space, you can manage the role of any user who has access to it.",
                    GuideParagraphAdditional2Text: "See that the role of a user is displayed as part of their list entry. The default role when initially sharing is 'Guest', which limits a user to viewing-only permissions."
                )
            );


            // Role dropdowns are expected only in edit mode, so this step must come before the
            // dropdown is captured.
            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.EditProjectData);
                        return Task.CompletedTask;
                    },
                    Target: () => UIToolkitElements.EditProjectData,

                    requirementCompleted: () => GuidesInterface.RequiredButtonClicked,
                    PanelHeader: "Managing Roles (Permissions)",
                    GuideParagraphAdditional1Text: "To modify user roles, you need to enter the metadata editing mode.",
                    NextButtonText: "Activate 'Edit Data' to continue."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        // The first dropdown in the users list is captured once, on entering the
                        // step, and both this step and the later confirmation step point at it. If
                        // the list is rebuilt afterwards, the stored control can be one that is no
                        // longer shown.
                        _dropdownSelectorControl = UIToolkitElements.UsersWithAccessList.QueryFirst<DropdownSelectorControl>();

                        return Task.CompletedTask;
                    },
                    Target: () => _dropdownSelectorControl,

                    requirementCompleted: () =>
                    {
                        // The meta is read fresh on every poll, so a selection made after entry is
                        // picked up.
                        Core.Data.RemoteContent.SpaceMetaData selectedSpaceMeta = GlobalSelector.SelectedSpaceMeta;
                        // Selection can be empty while the remote list reloads. Returning false
                        // keeps the step open instead of throwing.
                        if (selectedSpaceMeta == null)
                            return false;

                        System.Collections.Generic.IReadOnlyList<Core.Data.RemoteContent.SpacePermissionsClass> spacePermissions = selectedSpaceMeta.AvailableProjectItem.SpacePermissions;

                        // An empty permissions list means the share has not arrived yet, so
                        // indexing is guarded and the step stays open.
                        if (spacePermissions.Count < 1)
                            return false;

                        return spacePermissions[0].Permissions == Core.Data.RemoteContent.SpacePermissionsClass.PermissionsEnum.Commentator;
                    },
                    BeforeArrowHighlightTarget: () => UIToolkitElements.UsersWithAccessList,
                    PanelHeader: "Managing Roles (Permissions)",
                    GuideParagraphAdditional1Text: "In this edit mode, we can change the role of a user by selecting from a dropdown menu.",
                    NextButtonText: "Promote Leia to 'Commentator' to continue."
                )
            );


            // The role change is checked against the space meta before saving. Saving is a
            // separate click step that follows it.
            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.ProjectAcceptChanges);
                        return Task.CompletedTask;
                    },
                    Target: () => UIToolkitElements.ProjectAcceptChanges,

                    requirementCompleted: () => GuidesInterface.RequiredButtonClicked,
                    BeforeArrowHighlightTarget: () => UIToolkitElements.ProjectAcceptChanges,
                    PanelHeader: "Managing Roles (Permissions)",
                    GuideParagraphAdditional1Text: "For the role changes to come into effect you need to save them.",
                    NextButtonText: "Press 'Save Changes' to continue."
                )
            );

            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    Target: () => _dropdownSelectorControl,

                    requirementCompleted: null,
                    BeforeArrowHighlightTarget: () => UIToolkitElements.UsersWithAccessList,
                    PanelHeader: "Managing Roles (Permissions)",
                    GuideParagraphAdditional1Text: "Leia is now a 'Commentator'. This means that this user has permissions to add simple notes and callouts but cannot modify imported content such as surface meshes."
                )
            );


            // With no target and no requirement, this is an explanation-only step. The highlight
            // points at the sharing button the next step asks for.
            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed: null,

                    requirementCompleted: null,
                    BeforeArrowHighlightTarget: () => UIToolkitElements.OpenSharingButton,
                    PanelHeader: "Using Public Sharing Links",
                    GuideParagraphAdditional1Text: "In addition to direct sharing with a WelveNix user, you can create temporary public sharing links. These links can be shared with anyone, whether through private messaging or by posting on a website or social media.",
                    GuideParagraphAdditional2Text: "Clicking on a public sharing link directs users to the WelveNix app, prompting installation if necessary. Upon launching, the link leads directly to the specified space. Users without a WelveNix account will access the space in 'Guest Viewer' mode."
                )
            );


            // The sharing panel is opened again because the role-editing steps and reselection
            // moved away from it.
            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.OpenSharingButton);
                        return Task.CompletedTask;
                    },
                    Target: () => UIToolkitElements.OpenSharingButton,

                    requirementCompleted: () => GuidesInterface.RequiredButtonClicked,

                    PanelHeader: "Using Public Sharing Links",

                    NextButtonText: "Open the sharing panel again to continue."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        // Popups for public links are forced on here because the completion check
                        // below waits for a new popup. With the setting off, creating a link would
                        // never finish this step.
                        SettingsControlBindings.GUIBoundSettings.GUIContent.ShowPopUpPublicLink.Value = true;

                        GuidesInterface.RequireClick(UIToolkitElements.CopyPublicLinkToSpaceButton);
                        // The -1 sentinel tells the requirement check that the popup baseline has
                        // not been taken yet. It is reset on every entry to this step, so a stale
                        // count from an earlier pass is never reused.
                        _popupCountJustBeforeCreatingLink = -1;

                        return Task.CompletedTask;
                    },
                    Target: () => UIToolkitElements.CopyPublicLinkToSpaceButton,

                    requirementCompleted: () =>
                    {
                        if (!GuidesInterface.RequiredButtonClicked)
                            return false;

                        // The baseline popup count is latched on the first poll after the click,
                        // not when the step starts. Example: two popups are open when polling
                        // first sees the click, so the baseline becomes 2, and the step completes
                        // only once a third popup exists.
                        int currentPopupCount = PopupFloatingWindow.AllInstances.Count;
                        // Valid counts are never negative, so this branch runs exactly once per
                        // entry to the step, on the first poll that follows the click.
                        if (_popupCountJustBeforeCreatingLink < 0)
                            _popupCountJustBeforeCreatingLink = currentPopupCount;

                        // This is a strict increase, so a popup that was already on screen never
                        // completes the step. Only a popup opened after the baseline was taken
                        // does.
                        return currentPopupCount > _popupCountJustBeforeCreatingLink;
                    },
                    PanelHeader: "Using Public Sharing Links",
                    GuideParagraphAdditional1Text: "Let's create a public sharing link. Note that this step will not yet share the space with anyone.",
                    NextButtonText: "Create a sharing link to continue."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed:
                    () =>
                    {
                        // The popup is taken as the most recent instance. This relies on the
                        // previous step having completed only after the popup count grew, so the
                        // newest window is the one for the link.
                        _popup = PopupFloatingWindow.AllInstances.Last();
                        GuidesInterface.RequireClick(_popup.AcceptButton);

                        return Task.CompletedTask;
                    },
                    Target: () => _popup?.AcceptButton,

                    requirementCompleted: () => GuidesInterface.RequiredButtonClicked,
                    BeforeArrowHighlightTarget: () => _popup?.ElementInTree,
                    PanelHeader: "Using Public Sharing Links",
                    GuideParagraphAdditional1Text: "After creation, sharing links are copied to your clipboard which allows you to paste them anywhere.",
                    GuideParagraphAdditional2Text: "By default, sharing links expire a week after creation. This duration can be adjusted in the app settings.",
                    NextButtonText: "Press 'Okay' to continue."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",
                    RequiredButtonToEnableProceed: async () =>
                    {
                        await SelectionAPI.SelectSpaceMeta(Tutorial1Common.Space.MetaData);
                        await UIToolkitInterface.OpenRemoteExplorer();
                        UIToolkitInterface.OpenInspector();
                    },
                    Target: () => UIToolkitElements.UsersWithAccessList,

                    requirementCompleted: null,
                    BeforeArrowHighlightTarget: null,
                    PanelHeader: "Revoking User Accesses",
                    GuideParagraphAdditional1Text: "Using public sharing links can grant access to external users, so we recommend using them with caution. Space owners maintain ultimate control and can revoke any user's access through the users list. Note that by default, invited users receive 'Guest' permissions, offering limited access unless upgraded by a space owner or an 'Admin'."
                )
            );


            Section.Add(
                new GuideStep(
                    GuideParagraphText: "",

                    requirementCompleted: null,
                    BeforeArrowHighlightTarget: () => GuidesInterface.GuideBarElement,
                    PanelHeader: "Sharing a Space",
                    GuideParagraphAdditional1Text:
                    $"Follow these links to learn more about {SharingLinkDocHyperLink} or about {GeneralSharingDocHyperLink}."
                )
            );
        }
    }
}
