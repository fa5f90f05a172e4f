/*
 * Runs OBJ imports. TexturePaths holds the texture path rows the user adds under the OBJ path
 * section, and each row removes itself from both the list and the UI. The import loops over the
 * given files. For each file it loads meshes with the flip, up-axis and texture settings, uploads
 * them one by one, closes the wizard, and advances a loading token that is completed even when the
 * loop stops early.
 */
using MelveNex.API.Content.Allocation.ImportData;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.GlobalAppState;
using WelveNia.InputControls.Advanced;
using MTAssets.DragAndDropAssets;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.UIElements;
using static MelveNex.API.Content.Projects;

using Object = UnityEngine.Object;

namespace MelveNex.UI.Callbacks.Screen.Static.Windows.Importers
{
	internal static class ObjImporter
	{
		// To store all the temporal texture paths during thet task in hand
		internal static readonly List<ListItemPath> TexturePaths = new List<ListItemPath>();
		
		/// <summary>
		/// Clearing first keeps rows from a previous registration out of the list before the add
		/// handler is wired.
		/// </summary>
		public static void RegisterSpawnObj()
		{
			// Clears to be sure it doesn't have leftovers in the state
			TexturePaths.Clear();
				
			SetDefaults();

			UIToolkitElements.AddTextureField.Button.clicked += () =>
			{
				// Create texture path list element, setup
				var newPathItem = new ListItemPath
				{
					FileType = FileExplorerType.Obj,
					ListElement = { IndentLevel = 1 },
					TextFieldSingleLine = { Label = $"Texture {TexturePaths.Count + 1}" }
				};
				newPathItem.PostInit();

				// Create its remove button
				UIToolkitElements.ObjPathExpandDown.Attach(newPathItem);
				// The remove handler removes the row from both TexturePaths and the visual tree,
				// so the two stay in step.
				newPathItem.AddRemoveButton().Button.clicked += () =>
				{
					TexturePaths.Remove(newPathItem);
					newPathItem.RemoveFromHierarchy();
				};

				TexturePaths.Add(newPathItem);
			};
		}
		
		private static void SetDefaults()
		{
			UIToolkitElements.FlipXToggle.value = true;
		}

		internal static async Task ImportObjButtonOnClicked(string[] paths, bool uploadScan = true)
        {
			// Returns immediately when this check returns true, before any loading token is
			// created.
			if (RawDataProcess.CheckForValidPermissionToUpload()) return;
			if (paths.Length == 0) return;

			// The token is completed in the finally block below, so every path out of the try
			// releases it.
			var loadingToken = RawDataProcess.UserMessageAndLoadingToken(paths, "Obj", UIToolkitElements.ObjDataNameField.TextFieldElement.text);

			try
			{
				for (var i = 0; i < paths.Length; i++)
				{
					// Half a unit before loading and half after, so each fully processed file adds
					// exactly 1, e.g. three files reach 3.0.
					loadingToken.completionUnits += 0.5f;
					
					string path = paths[i];

					var objDataName = RawDataProcess.GetFileImportName(path, i, paths,
						UIToolkitElements.ObjDataNameField.TextFieldElement.text);

					var melveNexMeshAssetDatas = await LoadObjFromDisk(new ImportObjParams
					{
						FlipX = UIToolkitElements.FlipXToggle.value,
						UpDirection = UIToolkitElements.ZupToggle.value ? ImportObjParams.UpDirectionEnum.Z : ImportObjParams.UpDirectionEnum.Y,
						TexturePath = TexturePATHS(TexturePaths),
						ObjPath = path,
						DataName = objDataName,
						ObjectKey = "default"
					}, GlobalSelector.LastSelectedSpace);

					// A null result returns from the whole method, skipping the remaining paths;
					// the finally block still completes the token.
					if (melveNexMeshAssetDatas == null) return;


                    if (uploadScan)
					{
                        // Each upload is awaited before the next one starts.
                        foreach (var data in melveNexMeshAssetDatas)
						{
							await RawDataProcess.SaveScannedSurface(data);
						}
						
					}
					
					// Closing happens inside the loop, after each file's uploads.
					UIToolkitElements.DataWizardWindow.CloseWindow();
					
					loadingToken.completionUnits += 0.5f;
				}
			}
			finally
			{
				await loadingToken.Complete();
			}
        }

		/// <summary>
		/// Collects the non-empty values of the rows in order and returns null, not an empty list,
		/// when none remain; e.g. rows "", "a.png" give ["a.png"].
		/// </summary>
		internal static List<string> TexturePATHS(List<ListItemPath> texturePaths)
		{
			List<string> paths = new List<string>();
			texturePaths.ForEach((listItemPath) => {
					string path = listItemPath.value;
					if (string.IsNullOrEmpty(path))
						return;
					paths.Add(path);
			});

			if (paths.Count == 0)
			{
				return null;
			}

			return paths;
		}
    }
}
