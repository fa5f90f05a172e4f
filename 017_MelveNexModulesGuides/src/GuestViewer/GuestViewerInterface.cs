using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Modules.UIToolkitMelveNex.Components;
using WelveNia;
using WelveNia.Container.Dropdowns;
using WelveNia.InputControls.Buttons;
using WelveNia.NavigationalControls.Sliders;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Modules.GuestViewer
{
    /// <summary>
    /// Public entry point to the guest viewer's help: the help quick-controls panel with its
    /// display size control, the help buttons that start quick guides, the world navigation help
    /// page, the create-account link and the external resources. The elements are found by name
    /// the first time the class is touched, so the UI tree must already be loaded by then.
    /// </summary>
    public static class GuestViewerInterface
    {
        public static readonly DropdownPanel HelpQuickControlsDropdownPanel;
        public static readonly SliderStandard HelpUIDisplaySizeQuickControl;
        public static readonly IconButtonWithLabel HelpQuickControlsAcceptButton;
        public static readonly IconButtonWithLabel HelpQuickControlsCancelButton;
        public static readonly IconButtonWithLabel LiveSessionHelpButton;
        public static readonly IconButtonWithLabel DisplaySettingsHelpButton;
        private static readonly VisualElement WorldNavigationHelpPage;
        private static readonly VisualElement CreateAccountLink;

        /// <summary>
        /// Runs when the guest clicks the create-account link.
        /// </summary>
        public static Action CreateAccountLinkAction;

        private static int _helpPageShownFrame = -1;

        static GuestViewerInterface()
        {
            HelpQuickControlsDropdownPanel = UIToolkitQueries.QueryFirst<DropdownPanel>("help-quick-controls-dropdown-panel");
            HelpUIDisplaySizeQuickControl = UIToolkitQueries.QueryFirst<SliderStandard>(HelpQuickControlsDropdownPanel,
                "help-ui-display-size-quick-control");
            HelpQuickControlsAcceptButton = UIToolkitQueries.QueryFirst<IconButtonWithLabel>(HelpQuickControlsDropdownPanel,
                "help-quick-controls-accept-button");
            HelpQuickControlsCancelButton = UIToolkitQueries.QueryFirst<IconButtonWithLabel>(HelpQuickControlsDropdownPanel,
                "help-quick-controls-cancel-button");
            LiveSessionHelpButton = UIToolkitQueries.QueryFirst<IconButtonWithLabel>("live-session-help-button");
            DisplaySettingsHelpButton = UIToolkitQueries.QueryFirst<IconButtonWithLabel>("display-settings-help-button");
            WorldNavigationHelpPage = UIToolkitQueries.QueryFirst<VisualElement>("world-navigation-help-page");
            CreateAccountLink = UIToolkitQueries.QueryFirst<VisualElement>("guest-viewer-create-account-link");
        }

        /// <summary>
        /// Starts with the help pages hidden and the create-account link wired.
        /// </summary>
        public static void Setup()
        {
            HideHelpPages();
            CreateAccountLink?.RegisterCallback<ClickEvent>(_ => CreateAccountLinkAction?.Invoke());
        }

        public static void ShowWorldNavigationHelpPage()
        {
            if (WorldNavigationHelpPage == null)
                return;
            WorldNavigationHelpPage.style.display = DisplayStyle.Flex;
            _helpPageShownFrame = Time.frameCount;
        }

        /// <summary>
        /// Hides the help pages. A select that ends in the frame a page was shown is the one that
        /// opened it, so the page stays.
        /// </summary>
        public static void HideHelpPages()
        {
            if (WorldNavigationHelpPage == null)
                return;
            if (Time.frameCount == _helpPageShownFrame)
                return;
            WorldNavigationHelpPage.style.display = DisplayStyle.None;
        }

        /// <summary>
        /// Closes the help quick-controls panel when a select ends outside it.
        /// </summary>
        public static void HideDropdownElements()
        {
            if (HelpQuickControlsDropdownPanel == null || HelpQuickControlsDropdownPanel.IsClosed)
                return;

            var picked = GUIHelper.Instance.pickedElement;
            for (var element = picked; element != null; element = element.parent)
            {
                if (element == HelpQuickControlsDropdownPanel)
                    return;
            }

            WelveNixVisualElement.CloseWithoutTransition(HelpQuickControlsDropdownPanel);
        }

        public static void OpenRoadmap() => Application.OpenURL(ExternalPublicLinks.Roadmap);

        public static void OpenDocs() => Application.OpenURL(ExternalPublicLinks.Docs);

        public static void OpenYouTube() => Application.OpenURL(ExternalPublicLinks.YouTube);
    }
}
