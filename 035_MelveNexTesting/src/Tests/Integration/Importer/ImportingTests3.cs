/*
 * Runs the OBJ import end to end through the UI against the ImportingDatasets space, writing
 * checks into a report named ImportingTestJalnelio. The steps are: fresh app state, login, select
 * the space and clear its data, load it, open the importer panel, fill the name and OBJ path,
 * press import, go to the selection and screenshot the result. The helpers share the static
 * _report, so TestImportingObj must create it first. DeleteExistingData relies on the space
 * selected just before it.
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
    public static class ImportingTests3
    {
        static WelveNixTest _report;
        private static WelveNixTestAccount TestAccount => WelveNixTestAccounts.Basic0;
        private static WelveNixTestSpace TestSpace => WelveNixTestSpaces.ImportingDatasets;
        public static async Task TestImportingObj()
        {
            _report = new WelveNixTest("ImportingTestJalnelio");

            await StandardAppStates.Apply(StandardAppStartState.FullTestStart);
            await TA_Login(TestAccount);
            await TA_SelectAvailableSpace(TestSpace);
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
            // ToList takes a copy of the addresses before deleting, so the removals do not change
            // the sequence being walked; the save afterwards persists the result.
            selectedMeta.Addresses.DataAddresses.ToList().ForEach(s =>
                GUIInspectorRemoteSpaceMeta.DeleteAvailableData(selectedMeta, s));
            Projects.SetExtentToDefault(selectedMeta);
            await GUIInspectorRemoteSpaceMeta.OnSaveProject();
        }

        /// <summary>
        /// Opens the explorer only if it was closed on entry and closes it again afterwards, so the
        /// panel ends in the state it started in.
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
        /// Adds a texture field but assigns no texture path, so the import runs with only the name
        /// and the OBJ path set.
        /// </summary>
        private static async Task FillImportFields(string dataName)
        {
            await InputSimulation.Activate(UIToolkitElementsQueries.UIToolkitElements.AddTextureField);
            // The cast to BaseField<string> throws if PathToObj is another element type; the path
            // is plain concatenation, so InputDataPath must end with a separator.
            UIToolkitElementsQueries.UIToolkitElements.ObjDataNameField.value = dataName;
            ((BaseField<string>)UIToolkitElementsQueries.UIToolkitElements.PathToObj).value =
                WelveNixTestConfig.Instance.InputDataPath + "Obj/Tunnelnetz Bochum/tunnelnetz_Bonn.obj";

            // Waits two frames so the filled fields are drawn before the screenshot.
            await Async.WaitForFrames(2);

            await _report.InsertScreenshotCheck("All fields filled");
        }

    }
}
