/*
 * Builds one guided tutorial section that teaches how to share a space, as a static GuideSection
 * filled once in the static constructor. The section's setup callback reloads the tutorial space
 * and opens the explorer and inspector. Steps are then added in sequence, each pairing
 * floating-panel text with an optional activation callback, a highlighted element and a completion
 * predicate. Most interactive steps register a button with GuidesInterface.RequireClick on
 * activation and finish when GuidesInterface.RequiredButtonClicked becomes true. A few static
 * fields carry state from one step's activation to the predicates and lambdas of that step or
 * later ones, so the steps rely on running in the order they are added.
 */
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
using MelveNex.UI.Settings;
using WelveNia.Container.Advanced;
using WelveNia.InputControls;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using UIToolkitElements = MelveNex.Core.Data.GUI.UIToolkitElementsQueries.UIToolkitElements;

namespace MelveNex.UI.Guides.Tutorials.T1
{
    /// <summary>
    /// Holds the sharing section of the first tutorial; the guide system reaches it only through
    /// the Section field, and everything is wired up in the static constructor.
    /// </summary>
    [PublicAPI]
    internal static class Tutorial1Section2
    {
        /// <summary>
        /// Assigned once in the static constructor and never replaced; every step below is added to
        /// this instance.
        /// </summary>
        internal static readonly GuideSection Section;

        /// <summary>
        /// Interpolated into the text of the last step; it is built against the guide's floating
        /// panel text element.
        /// </summary>
        private static readonly HyperLink SharingLinkDocHyperLink;
        /// <summary>
        /// Second hyperlink for the last step's text, built the same way as the one above.
        /// </summary>
        private static readonly HyperLink GeneralSharingDocHyperLink;

        /// <summary>
        /// Set when the link-confirmation step activates; until then it is null, which is why that
        /// step's highlight and target lambdas use the null-conditional operator.
        /// </summary>
        private static PopupFloatingWindow _popup;
        /// <summary>
        /// Popup count baseline for the link-creation step; -1 means it has not been sampled yet,
        /// and activation resets it to -1.
        /// </summary>
        private static int _popupCountJustBeforeCreatingLink;

        /// <summary>
        /// First dropdown found in the users-with-access list, captured when the role-change step
        /// activates and reused by the later step that shows the new role; QueryFirst yields null
        /// when no dropdown exists, which leaves those steps with nothing to highlight.
        /// </summary>
        private static DropdownSelectorControl _dropdownSelectorControl;
        private static int _managingPermissionsExceptionCount;

        /// <summary>
        /// Runs once, before the class is first used. The hyperlinks must exist before the final
        /// step is constructed, because that step's interpolated text is evaluated at construction
        /// time.
        /// </summary>
        static Tutorial1Section2()
        {
            // Arguments are the section title, an empty description and an async setup callback
            // that restores the tutorial's starting state for this section.
            Section = new GuideSection(
                "Sharing a Space",
                "",
                async () =>
                {
                    // Awaited first so that the explorer and inspector opened next show the
                    // reloaded space rather than stale content.
                    await Tutorial1Common.ReloadSpace(true);
                    await UIToolkitInterface.OpenLocalExplorer();
                    UIToolkitInterface.OpenInspector();
                    // Applied last, after the panels are open, so the shared checks start from the
                    // state this section expects.
                    Tutorial1Common.SetCommonStateChecksForSectionsAfterFirst();
                }
            );

            // The display text and target are fixed here; ToString on this object is what appears
            // in the final step's interpolated string.
            SharingLinkDocHyperLink = new HyperLink(GuidesInterface.GuideFloatingPanelText,
                "public sharing links", "https://docs.example/Public-Sharing-Link");

            GeneralSharingDocHyperLink = new HyperLink(GuidesInterface.GuideFloatingPanelText,
                $"sharing spaces in general", "https://docs.example/Share-a-Space");


            // Introductory step anchored to the guide bar; it has no completion predicate and no
            // highlight.
            Section.Add(
                new GuideStep(
                    name: "",
                    floatingPanelHeader: "Sharing a Space",
                    floatingPanelTarget: () => GuidesInterface.GuideBarElement,
                    floatingPanelText: "WelveNix is designed to make it easy to share your spaces, i.e. projects and data, with other users for viewing and collaboration."
                )
            );


            // Begins the click-gated pattern: activation registers the required button, and the
            // done predicate is polled until that button reports a click.
            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate:
                    () =>
                    {
                        // Registers the projects tab as the button that RequiredButtonClicked
                        // tracks for this step.
                        GuidesInterface.RequireClick(UIToolkitElements.ProjectsTabButton);

                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => UIToolkitElements.ProjectsTabButton,

                    done: () => GuidesInterface.RequiredButtonClicked,
                    floatingPanelHeader: "Sharing a Space",
                    floatingPanelText: "To share a space, you need to use the remote explorer.",
                    floatingPanelNextActionText: "Switch to the remote explorer to continue."
                )
            );


