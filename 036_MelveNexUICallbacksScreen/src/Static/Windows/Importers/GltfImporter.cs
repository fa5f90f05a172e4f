/*
 * Sets the glTF default (apply transforms on) and runs a glTF import. The import loads meshes from
 * the wizard's path, name and transform toggle into the last selected space. Unless told not to,
 * it uploads each loaded mesh as a scanned surface, then closes the wizard.
 */
using System.Threading.Tasks;
using MelveNex.API.Content.Allocation.ImportData;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MTAssets.DragAndDropAssets;
using Object = UnityEngine.Object;

using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.GlobalAppState;
using WelveNia.InputControls.Advanced;
using ProtoBuf;
using static MelveNex.API.Content.Projects;

namespace MelveNex.UI.Callbacks.Screen.Static.Windows.Importers
{
	internal static class GltfImporter
	{
		public static void RegisterSpawnGltf()
		{
			SetDefaults();
		}
		
		private static void SetDefaults()
		{
			UIToolkitElements.ApplyTransformsToggle.value = true;
		}

        internal static async Task ImportGltfButtonOnClicked(bool uploadScan = true)
        {

			// The loaded meshes go into the space last chosen in GlobalSelector, not a space
			// picked in the wizard.
			var gltfStaticMeshData = await LoadGltfFromDisk(new ImportGltfParams
			{
				GltfPath = UIToolkitElements.PathToGLTF.value,
				DataName = UIToolkitElements.GLTFDataNameField.value,
				ApplyTransformToMesh = UIToolkitElements.ApplyTransformsToggle.value
			}, GlobalSelector.LastSelectedSpace);

			// A null load result leaves the wizard open and uploads nothing.
			if (gltfStaticMeshData == null) return;

            if (uploadScan)
            {
                // Each upload is awaited before the next one starts, and the window closes after them.
                foreach (var data in gltfStaticMeshData)
				{
					await RawDataProcess.SaveScannedSurface(data);
				}
            }

			// Runs whether or not uploads happened, once all awaited uploads have finished.
			UIToolkitElements.DataWizardWindow.CloseWindow();
        }
    }
}
