/*
 * Defines the opening section of an interactive UI tutorial as static data, built once by the
 * static constructor before the first use of Section. The constructor creates a GuideSection with
 * a title, a description and an async setup delegate, then adds a series of GuideSteps that point
 * at UI elements, show floating-panel text and in some cases wait on a predicate. The element
 * lookups are lambdas, so each element is fetched when the guide runs the delegate, not when the
 * class is initialised. Later steps hold the learner until the remote explorer is open, the load
 * button is visible and a space is loaded, using checks from Tutorial0Common.
 */
using System;
using MelveNex.API.App.Routines;
using MelveNex.API.Selection;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.UI.Settings;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.UI.Guides.Tutorials.T0
{
    internal static class Tutorial0Section0
    {
        /// <summary>
        /// The finished section with all its steps, assigned once in the static constructor and
        /// read-only afterwards.
        /// </summary>
        internal static readonly GuideSection Section;

        /// <summary>
        /// Link object embedded in the first step's text. It must be assigned before that step is
        /// built.
        /// </summary>
        private static readonly HyperLink DocsHyperLink;

        #region CONSTRUCTORS

        /// <summary>
        /// Static constructor: C# runs it once, before the first access to Section. An exception
        /// thrown here surfaces to callers as a TypeInitializationException.
        /// </summary>
        static Tutorial0Section0()
        {
            // The third argument is the section's async setup delegate. It awaits each call in
            // turn, so the GUI is collapsed before the selection is reset, the camera refocuses on
            // the now-empty selection, and all spaces are unloaded last.
            Section = new GuideSection("Navigating the UI",
                "Discover the dynamic and contextual interface of WelveNix that puts the most relevant functionality in quick reach without deep menus and without obscuring the 3D view.",
                async () =>
                {
                    // Collapsing first returns the panels to the collapsed layout that the
                    // following steps describe as the default.
                    await UIToolkitInterface.CollapseGUI();
                    await SelectionAPI.ResetSelection();
                    await CameraActions.FocusSelection(false);
                    // Unloading every space leaves the 3D workspace empty, which the "Let's Load a
                    // Space" step relies on when it says the workspace is currently empty.
                    await UIGuidesCommon.UnloadAllSpaces();
                });

            #region NAVIGATING THE UI SECTION

            // Created before the steps because the interpolated string below is evaluated
            // immediately. If this assignment came later, the field would still be null and the
            // link would interpolate as an empty string.
            DocsHyperLink = new HyperLink(GuidesInterface.GuideFloatingPanelText, "view the full documentation",
                "https://docs.example/WelveNix-Documentation");

            // Welcome step with no predicate, so only the floating-panel text is shown. The ninth
            // argument, a lambda returning the guide bar, is the same delegate position the
            // world-selection and deselection steps fill.
            Section.Add(new GuideStep("Your First Steps in WelveNix",
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Your First Steps in WelveNix",
                floatingPanelText: "Welcome to our interactive introduction to WelveNix. Let's start by exploring the user interface (UI).",
                floatingPanelMoreText: $"Throughout the tutorial, you will be guided through the key UI elements, how to load datasets, and how to navigate and interact with 3D data. Follow the <b>prompts for actions</b>, or click the <B>'Next' button</b> to progress through each step. You can also {DocsHyperLink} in your browser."));

            // The guide bar is passed in the fifth position, the slot later steps use for the
            // element their text is about.
            Section.Add(new GuideStep("The Guide Bar",
                null,
                null,
                null,
                () => GuidesInterface.GuideBarElement,
                null,
                null,
                null,
                null,
                floatingPanelHeader: "The Guide Bar",
                floatingPanelText: "This bar serves to navigate tutorials and workflows.",
                floatingPanelMoreText: "It only appears when such a process is active. The progress bar at the top lets you skip between sections and the red 'X' allows you to exit the tutorial or workflow at any time."));

            // The title string is empty, while the floating-panel header still names the help
            // dropdown.
            Section.Add(new GuideStep("",
                null,
                null,
                null,
                () => UIToolkitElements.HelpDropdownButton,
                null,
                null,
                null,
                null,
                floatingPanelHeader: "The Help Dropdown",
                floatingPanelText: "Find tutorials (including this one), other guides and resources here."));

            // The sixth position takes a lambda that returns an array, here covering the left
            // quickbar, the top panel and the right quickbar together. All three elements are the
            // ones the text calls "always present".
            Section.Add(new GuideStep("Maximizing Visual Space",
                null,
                null,
                null,
                null,
                () => new [] {UIToolkitElements.LeftQB, UIToolkitElements.PrimaryTopPanel, UIToolkitElements.RightQB},
                null,
                null,
                () => GuidesInterface.GuideBarElement,
                floatingPanelHeader: "Maximizing Visual Space",
                floatingPanelText: "The WelveNix UI is designed for consistency across devices and maximization of visual 3D space.",
                floatingPanelMoreText: "The majority of elements are collapsed by default, promoting an uncluttered user experience. After logging in, you will have a view of your <b>3D workspace</b>. UI elements that are always present are the <b>top bar</b>, as well as the so-called <b>quickbars</b> on the left and right."));

            // Single-element step for the top panel. It has no predicate, so it contains no
            // condition tied to app state.
            Section.Add(new GuideStep("The Top Bar",
                null,
                null,
                null,
                () => UIToolkitElements.PrimaryTopPanel,
                null,
                null,
                null,
                null,
                floatingPanelHeader: "The Top Bar",
                floatingPanelText: "This element offers easy access to important insights and several controls.",
                floatingPanelMoreText: "It features your user and network connectivity status, a breadcrumb trail for easy content navigation, and an activity feed that records key processes. Additionally, you can choose your camera mode, adjust real-time collaboration settings, access the external WelveNix documentation, and more. Some of these functions will be further explained with suitable context as you progress through the tutorial."));

            // The left quickbar is passed as the single element and the right quickbar in the
            // array slot. Both bars are referenced because the text covers both of them.
            Section.Add(new GuideStep("The Quickbars",
                null,
                null,
                null,
                () => UIToolkitElements.LeftQB,
                () => new [] {UIToolkitElements.RightQB},
                null,
                null,
                null,
                floatingPanelHeader: "The Quickbars",
                floatingPanelText: "These represent collapsed versions of the <b>explorer</b> and <b>inspector</b>.",
                floatingPanelMoreText: "They offer rapid access to essential functionalities without the need to fully open the panels, preserving your view of the 3D workspace. The <b>arrow buttons</b> at the top of each bar control the opening and collapse of the explorer and inspector respectively."));

            // Both the explorer and inspector steps reuse the quickbar elements, because those
            // panels are collapsed at this point.
            Section.Add(new GuideStep("The Explorer",
                null,
                null,
                null,
                () => UIToolkitElements.LeftQB,
                null,
                null,
                null,
                null,
                floatingPanelHeader: "The Explorer",
                floatingPanelText: "The explorer serves to manage content and is divided into two sections for remotely stored and locally loaded data respectively.",
                floatingPanelMoreText: "Note that you can directly access either section via the respective buttons in the explorer quickbar."));

            // Mirrors the explorer step on the right quickbar.
            Section.Add(new GuideStep("The Inspector",
                null,
                null,
                null,
                () => UIToolkitElements.RightQB,
                null,
                null,
                null,
                null,
                floatingPanelHeader: "The Inspector",
                floatingPanelText: "The inspector provides information and features contextual to your selected content.",
                floatingPanelMoreText: "The most important functionalities of the inspector are also made available in its quickbar for easy access. As we progress through the tutorial, keep an eye on the inspector to see how it adapts according to the selected content."));

            // First step that waits on app state. The predicate is true only when the explorer
            // panel is not closed and Tutorial0Common reports that only the space metadata is
            // selected. Opening the explorer alone therefore does not satisfy it.
            Section.Add(new GuideStep("Let's Load a Space",
                null,
                null,
                null,
                () => UIToolkitElements.OpenProjectsButton,
                null,
                null,
                () => !UIToolkitElements.ExplorerPanel.IsClosed && Tutorial0Common.OnlySpaceMetaIsSelected,
                null,
                floatingPanelHeader: "Let's Load a Space",
                floatingPanelText: "Your 3D workspace is currently empty. Let's load a space containing data.",
                floatingPanelMoreText: "Every user account comes with sample datasets in so-called spaces (explained next). These <b>spaces are stored remotely</b> and can be accessed through the <b>remote explorer</b>. To open the remote explorer, click the cloud icon in the explorer quickbar. Alternatively, you can also access the remote explorer using the arrow button.",
                floatingPanelNextActionText: "Open the remote explorer to continue."));

            // Points at the whole explorer panel, which the previous step's predicate has already
            // required to be open.
            Section.Add(new GuideStep("The Remote Explorer",
                null,
                null,
                null,
                () => UIToolkitElements.ExplorerPanel,
                null,
                null,
                null,
                null,
                floatingPanelHeader: "The Remote Explorer",
                floatingPanelText: "This is the section of the explorer that helps you <b>manage and load remote spaces and data</b> into your local workspace. The example space we aim to load is at the top of the list and is therefore already selected.",
                floatingPanelMoreText: "A so-called 'space' in WelveNix serves as a <b>container for organizing your projects, datasets, 3D models, annotations, and more</b>. In the remote explorer, you'll see a list of spaces you have access to remotely or have made available offline, along with basic information for each space. If you're using a paid license, you can also create new spaces by clicking a respective button that will be shown at the bottom of the remote explorer."));

            // Targets the quickbar button for the load-space panel. The predicate becomes true
            // once LoadSpaceButton is visible, which is exactly the element the next step points
            // to.
            Section.Add(new GuideStep("Using the Quickbar to Load a Space",
                null,
                null,
                null,
                () => UIToolkitInterface.QuickBarButton(UIToolkitElements.LoadSpaceQuickbarPanel),
                null,
                null,
                () => UIToolkitElements.LoadSpaceButton.IsVisible(),
                null,
                floatingPanelHeader: "Using the Quickbar to Load a Space",
                floatingPanelText: "The inspector quickbar offers rapid access to functions related to the selected content. For our current selection, it allows us to quickly load the remote space.",
                floatingPanelMoreText: null,
                floatingPanelNextActionText: "Expand the quickbar section to continue."));

            // Carries only the action prompt and no header or body text. It completes when
            // Tutorial0Common reports the space as loaded.
            Section.Add(new GuideStep("Loading a Space",
                null,
                null,
                null,
                () => UIToolkitElements.LoadSpaceButton,
                null,
                null,
                () => Tutorial0Common.SpaceIsLoaded,
                null,
                floatingPanelNextActionText: "Load the space to continue."));

            // The fourth position receives a method group rather than a lambda, here the silent
            // zoom-to-first-view action. The "Selecting in 3D" step fills the same slot with
            // CollapseGUI.
            Section.Add(new GuideStep("The Activity Feed",
                null,
                null,
                UIActions.UIActionsViewBlocks.SilentZoomToFirstView,
                () => UIToolkitElements.LogWindow,
                null,
                null,
                null,
                null,
                floatingPanelHeader: "The Activity Feed",
                floatingPanelText: "The activity feed in the top bar notifies you about the successful loading of space.",
                floatingPanelMoreText: "Note that this feed logs different types of important processes as well as changes made by users. It can be expanded to view the chronological order of such activities."));

            #endregion
        }
        #endregion
    }
}