            // The highlight uses the null-conditional operator, so if no available space exists
            // the step highlights nothing. The step completes only when the tutorial space's
            // metadata is the sole selection.
            Section.Add(
                new GuideStep(
                    name: "",
                    elementToHighlight: () => Tutorial1Common.AvailableSpace?.Element,

                    done: () => Tutorial1Common.OnlySpaceMetaIsSelected,
                    floatingPanelHeader: "Sharing a Space",
                    floatingPanelText: "In the remote explorer list, select the space you want to share.",
                    floatingPanelNextActionText: "Select your new tutorial space."
                )
            );


            // No click is registered here; the step completes as soon as the inspector panel is
            // visible, however the user opened it.
            Section.Add(
                new GuideStep(
                    name: "",
                    elementToHighlight: () => UIToolkitElements.OpenInspectorButton,

                    done: () => UIToolkitElements.InspectorPanel.IsVisible(),
                    floatingPanelHeader: "Sharing a Space",
                    floatingPanelNextActionText: "Expand the Inspector."
                )
            );


            // Informational step with no predicate and no explicit panel target, pointing at the
            // inspector content that appears after the previous step.
            Section.Add(
                new GuideStep(
                    name: "",
                    elementToHighlight: () => UIToolkitElements.InspectorContent,

                    done: null,
                    floatingPanelTarget: null,
                    floatingPanelHeader: "Sharing a Space",
                    floatingPanelText: "The inspector now displays the space's metadata, as well as several space management functions including sharing at the bottom.",
                    floatingPanelMoreText: "Note that by having selected the space in the remote explorer, it is now no longer selected locally (see the empty breadcrumb trail)."
                )
            );


            // Completes on hover rather than on a click: the add-thumbnail button only becomes
            // visible while the cursor is over the thumbnail, so its visibility is the signal.
            Section.Add(
                new GuideStep(
                    name: "",
                    elementToHighlight: () => UIToolkitElements.ProjectThumbnail,

                    done: () => UIToolkitElements.AddThumbnailButton.IsVisible(),
                    floatingPanelHeader: "Capturing a Space Thumbnail",
                    floatingPanelText: "Now that you have populated your space with data, it is a good idea to capture an image thumbnail for better content representation before sharing.",
                    floatingPanelNextActionText: "Move your cursor over the current thumbnail."
                )
            );
            // The panel is anchored to the thumbnail while the smaller capture button inside it is
            // highlighted and required.
            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.AddThumbnailButton);

                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => UIToolkitElements.AddThumbnailButton,

