/*
 * Checks how the mod a WelveNixVisualElement reads from UXML decides whether HideControl and
 * ShowControl leave it visible, displayed or enabled. The mods come from AppConfig.Mods[0], a
 * static that the constructor sets for each test and Dispose restores. The tests add or remove
 * Geomodelling with bit operations and then call ShowControl again, because the element's state
 * changes only when these calls are made.
 */
using System;
using MelveNex.Core.Data;
using UnityEngine.UIElements;
using WelveNia;
using WelveNia.InputControls.Buttons;
using Xunit;

namespace MelveNex.Tests.UI
{
    /// <summary>
    /// The mod flag a WelveNixVisualElement reads from UXML (welveNix-mod, control-hide-mode) against the
    /// licence's mods, AppConfig.AppliedMods. Each test starts from a licence without Geomodelling and restores
    /// the licence after.
    /// </summary>
    public sealed class ModFlagTests : IDisposable
    {
        /// <summary>
        /// The licence mods found before the test, which Dispose puts back.
        /// </summary>
        private readonly WelveNixMods _savedMods;

        public ModFlagTests()
        {
            _ = TestData.Folder;
            _savedMods = AppConfig.Mods[0];
            // A licence holding only DesktopPlatform, so Geomodelling starts out missing.
            AppConfig.Mods[0] = WelveNixMods.DesktopPlatform;
        }

        public void Dispose() => AppConfig.Mods[0] = _savedMods;

        [Fact]
        public void HiddenControlsComeBackOnlyWhenTheLicenceHoldsTheirMod()
        {
            // Two elements that need Geomodelling: one with the default hide mode and one with
            // FlexHide.
            var tree = Uxml.Clone(
                "<WelveNia.WelveNixVisualElement name=\"hide\" welveNix-mod=\"Geomodelling\" />" +
                "<WelveNia.WelveNixVisualElement name=\"flex\" welveNix-mod=\"Geomodelling\" control-hide-mode=\"FlexHide\" />");
            var hide = tree.Q<WelveNixVisualElement>("hide");
            var flex = tree.Q<WelveNixVisualElement>("flex");
            hide.HideControl();
            flex.HideControl();

            hide.ShowControl(true);
            flex.ShowControl(true);
            // With the mod missing, ShowControl(true) leaves both hidden: the default mode through
            // visibility and FlexHide through display.
            Assert.Equal(Visibility.Hidden, hide.resolvedStyle.visibility);
            Assert.Equal(DisplayStyle.None, flex.resolvedStyle.display);

            // OR adds Geomodelling to the licence, so ShowControl must now reveal both elements.
            AppConfig.Mods[0] |= WelveNixMods.Geomodelling;
            hide.ShowControl();
            flex.ShowControl();
            Assert.Equal(Visibility.Visible, hide.resolvedStyle.visibility);
            Assert.Equal(DisplayStyle.Flex, flex.resolvedStyle.display);
        }

        [Fact]
        public void DeactivateDisablesTheControlAndItsButtonsWithTheLicenceTooltip()
        {
            var tool = Uxml.Build<WelveNixVisualElement>(
                "<WelveNia.WelveNixVisualElement welveNix-mod=\"Geomodelling\" control-hide-mode=\"Deactivate\">" +
                "<WelveNia.InputControls.Buttons.IconButtonWithLabel /></WelveNia.WelveNixVisualElement>");
            var button = tool.Q<IconButtonWithLabel>();
            // The tooltip set here is kept and restored when the control is shown again.
            tool.SetTooltip("Build a model");

            // Deactivate disables the element instead of hiding it. It also puts the licence text
            // into the tooltip and stops the inner button from taking pointer input.
            tool.HideControl();
            Assert.False(tool.enabledSelf);
            Assert.Contains("Feature disabled for your current license", tool.tooltip);
            Assert.Equal(PickingMode.Ignore, button.Button.pickingMode);

            AppConfig.Mods[0] |= WelveNixMods.Geomodelling;
            tool.ShowControl();
            Assert.True(tool.enabledSelf);
            Assert.Equal("Build a model", tool.tooltip);
            Assert.Equal(PickingMode.Position, button.Button.pickingMode);
        }

        [Fact]
        public void ANegativeModShowsTheControlOnlyWithoutThatMod()
        {
            var offer = Uxml.Build<WelveNixVisualElement>(
                "<WelveNia.WelveNixVisualElement welveNix-mod=\"!Geomodelling\" control-hide-mode=\"FlexHide\" />");
            // The leading ! is turned into ApplyNegativeMod, which leaves Geomodelling as the mod.
            Assert.Equal(WelveNixMods.Geomodelling, offer.WelveNixMods);
            Assert.True(offer.ApplyNegativeMod);
            offer.HideControl();

            AppConfig.Mods[0] |= WelveNixMods.Geomodelling;
            // Holding the mod keeps a negative-mod control hidden.
            offer.ShowControl(true);
            Assert.Equal(DisplayStyle.None, offer.resolvedStyle.display);

            // AND with the complement removes Geomodelling again, so the control can show.
            AppConfig.Mods[0] &= ~WelveNixMods.Geomodelling;
            offer.ShowControl();
            Assert.Equal(DisplayStyle.Flex, offer.resolvedStyle.display);
        }

        [Fact]
        public void AnUnknownModNameReadsAsAlwaysOff()
        {
            var element = Uxml.Build<WelveNixVisualElement>(
                "<WelveNia.WelveNixVisualElement welveNix-mod=\"NoSuchMod\" />");

            // A name that matches no mod becomes AlwaysOff and does not set the negative flag.
            Assert.Equal(WelveNixMods.AlwaysOff, element.WelveNixMods);
            Assert.False(element.ApplyNegativeMod);
        }
    }
}
