/*
 * Runs the OBJ import end to end through the UI: fresh app state, login, select the test space and
 * clear its existing data, and load it. It then opens the importer panel and fills the fields with
 * a sample OBJ and its texture from the configured input folder. Finally it presses import, goes
 * to the selection and screenshots the result. Every step awaits the previous one, and the helpers
 * write into the static _report, so TestImportingObj must create it before calling them.
 */
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using UnityEngine;
using UnityEngine.UIElements;
using MelveNex.UI.Callbacks.Screen.Static.Inspector;
using MelveNex.Core.GlobalAppState;
using MelveNex.API.Content;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Testing.Helpers;
using MelveNex.Testing.MetaData;
using MelveNex.Testing.Reporting;
using static MelveNex.Testing.TestActions.TestActionsInterface;
using WelveNia.InputControls.Advanced;
using MelveNex.UI.Callbacks.Screen.Static.Windows.Importers;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Testing.Tests.Integration.Importer
{
    /// <summary>
    /// Tests for the obj importer
    /// </summary>
    public static class ImportingTests2
    {
        static WelveNixTest _report;
        private static WelveNixTestAccount TestAccount => WelveNixTestAccounts.Basic0;
        private static WelveNixTestSpace TestSpace => WelveNixTestSpaces.ImportingDatasets;
        public static async Task TestImportingObj()
        {
            _report = new WelveNixTest("ImportingTest");
            await _report.InsertValueCheck(6, "foo");
            await StandardAppStates.Apply(StandardAppStartState.FullTestStart);
            await TA_Login(TestAccount);

            await TA_SelectAvailableSpace(TestSpace);
            // Must follow TA_SelectAvailableSpace, because DeleteExistingData works on whatever
            // space GlobalSelector holds at that moment.
            await DeleteExistingData();

            await TA_LoadSpace(TestSpace);
            await _report.InsertScreenshotCheck("Loaded project");

            await OpenImportObjPanel();

            await FillImportFields("Test Data");

            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.ImportDataButton);

            await TA_GoToSelection();

            await _report.InsertScreenshotCheck("Imported data");

            await _report.Finalize(true);
        }


        private static async Task DeleteExistingData()
        {
            SpaceMetaData selectedMeta = GlobalSelector.SelectedSpaceMeta;
            // ToList copies the addresses so deleting entries does not alter the sequence being
            // iterated; the save afterwards persists the emptied metadata.
            selectedMeta.Addresses.DataAddresses.ToList().ForEach(s =>
                GUIInspectorRemoteSpaceMeta.DeleteAvailableData(selectedMeta, s));
            Projects.SetExtentToDefault(selectedMeta);
            await GUIInspectorRemoteSpaceMeta.OnSaveProject();
        }

        /// <summary>
        /// Leaves the explorer panel as it found it: it is opened only when closed on entry and
        /// closed again at the end, so an already open panel stays open.
        /// </summary>
        private static async Task OpenImportObjPanel()
        {
            bool explorerPanelClosedOnEntry = UIToolkitElementsQueries.UIToolkitElements.ExplorerPanel.IsClosed;
            if (explorerPanelClosedOnEntry)
            {
                await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.OpenExplorerButton);
            }
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.LocalDataTabButton);
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.ExplorerDataImporter);
            await _report.InsertScreenshotCheck("Open Importing Panel");
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.ExpandRightObj);
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.ObjPathExpandDown);
            if (explorerPanelClosedOnEntry)
            {
                await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.CloseExplorerButton);
            }
        }





        /// <summary>
        /// Fills the importer's name, OBJ path and texture path, then records a screenshot of the
        /// filled form.
        /// </summary>
        private static async Task FillImportFields(string dataName)
        {
            // Runs first because First() below throws if TexturePaths is empty.
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.AddTextureField);
            // The cast to BaseField<string> throws if PathToObj is another element type. Both
            // paths are joined by plain concatenation, so InputDataPath must end with a separator.
            UIToolkitElementsQueries.UIToolkitElements.ObjDataNameField.value = dataName;
            ((BaseField<string>)UIToolkitElementsQueries.UIToolkitElements.PathToObj).value =
                WelveNixTestConfig.Instance.InputDataPath + "Obj/Aachen/Aachen_webMercator.obj";
            ObjImporter.TexturePaths.First().value =
                WelveNixTestConfig.Instance.InputDataPath + "Obj/Aachen/Aachen_webMercator.png";
            // Two frames let the UI show the assigned values before the screenshot.
            await Async.WaitForFrames(2);

            await _report.InsertScreenshotCheck("All fields filled");
        }

    }
}
