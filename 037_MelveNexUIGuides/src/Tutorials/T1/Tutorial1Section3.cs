/*
 * Defines the tutorial section on live collaboration and on deleting a space, built once in a
 * static constructor into one static GuideSection. Starting the section first reloads the tutorial
 * space with fresh data and then sets the shared state checks. Some steps point their panel at the
 * guide bar, and others highlight a UI element. Several carry a done condition: a required click
 * on the collaboration menu button, the auto-join toggle being on, the multiplayer connection
 * being Active, or only the space metadata being selected in the remote explorer. The steps are
 * added one after another in the constructor.
 */
using System;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Routines;
using MelveNex.UI.Guides;
using MelveNex.UI.UIActions;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Guides.Tutorials.T1
{
    /// <summary>
    /// Internal and static: the section is reachable only within this assembly and has no
    /// instances.
    /// </summary>
    internal static class Tutorial1Section3
    {
        /// <summary>
        /// Assigned once in the static constructor and filled with its steps in that same
        /// constructor, so code outside the class sees the complete list.
        /// </summary>
        internal static readonly GuideSection Section;

        /// <summary>
        /// Link to the live session docs, embedded in the panel text of the summary step near the
        /// end.
        /// </summary>
        private static readonly HyperLink LiveSessionDocHyperLink;

        /// <summary>
        /// Every step is created here, and the order of the Add calls sets the step order.
        /// </summary>
        static Tutorial1Section3()
        {
            // The reload is awaited before the state checks are set, so the checks are set only
            // after it finishes.
            Section = new GuideSection("Collaborative Live Sessions", description: "", onBegin: async () =>
            {
                await Tutorial1Common.ReloadSpace(forceReloadData: true);
                Tutorial1Common.SetCommonStateChecksForSectionsAfterFirst();
            });

            // This must be created before the summary step below. That step's interpolated string
            // calls the link's ToString while the constructor runs, which fixes the text at that
            // moment. If it were created later, the field would still be null and nothing would
            // appear in its place.
            LiveSessionDocHyperLink =
                new HyperLink(GuidesInterface.GuideFloatingPanelText, "here", "https://docs.example/live-session");

            // 0 - Title card
            Section.Add(new GuideStep(
                name: "",
                floatingPanelTarget: () => { return GuidesInterface.GuideBarElement; },
                floatingPanelHeader: "Collaborative Live Sessions",
                floatingPanelText:
                "WelveNix facilitates real-time communication and collaboration through online live sessions. Let's briefly explore these features next."
            ));

            // 1 - Explain live sessions
            Section.Add(new GuideStep(
                name: "",
                floatingPanelTarget: () => { return GuidesInterface.GuideBarElement; },
                floatingPanelHeader: "Collaborative Live Sessions",
                floatingPanelText:
                "Sharing a space enables collaboration by design, with live sessions starting automatically once a space is loaded. " +
                "\n\nThese sessions allow users to see each other's avatars moving and interacting with data in real-time, which is further enhanced by integrated voice chat communication.",
                floatingPanelMoreText:
                $"Live sessions are active by default. Should this feature be deactivated, users will still see each other's modifications when working concurrently " +
                $"in the same space, albeit with a slight delay and without the representation of avatars or the ability to voice chat."
            ));

            // 2 - Open live session panel
            Section.Add(new GuideStep(
                name: "",
                onActivate: () =>
                {
                    // Sets the collaboration menu button as the required click; the step's done
                    // condition then reads RequiredButtonClicked from the guides interface.
                    GuidesInterface.RequireClick(UIToolkitElements.CollabMenuButton);
                    // Nothing is awaited here, so a completed task is returned to match the
                    // asynchronous activation signature.
                    return Task.CompletedTask;
                },
                elementToHighlight: () => UIToolkitElements.CollabMenuButton,
                done: () => GuidesInterface.RequiredButtonClicked,
                floatingPanelHeader: "Live Session Panel",
                floatingPanelText: $"Let's have a look at the live session controls.",
                floatingPanelNextActionText: "Open the live session panel to continue."
            ));

            // 3 - Live session auto join
            Section.Add(new GuideStep(
                name: "",
                elementToHighlight: () => UIToolkitElements.AutomaticCollabToggle,
                floatingPanelHeader: "Live Session Toggle",
                floatingPanelText: "Live sessions are enabled by default, but can be deactivated if preferred. For now, ensure this feature is active.",
                floatingPanelMoreText: "WelveNix was designed with live sessions in mind, so we recommend keeping this feature on. Remember that " +
                                           "if live sessions are deactivated, users will still see each other's updates when working in the same space at the same time, albeit with a slight delay " +
                                           "and without avatars or voice chat."
            ));
            
            // Repeats the previous step's text with a done condition on the toggle's current
            // value, so it is met whenever auto-join is on, including when it was already on. The
            // stage labels count this step and the one before it as a single stage.
            Section.Add(new GuideStep(
                name: "",
                elementToHighlight: () => UIToolkitElements.AutomaticCollabToggle,
                done: () => UIToolkitElements.AutomaticCollabToggle.Toggle.value,
                floatingPanelHeader: "Live Session Toggle",
                floatingPanelText: "Live sessions are enabled by default, but can be deactivated if preferred. For now, ensure this feature is active.",
                floatingPanelNextActionText: $"Activate auto-joining live sessions."
            ));
            
            // 4 - Session status
            Section.Add(new GuideStep(
                name: "",
                elementToHighlight: () => UIToolkitElements.CollabStatusText,
                floatingPanelHeader: "Live Session Status",
                floatingPanelText: "This indicator shows your live session connectivity status and shows whether the session is peer-to-peer or hosted by a dedicated remote server.",
                floatingPanelMoreText: null
            ));
            
            // Same text as the previous status step, with a done condition that compares the
            // multiplayer connection status to Active on each check; any other status leaves it
            // unmet. The stage labels count both status steps as one stage.
            Section.Add(new GuideStep(
                name: "",
                elementToHighlight: () => UIToolkitElements.CollabStatusText,
                floatingPanelHeader: "Live Session Status",
                floatingPanelText: "This indicator shows your live session connectivity status and shows whether the session is peer-to-peer or hosted by a dedicated remote server.",
                floatingPanelNextActionText: $"Wait for the live session to start.",
                done: () => MultiplayerAPI.ConnectionStatus == MultiplayerConnectionStatus.Active,
                floatingPanelMoreText: null
            ));
            
            // 5 - Connected users list
            Section.Add(new GuideStep(
                name: "",
                elementToHighlight: () => UIToolkitElements.ConnectedUsersPanel,
                floatingPanelHeader: "Connected Users",
                floatingPanelText: 
                "This section lists all participants in the live session, including you. Additionally, you will see the avatars of other users within the 3D workspace.",
                floatingPanelMoreText:
                $"Avatars are uniquely represented to indicate each user's device type. Furthermore, avatars are color-coded to align with the corresponding names in the participant list."
            ));
            
            // 6 - Audio Input/Output
            Section.Add(new GuideStep(
                name: "",
                elementToHighlight: () => UIToolkitElements.MicrophoneEnabled,
                floatingPanelHeader: "Voice Chat",
                floatingPanelText: 
                "Voice chat enhances live sessions, but your microphone starts off disabled. Activate it so others can hear you.",
                floatingPanelMoreText:
                $"WelveNix defaults to your system's primary audio input and output devices. Remember to grant microphone access as required by your device or platform."
            ));
            
            // 7 - Audio Output
            Section.Add(new GuideStep(
                name: "",
                elementToHighlight: () => UIToolkitElements.SpeakerEnabled,
                floatingPanelHeader: "Voice Chat",
                floatingPanelText: 
                "Audio output in live sessions is active by default but can be turned off whenever necessary.",
                floatingPanelMoreText: null
            ));
            
            
            // 8 - All done card
            Section.Add(new GuideStep(
                name: "",
                floatingPanelTarget: () => { return GuidesInterface.GuideBarElement; },
                floatingPanelHeader: "Live Sessions",
                floatingPanelText: "You have now learned the essentials about live session in WelveNix. " +
                                     "If you want to properly test this feature, we suggest sharing your tutorial space with another use and meet them here. Remember, public " + 
                                     "sharing links enable you to even invite guests without a WelveNix user account." +$"\n\nFollow {LiveSessionDocHyperLink} to learn more about live sessions."
            ));
            
            // 9 - Deleting a space intro
            Section.Add(new GuideStep(
                name: "",
                floatingPanelTarget: () => { return GuidesInterface.GuideBarElement; },
                floatingPanelHeader: "Deleting a Space",
                floatingPanelText: "Don't want to keep your tutorial space? Let's briefly have a look at how to delete spaces."
            ));
            
            
            // 10
            Section.Add(new GuideStep(
                name: "",
                onActivate: async () =>
                {
                    // The remote explorer is opened on activation so that the list holding the
                    // tutorial space entry is shown before the highlight is taken.
                    await UIToolkitInterface.OpenRemoteExplorer();
                },
                elementToHighlight: () =>
                {
                    // The null-conditional operator yields null instead of throwing when no
                    // available space is found.
                    return Tutorial1Common.AvailableSpace?.Element;
                },
                done: () => Tutorial1Common.OnlySpaceMetaIsSelected,
                floatingPanelHeader: "Deleting a Space",
                floatingPanelText: "In the remote explorer list, select the space you want to delete.",
                floatingPanelNextActionText: "Select your new tutorial space.",
                floatingPanelMoreText: null
            ));
            
            // 11 - Deleting
            Section.Add(new GuideStep(
                "Deleting a Space",
                elementToHighlight: () =>
                {
                    // Unlike the other steps, this one passes a name as its first argument. It has
                    // no done condition, and its text says the tutorial can be finished without
                    // deleting the space.
                    return UIToolkitElements.DeleteExplorerButton;
                },
                floatingPanelHeader: "Deleting a Space",
                floatingPanelText: 
                "With a space selected, deletion is straightforward using the respective button within the remote explorer. If you're not the space owner, deleting will revoke your access to the space instead.\n\n" +
                "Note: You can continue and finish this tutorial without deleting your tutorial space.",
                floatingPanelMoreText: "Specific data files within a space can be removed through the 'Available Data' section found in the space's metadata panel."
            ));
        }
    }
}
