/*
 * Drives the settings panel through every color theme and background combination and a set of
 * floor options. After each change it checks both the value held by Scenery and a screenshot,
 * recording them in a TestReport named JalnelioDemoTests. TestAll owns setup, the report and
 * cleanup, and hands the report down. The theme test runs color and background first and floors
 * second, and the floor cases build on the state left by earlier steps. Each case sets dropdowns
 * directly, yields so the change can apply, then records its checks.
 */
using System.Threading.Tasks;
using MelveNex.API.App.Routines.Settings;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.Settings;
using MelveNex.Testing.Helpers;
using MelveNex.Testing.Reporting;
using UnityEngine;
using MelveNex.Testing.Tests.Integration.Settings;
using MelveNex.API.App.Routines;

namespace MelveNex.Testing.Tests.Integration.Settings
{
/// <summary>
/// Tests for general app settings
/// </summary>
public static class ScenerySettingsTests
{
    
    /// <summary>
    /// If any step throws, the remaining lines, including Write and the FullTestEnd cleanup, do not
    /// run.
    /// </summary>
    public static async Task TestAll()
    {
        //Setup
        await StandardAppStates.Apply(StandardAppStartState.FullTestStart);
        // Set before the first setting changes so it applies to every change in this run; the
        // value is not reset at the end.
        SettingsApplication.IntervalTimeForLoggingAppliedSettings = 0;

        TestReport report = new();
        // Ties this report to its accepted set before any check is inserted.
        report.LoadAccepted("JalnelioDemoTests");
        
        //Open settings panel. By default, it is open on the display tab
        await InputSimulation.Activate(UIToolkitElements.SettingsButton,1000);

        #region Display

        report.InsertSection("Display settings");
        // Selecting the tab explicitly keeps the screenshot below independent of which tab the
        // panel currently shows.
        await InputSimulation.Activate(UIToolkitElements.SettingsDisplayTab,1000);
        await report.InsertScreenshotCheck("settings-display");
        
        #region Theme
        await TestDisplayThemeSettings(report);

        #endregion
        




        #endregion

        // Write runs before AllChecksPassed, so the report file exists when the error message
        // names its path.
        await report.Write();
        
        if (!report.AllChecksPassed())
        {
            Debug.LogError("At least one check failed. See "+report.LocalReportFilePath);
        }
        
        //Cleanup
        await StandardAppStates.Apply(StandardAppEndState.FullTestEnd);
    }


    /// <summary>
    /// Color and background run before floor; the floor cases start from the Light theme and
    /// SkyboxMountains background this leaves, though they set the background again.
    /// </summary>
    private static async Task TestDisplayThemeSettings(TestReport report)
    {
        report.InsertSubsection("Display > Theme");
        // Expands the Theme section so its dropdowns are shown in the screenshot that follows.
        await InputSimulation.Activate(UIToolkitElements.SettingsDisplayThemeExpandRight,1000);
        await report.InsertScreenshotCheck("settings-display-theme");

        await TestDisplayThemeColorAndBackgroundSettings(report);
        await TestDisplayThemeFloorSettings(report);

    }


