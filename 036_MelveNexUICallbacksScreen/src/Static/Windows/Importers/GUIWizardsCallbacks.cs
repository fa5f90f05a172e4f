/*
 * Sets up the data import wizard. It positions the window, makes closing return to the default
 * page and wipe inputs, and selects that page. Each importer then registers itself. Import
 * dispatches on the label of the last opened notebook page and splits multi-file path fields on
 * ';'. Four 500 ms polls refresh each format's data name field from its paths, and one hides the
 * import button on the Surfaces page.
 */
using MelveNex.API.Content.Allocation.ImportData;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using System;
using System.Linq;
using WelveNia.Container;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Windows.Importers
{
	internal static class GUIWizardsCallbacks
	{
		public static void RegisterWizardsCallbacks()
		{
			// Offsets the wizard 20 pixels right and down from its layout position.
			UIToolkitElements.DataWizardWindow.style.translate = new StyleTranslate(new Translate(20, 20));
			UIToolkitElements.DataWizardWindow.DefaultPageOnClosing = UIToolkitElements.DataImporterDefaultPage;
			UIToolkitElements.DataWizardWindow.WipeInputControlsOnClosing = true;

			UIToolkitElements.DataImporterDefaultPageTab.SelectThisPage();

			CSVImporter.RegisterUploadStaticMeshRawData();
			ObjImporter.RegisterSpawnObj();
			GltfImporter.RegisterSpawnGltf();
			
			UIToolkitElements.ImportDataCancelButton.Button.clicked += () =>
			{
				UIToolkitElements.DataWizardWindow.CloseWindow();
			};

			UIToolkitElements.ImportDataButton.Button.clicked += async () =>
			{
				var lateImportSelectedPage = UIToolkitElements.ImportDataNotebook.LastOpenedPage;

                // Dispatch uses the page's display label, so renaming a page requires renaming its
                // case; a label with no case throws.
                switch (lateImportSelectedPage.Label)
                {
                    case "OBJ":
                        await ObjImporter.ImportObjButtonOnClicked(UIToolkitElements.PathToObj.value.Split(';'));
                        break;
                    case "Open Mining Format":
                        await RawDataProcess.UploadOMFFiles(UIToolkitElements.PathToOMF.value.Split(';'));
                        break;
                    case "DXF":
						await RawDataProcess.UploadDXFFiles(UIToolkitElements.PathToDXF.value.Split(';'));
                        break;
					case "Gltf":
						// glTF reads its single path from PathToGLTF itself instead of taking
						// split paths.
						await GltfImporter.ImportGltfButtonOnClicked(true);
						break;
                    default:
                        throw new Exception("Unknown import data type: " + lateImportSelectedPage.Label);
                }
			};
			
			// Polled every 500 ms rather than driven by page-change events, so the button's
			// visibility can lag a page switch by up to half a second.
			UIToolkitElements.ImportDataButton.schedule.Execute(() => 
			{
				var visible = UIToolkitElements.ImportDataNotebook.LastOpenedPage.Label == "Surfaces" ? Visibility.Hidden : Visibility.Visible;
				UIToolkitElements.ImportDataButton.style.visibility = visible;
			}).Every(500);
			
			UIToolkitElements.ObjDataNameField.schedule.Execute(() =>
			{
				var objDataName = GetDefaultNames(UIToolkitElements.PathToObj.value, UIToolkitElements.ObjDataNameField.TextFieldElement.text);
				UIToolkitElements.ObjDataNameField.value = objDataName;
			}).Every(500);
			
			UIToolkitElements.DXFDataNameField.schedule.Execute(() =>
			{
				var objDataName = GetDefaultNames(UIToolkitElements.PathToDXF.value, UIToolkitElements.DXFDataNameField.TextFieldElement.text);
				UIToolkitElements.DXFDataNameField.value = objDataName;
			}).Every(500);
            
		    UIToolkitElements.OMFDataNameField.schedule.Execute(() =>
		    {
			    var objDataName = GetDefaultNames(UIToolkitElements.PathToOMF.value, UIToolkitElements.OMFDataNameField.TextFieldElement.text);
			    UIToolkitElements.OMFDataNameField.value = objDataName;
		    }).Every(500);
			
			UIToolkitElements.GLTFDataNameField.schedule.Execute(() =>
			{
				var objDataName = GetDefaultNames(UIToolkitElements.PathToGLTF.value, UIToolkitElements.GLTFDataNameField.TextFieldElement.text);
			    UIToolkitElements.GLTFDataNameField.value = objDataName;
			}).Every(500);
		}
		
		/// <summary>
		/// Splits the path field on ';', asks GetFileImportName for a name per path using its
		/// index, the full list and the current name text, and joins the results with ';'. For
		/// example, "a.obj;b.obj" yields two names joined by one ';'.
		/// </summary>
		static string GetDefaultNames(string pathToObj, string objDataName)
        {
	        var paths = pathToObj.Split(';');
	        return string.Join(";", paths.Select((path, index) =>
	        {
		        return RawDataProcess.GetFileImportName(path, index, paths, objDataName);
	        }));
		}
	}
}