                    done: () => GuidesInterface.RequiredButtonClicked,
                    floatingPanelTarget: () => UIToolkitElements.ProjectThumbnail,
                    floatingPanelHeader: "Capturing a Space Thumbnail",
                    floatingPanelText: "Use the button in the top right of the thumbnail window to capture a screenshot of your current view of the loaded space.",
                    floatingPanelMoreText: "It makes sense to adjust your camera position and view of the space before capturing a thumbnail.",
                    floatingPanelNextActionText: "Capture a thumbnail to continue."
                )
            );


            // Same click-gated pattern, this time for the button that opens the sharing panel.
            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.OpenSharingButton);

                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => UIToolkitElements.OpenSharingButton,

                    done: () => GuidesInterface.RequiredButtonClicked,
                    floatingPanelHeader: "Sharing a Space",
                    floatingPanelText: "Now that the space has a thumbnail, let's take a look at the sharing options.",
                    floatingPanelNextActionText: "Open the sharing panel to continue."
                )
            );


            // Informational step pointing at the share text field before it is filled in the next
            // step.
            Section.Add(
                new GuideStep(
                    name: "",
                    elementToHighlight: () => UIToolkitElements.ShareSpaceTextField,

                    done: null,
                    floatingPanelTarget: null,
                    floatingPanelHeader: "Sharing Directly with WelveNix Users",
                    floatingPanelText: "A space can be shared directly with another user using the email address associated with their WelveNix account."
                )
            );

            Section.Add(
                new GuideStep(
                    name: "",

                    onActivate:
                    () =>
                    {
                        // Writing the field's value from code pre-fills the test account address,
                        // so the user only has to press the share button in the following step.
                        UIToolkitElements.ShareSpaceTextField.value = "leia@test.example";
                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => UIToolkitElements.ShareSpaceTextField,

                    done: null,
                    floatingPanelTarget: null,
                    floatingPanelHeader: "Sharing Directly with WelveNix Users",
                    floatingPanelText: "For this tutorial, we have pre-filled the email address of one of our test accounts named 'Leia' for you to share with."
                )
            );


            // The share button click is the action being taught; completion depends only on the
            // registered click.
            Section.Add(
                new GuideStep(
                    name: "",

                    onActivate:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.ShareSpaceButton);
                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => UIToolkitElements.ShareSpaceButton,

                    done: () => GuidesInterface.RequiredButtonClicked,
                    floatingPanelHeader: "Sharing Directly with WelveNix Users",
                    floatingPanelText: "Let's share this space with Leia.",
                    floatingPanelNextActionText: "Press the sharing button to continue."
                )
            );

            // Activation re-selects the tutorial space and reopens the panels so the
            // users-with-access list reflects that space after sharing.
            Section.Add(
                new GuideStep(
                    name: "",

                    onActivate: async () =>
                    {
                        //Displays the share settings for the tutorial space.
                        await SelectionAPI.SelectSpaceMeta(Tutorial1Common.Space.MetaData);
                        // Awaited after the selection so the explorer and inspector open with the
                        // tutorial space already selected.
                        await UIToolkitInterface.OpenRemoteExplorer();
                        UIToolkitInterface.OpenInspector();
                    },
                    elementToHighlight: () => UIToolkitElements.UsersWithAccessList.parent,

                    done: null,
                    floatingPanelTarget: null,

                    floatingPanelHeader: "Users with Access to the Space",
                    floatingPanelText: "This list shows all users who have access to the selected space. After sharing with Leia, this user should appear here."
                )
            );


            // Highlights the list itself, where the previous step highlighted its parent
            // container.
            Section.Add(
                new GuideStep(
                    name: "",
                    elementToHighlight: () => UIToolkitElements.UsersWithAccessList,

                    done: null,
                    floatingPanelTarget: null,
                    floatingPanelHeader: "Managing Roles (Permissions)",
                    floatingPanelText: "Each user with access to a space has a role with certain permissions. As the owner of a space, you can manage the role of any user who has access to it.",
                    floatingPanelMoreText: "See that the role of a user is displayed as part of their list entry. The default role when initially sharing is 'Guest', which limits a user to viewing-only permissions."
                )
            );


            // Editing mode must be entered before the role dropdowns in the next step can be
            // changed.
            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate:
                    () =>
                    {
                        // Registers the edit-data button, so the step completes only after that
                        // button reports a click.
                        GuidesInterface.RequireClick(UIToolkitElements.EditProjectData);
                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => UIToolkitElements.EditProjectData,

                    done: () => GuidesInterface.RequiredButtonClicked,
                    floatingPanelHeader: "Managing Roles (Permissions)",
                    floatingPanelText: "To modify user roles, you need to enter the metadata editing mode.",
                    floatingPanelNextActionText: "Activate 'Edit Data' to continue."
                )
            );


            // Activation captures the dropdown once, so the highlight lambda and the later
            // role-display step keep pointing at the same control.
            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate:
                    () =>
                    {
                        // Takes the first dropdown in the list, which the done predicate below
                        // pairs with the first entry of the space's permissions.
                        _dropdownSelectorControl = UIToolkitElements.UsersWithAccessList.QueryFirst<DropdownSelectorControl>();

                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => _dropdownSelectorControl,

                    done: () =>
                    {
                        // Read on every poll rather than cached, so the predicate follows
                        // selection changes; with no selected space it returns false.
                        Core.Data.RemoteContent.SpaceMetaData selectedSpaceMeta = GlobalSelector.SelectedSpaceMeta;
                        if (selectedSpaceMeta == null)
                            return false;

                        // The permissions list comes from the selected space's project item, not
                        // from the dropdown, so the step waits for the model to change rather than
                        // for the dropdown's value alone.
                        System.Collections.Generic.IReadOnlyList<Core.Data.RemoteContent.SpacePermissionsClass> spacePermissions = selectedSpaceMeta.AvailableProjectItem.SpacePermissions;

                        // An empty permissions list keeps the step incomplete instead of failing
                        // on index 0.
                        if (spacePermissions.Count < 1)
                            return false;

                        // True only when the first entry's role is Commentator; any other role,
                        // including the default Guest, keeps the step waiting.
                        return spacePermissions[0].Permissions == Core.Data.RemoteContent.SpacePermissionsClass.PermissionsEnum.Commentator;
                    },
                    floatingPanelTarget: () => UIToolkitElements.UsersWithAccessList,
                    floatingPanelHeader: "Managing Roles (Permissions)",
                    floatingPanelText: "In this edit mode, we can change the role of a user by selecting from a dropdown menu.",
                    floatingPanelNextActionText: "Promote Leia to 'Commentator' to continue."
                )
            );


            // The role change from the previous step is saved here; both the highlight and the
            // panel target are the accept-changes button.
            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.ProjectAcceptChanges);
                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => UIToolkitElements.ProjectAcceptChanges,

                    done: () => GuidesInterface.RequiredButtonClicked,
                    floatingPanelTarget: () => UIToolkitElements.ProjectAcceptChanges,
                    floatingPanelHeader: "Managing Roles (Permissions)",
                    floatingPanelText: "For the role changes to come into effect you need to save them.",
                    floatingPanelNextActionText: "Press 'Save Changes' to continue."
                )
            );

            // Reuses the dropdown captured two steps earlier; if that query found nothing, this
            // step highlights nothing.
            Section.Add(
                new GuideStep(
                    name: "",
                    elementToHighlight: () => _dropdownSelectorControl,

                    done: null,
                    floatingPanelTarget: () => UIToolkitElements.UsersWithAccessList,
                    floatingPanelHeader: "Managing Roles (Permissions)",
                    floatingPanelText: "Leia is now a 'Commentator'. This means that this user has permissions to add simple notes and callouts but cannot modify imported content such as surface meshes."
                )
            );


            // Explanation-only step with no activation, no highlight and no predicate, anchored to
            // the open-sharing button that the next step requires.
            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate: null,

                    done: null,
                    floatingPanelTarget: () => UIToolkitElements.OpenSharingButton,
                    floatingPanelHeader: "Using Public Sharing Links",
                    floatingPanelText: "In addition to direct sharing with a WelveNix user, you can create temporary public sharing links. These links can be shared with anyone, whether through private messaging or by posting on a website or social media.",
                    floatingPanelMoreText: "Clicking on a public sharing link directs users to the WelveNix app, prompting installation if necessary. Upon launching, the link leads directly to the specified space. Users without a WelveNix account will access the space in 'Guest Viewer' mode."
                )
            );


            // The sharing panel is required again here, this time to reach the public link button.
            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate:
                    () =>
                    {
                        GuidesInterface.RequireClick(UIToolkitElements.OpenSharingButton);
                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => UIToolkitElements.OpenSharingButton,

                    done: () => GuidesInterface.RequiredButtonClicked,

                    floatingPanelHeader: "Using Public Sharing Links",

                    floatingPanelNextActionText: "Open the sharing panel again to continue."
                )
            );


            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate:
                    () =>
                    {
                        // The setting is forced on so that creating a link shows a popup, which
                        // this step's predicate counts and the next step reads.
                        SettingsControlBindings.GUIBoundSettings.GUIContent.ShowPopUpPublicLink.Value = true;

                        GuidesInterface.RequireClick(UIToolkitElements.CopyPublicLinkToSpaceButton);
                        // Reset on every activation so the baseline is sampled again whenever the
                        // step is re-entered.
                        _popupCountJustBeforeCreatingLink = -1;

                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => UIToolkitElements.CopyPublicLinkToSpaceButton,

                    done: () =>
                    {
                        // Before the registered click the predicate stays false and the baseline
                        // stays unsampled.
                        if (!GuidesInterface.RequiredButtonClicked)
                            return false;

                        // Counts every popup instance currently alive, not just those created by
                        // this step.
                        int currentPopupCount = PopupFloatingWindow.AllInstances.Count;
                        // The first poll after the click records the baseline. For example, if 2
                        // popups exist on that poll, the baseline becomes 2 and that poll returns
                        // false.
                        if (_popupCountJustBeforeCreatingLink < 0)
                            _popupCountJustBeforeCreatingLink = currentPopupCount;

                        // Continuing the example, the step completes once a poll sees 3 or more
                        // popups.
                        return currentPopupCount > _popupCountJustBeforeCreatingLink;
                    },
                    floatingPanelHeader: "Using Public Sharing Links",
                    floatingPanelText: "Let's create a public sharing link. Note that this step will not yet share the space with anyone.",
                    floatingPanelNextActionText: "Create a sharing link to continue."
                )
            );


            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate:
                    () =>
                    {
                        // Takes the newest popup, treated as the one the link creation opened.
                        // Last throws on an empty list, but the previous step only completes when
                        // at least one popup exists.
                        _popup = PopupFloatingWindow.AllInstances.Last();
                        // The popup's accept button becomes the required click, so the step
                        // completes when the user confirms the popup.
                        GuidesInterface.RequireClick(_popup.AcceptButton);

                        return Task.CompletedTask;
                    },
                    elementToHighlight: () => _popup?.AcceptButton,

                    done: () => GuidesInterface.RequiredButtonClicked,
                    floatingPanelTarget: () => _popup?.ElementInTree,
                    floatingPanelHeader: "Using Public Sharing Links",
                    floatingPanelText: "After creation, sharing links are copied to your clipboard which allows you to paste them anywhere.",
                    floatingPanelMoreText: "By default, sharing links expire a week after creation. This duration can be adjusted in the app settings.",
                    floatingPanelNextActionText: "Press 'Okay' to continue."
                )
            );


            // Activation restores the tutorial space's selection and panels after the popup flow,
            // so the users list shown is for that space.
            Section.Add(
                new GuideStep(
                    name: "",
                    onActivate: async () =>
                    {
                        // Awaited before the panels open, in the same order as the earlier
                        // users-list step.
                        await SelectionAPI.SelectSpaceMeta(Tutorial1Common.Space.MetaData);
                        await UIToolkitInterface.OpenRemoteExplorer();
                        UIToolkitInterface.OpenInspector();
                    },
                    elementToHighlight: () => UIToolkitElements.UsersWithAccessList,

                    done: null,
                    floatingPanelTarget: null,
                    floatingPanelHeader: "Revoking User Accesses",
                    floatingPanelText: "Using public sharing links can grant access to external users, so we recommend using them with caution. Space owners maintain ultimate control and can revoke any user's access through the users list. Note that by default, invited users receive 'Guest' permissions, offering limited access unless upgraded by a space owner or an 'Admin'."
                )
            );


            // Closing step anchored to the guide bar. Its text, including both hyperlinks, is
            // built once when the static constructor runs, not each time the step is shown.
            Section.Add(
                new GuideStep(
                    name: "",

                    done: null,
                    floatingPanelTarget: () => GuidesInterface.GuideBarElement,
                    floatingPanelHeader: "Sharing a Space",
                    floatingPanelText:
                    $"Follow these links to learn more about {SharingLinkDocHyperLink} or about {GeneralSharingDocHyperLink}."
                )
            );
        }
    }
}