    /// <summary>
    /// Covers two themes times three backgrounds, six cases, each setting both dropdowns so it
    /// states its full combination rather than relying on the case before.
    /// </summary>
    private static async Task TestDisplayThemeColorAndBackgroundSettings(TestReport report)
    {
        report.InsertSubsubsection("Display > Theme > Color Theme and Background");

        #region Dark Solid Background

        report.InsertText("**Dark Solid Background**");
        UIToolkitElements.SettingsColorThemeDropdown
            .SetSelectedItem(ColorTheme.Dark);
        UIToolkitElements.SettingsBackgroundDropdown
            .SetSelectedItem(CameraBackground.Simple);
        // Yielding gives the dropdown changes a chance to be applied before Scenery is read and
        // the screenshot taken.
        await Task.Yield();
        await Task.Yield(); //Additional frame needed for the screenshot to take effect
        // Compares the Scenery value with the option chosen, checking the applied setting
        // separately from the screenshot.
        report.InsertValueCheck(Scenery.ColorTheme,ColorTheme.Dark);
        report.InsertValueCheck(Scenery.CameraBackground,CameraBackground.Simple);
        await report.InsertScreenshotCheck("settings-display-theme-dark-solid-background");
        
        #endregion
        #region Light Solid Background
        report.InsertText("**Light Solid Background**");
        UIToolkitElements.SettingsColorThemeDropdown
            .SetSelectedItem(ColorTheme.Light);
        UIToolkitElements.SettingsBackgroundDropdown
            .SetSelectedItem(CameraBackground.Simple);
        // This and every later case in this method use a single yield; only the first case has the
        // extra frame.
        await Task.Yield();
        report.InsertValueCheck(Scenery.ColorTheme,ColorTheme.Light);
        report.InsertValueCheck(Scenery.CameraBackground,CameraBackground.Simple);
        await report.InsertScreenshotCheck("settings-display-theme-light-solid-background");
        #endregion
        #region Dark Skybox Background
        report.InsertText("**Dark Skybox Background**");
        UIToolkitElements.SettingsColorThemeDropdown
            .SetSelectedItem(ColorTheme.Dark);
        UIToolkitElements.SettingsBackgroundDropdown
            .SetSelectedItem(CameraBackground.Skybox);
        await Task.Yield();
        report.InsertValueCheck(Scenery.ColorTheme,ColorTheme.Dark);
        report.InsertValueCheck(Scenery.CameraBackground,CameraBackground.Skybox);
        await report.InsertScreenshotCheck("settings-display-theme-dark-skybox-background");
        #endregion
        #region Light Skybox Background
        report.InsertText("**Light Skybox Background**");
        UIToolkitElements.SettingsColorThemeDropdown
            .SetSelectedItem(ColorTheme.Light);
        UIToolkitElements.SettingsBackgroundDropdown
            .SetSelectedItem(CameraBackground.Skybox);
        await Task.Yield();
        report.InsertValueCheck(Scenery.ColorTheme,ColorTheme.Light);
        report.InsertValueCheck(Scenery.CameraBackground,CameraBackground.Skybox);
        await report.InsertScreenshotCheck("settings-display-theme-light-skybox-background");
        #endregion
        #region Dark Skybox+Mountains Background
        report.InsertText("**Dark Skybox+Mountains Background**");
        UIToolkitElements.SettingsColorThemeDropdown
            .SetSelectedItem(ColorTheme.Dark);
        UIToolkitElements.SettingsBackgroundDropdown
            .SetSelectedItem(CameraBackground.SkyboxMountains);
        await Task.Yield();
        report.InsertValueCheck(Scenery.ColorTheme,ColorTheme.Dark);
        report.InsertValueCheck(Scenery.CameraBackground,CameraBackground.SkyboxMountains);
        await report.InsertScreenshotCheck("settings-display-theme-dark-skybox+mountains-background");
        #endregion
        #region Light Skybox+Mountains Background
        report.InsertText("**Light Skybox+Mountains Background**");
        UIToolkitElements.SettingsColorThemeDropdown
            .SetSelectedItem(ColorTheme.Light);
        // Ends with Light and SkyboxMountains, the state the floor tests start from.
        UIToolkitElements.SettingsBackgroundDropdown
            .SetSelectedItem(CameraBackground.SkyboxMountains);
        await Task.Yield();
        report.InsertValueCheck(Scenery.ColorTheme,ColorTheme.Light);
        report.InsertValueCheck(Scenery.CameraBackground,CameraBackground.SkyboxMountains);
        await report.InsertScreenshotCheck("settings-display-theme-light-skybox+mountains-background");
        #endregion


    }


    
    /// <summary>
    /// Forces the SkyboxMountains background so all floor screenshots share it, then runs four
    /// floors under Dark and three under Light; NoFloor is only checked with Dark.
    /// </summary>
    private static async Task TestDisplayThemeFloorSettings(TestReport report)
    {
        #region Dark Skybox+Mountains Background
        // No yield follows here; the change is applied together with the first floor case's yield.
        UIToolkitElements.SettingsBackgroundDropdown
            .SetSelectedItem(CameraBackground.SkyboxMountains);
        #endregion

        report.InsertSubsubsection("Display > Theme > Floor");

        #region No Floor Dark
        // The theme stays Dark for the next four cases, since only the floor dropdown changes
        // between them.
        UIToolkitElements.SettingsColorThemeDropdown
            .SetSelectedItem(ColorTheme.Dark);
        
        report.InsertText("**No floor**");
        UIToolkitElements.SettingsFloorDropdown
            .SetSelectedItem(Floor.NoFloor);
        await Task.Yield();
        // Only Floor is value-checked in these cases; theme and background are covered by the
        // screenshot alone.
        report.InsertValueCheck(Scenery.Floor,Floor.NoFloor);
        await report.InsertScreenshotCheck("settings-display-theme-dark-no-floor");
        #endregion
        #region Grid Lines Transparent Floor Dark
        report.InsertText("**Grid lines transparent floor (Dark)**");
        UIToolkitElements.SettingsFloorDropdown
            .SetSelectedItem(Floor.GridLinesTransparent);
        await Task.Yield();
        report.InsertValueCheck(Scenery.Floor,Floor.GridLinesTransparent);
        await report.InsertScreenshotCheck("settings-display-theme-dark-gridLinesTransparent-floor");
        #endregion
        #region Gridlines Floor Dark
        report.InsertText("**Grid lines floor (Dark)**");
        UIToolkitElements.SettingsFloorDropdown
            .SetSelectedItem(Floor.GridLines);
        // GridLines and Checkered wait two yields, the other floors one, before the checks.
        await Task.Yield();
        await Task.Yield();
        report.InsertValueCheck(Scenery.Floor,Floor.GridLines);
        await report.InsertScreenshotCheck("settings-display-theme-dark-gridLines-floor");
        #endregion
        #region Checkered Floor Dark
        report.InsertText("**Checkered floor (Dark)**");
        UIToolkitElements.SettingsFloorDropdown
            .SetSelectedItem(Floor.Checkered);
        await Task.Yield();
        await Task.Yield();
        report.InsertValueCheck(Scenery.Floor,Floor.Checkered);
        await report.InsertScreenshotCheck("settings-display-theme-dark-checkered-floor");
        #endregion
        


        #region Grid Lines Transparent Floor Light
        // Switching to Light here means the next case changes theme and floor in one step, coming
        // from Checkered under Dark.
        UIToolkitElements.SettingsColorThemeDropdown
            .SetSelectedItem(ColorTheme.Light);
        report.InsertText("**Grid lines transparent floor (Light)**");
        UIToolkitElements.SettingsFloorDropdown
            .SetSelectedItem(Floor.GridLinesTransparent);
        await Task.Yield();
        // As in the Dark run, only Floor is checked, not the Light theme just set.
        report.InsertValueCheck(Scenery.Floor,Floor.GridLinesTransparent);
        await report.InsertScreenshotCheck("settings-display-theme-light-gridLinesTransparent-floor");
        #endregion
        #region Gridlines Floor Light
        report.InsertText("**Grid lines floor (Light)**");
        UIToolkitElements.SettingsFloorDropdown
            .SetSelectedItem(Floor.GridLines);
        await Task.Yield();
        await Task.Yield();
        report.InsertValueCheck(Scenery.Floor,Floor.GridLines);
        await report.InsertScreenshotCheck("settings-display-theme-light-gridLines-floor");
        #endregion
        #region Checkered Floor Light
        report.InsertText("**Checkered floor (Light)**");
        UIToolkitElements.SettingsFloorDropdown
            .SetSelectedItem(Floor.Checkered);
        await Task.Yield();
        await Task.Yield();
        report.InsertValueCheck(Scenery.Floor,Floor.Checkered);
        await report.InsertScreenshotCheck("settings-display-theme-light-checkered-floor");
        #endregion
        
        
        
        
        
    }
    




}
}
