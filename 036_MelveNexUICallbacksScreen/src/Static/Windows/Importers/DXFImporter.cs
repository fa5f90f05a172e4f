/*
 * On each click of the import button, splits the DXF path field on semicolons and uploads the
 * listed files asynchronously.
 */
using MelveNex.API.Content.Allocation.ImportData;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.UI.Callbacks.Screen.Static.Windows.Importers
{
    static class DXFImporter
    {
        public static void RegisterSpawnDXF()
        {
            UIToolkitElements.ImportDataButton.Button.clicked += async () =>
            {
                // "a.dxf;b.dxf" gives two paths, and an empty field gives one empty string.
                string[] dxfToUpload = UIToolkitElements.PathToDXF.value.Split(';');
                await RawDataProcess.UploadDXFFiles(dxfToUpload);
            };
        }
    }
}
