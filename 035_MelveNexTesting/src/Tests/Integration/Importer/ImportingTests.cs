/*
 * Drives a UI-level scenario against the ImportingDatasets test space with the Basic0 account. It
 * starts the app in the full test state and logs in, then removes every data entry from the
 * selected space's metadata, resets its extent and saves. It then loads the space and records
 * screenshot checks into a TestReport. The report sits in a static field so the panel helper can
 * add its own screenshot check to the same report, so TestImportingObj must create the report
 * before that helper runs.
 */
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.Content;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Testing.Helpers;
using MelveNex.Testing.MetaData;
using MelveNex.Testing.Reporting;
using MelveNex.Testing.TestActions;
using UnityEngine;
using MelveNex.UI.Callbacks.Screen.Static.Inspector;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.UI.UIActions;
using MelveNex.API.App.Routines;
using static MelveNex.Testing.TestActions.TestActionsInterface;
using MelveNex.UI.Callbacks.Screen.Static.Windows.Importers;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Testing.Tests.Integration.Importer
{
    /// <summary>
    /// Tests for the obj importer
    /// </summary>
    public static class ImportingTests
    {
        /// <summary>
        /// Shared by the test and its helper and replaced at the start of each run, so two runs
        /// must not overlap.
        /// </summary>
        static TestReport Report;
        private static WelveNixTestAccount TestAccount => WelveNixTestAccounts.Basic0;
        private static WelveNixTestSpace TestSpace => WelveNixTestSpaces.ImportingDatasets;

        public static async Task TestImportingObj()
        {
            Report = new TestReport();
            Report.LoadAccepted("ImportingTest");
            await StandardAppStates.Apply(StandardAppStartState.FullTestStart);
            string fullName = "TestImportingObj";
            Report.InsertText("Starting: " + fullName);
            await TA_Login(TestAccount);
            Report.InsertText("Logged in");
            {
                await TA_SelectAvailableSpace(TestSpace);
                // Read after TA_SelectAvailableSpace so that it holds the metadata of the space
                // just selected.
                SpaceMetaData selectedMedata = GlobalSelector.SelectedSpaceMeta;
                // ToList copies the addresses first, so the deletions do not change the sequence
                // being walked.
                selectedMedata.Addresses.DataAddresses.ToList().ForEach(s =>
                    GUIInspectorRemoteSpaceMeta.DeleteAvailableData(selectedMedata, s));
                Projects.SetExtentToDefault(selectedMedata);
            }
            // Saves the emptied metadata before the space is loaded.
            await GUIInspectorRemoteSpaceMeta.OnSaveProject();

            // open project
            MelveNexSpace space = await TA_LoadSpace(TestSpace);
            Report.InsertText("Loaded project");

            CameraActions.FocusSelection(true);
            await Report.InsertScreenshotCheck("Loaded project");

            await Report.InsertScreenshotCheck("Imported data");


            await Task.Delay(2000);

            await UIActionsInterface.UnloadSpace(space);

            await Task.Delay(2000);

            Report.InsertText("Finished: " + fullName);
            await Report.Write();

            // Checked after Write so that the path in the message points at a written report; a
            // failed check is only logged and the task still completes normally.
            if (!Report.AllChecksPassed())
            {
                Debug.LogError("At least one check failed. See " + Report.LocalReportFilePath);
            }
        }

        private static async Task OpenImportObjPanel()
        {
            await Task.Delay(1000);
            InputSimulation.ClickButton(UIToolkitElementsQueries.UIToolkitElements.LocalDataTabButton);
            await Task.Delay(1000);
            InputSimulation.ClickButton(UIToolkitElementsQueries.UIToolkitElements.ExplorerDataImporter.Button);
            await Task.Delay(1000);
            await Report.InsertScreenshotCheck("Open Importing Panel");
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.ExpandRightObj);
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.ObjPathExpandDown);
        }
    }
}
