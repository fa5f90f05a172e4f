/*
 * Builds the first two sections of a tutorial. The first section walks the user through creating
 * and loading a space. The second walks through importing an OBJ mesh with a JPG texture into that
 * space. Each section is a GuideSection with an async setup callback, and its static constructor
 * appends GuideSteps. A step may name an element to highlight, a done predicate and an onActivate
 * callback. The two sections share state through Tutorial1Common: the first stores the new space's
 * SpaceId, and the load and import steps read it back or read Tutorial1Common.Space.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.Selection;
using MelveNex.API.User;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNexRoutines = MelveNex.Core.MelveNexRoutines;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.UI.Guides.Tutorials.T1 {
	/// <summary>
	/// Holds the space-creation steps and the step-local counter used to detect that a new space
	/// has appeared.
	/// </summary>
	public static class Tutorial1Section0 {
		/// <summary>
		/// The setup callback only collapses the toolkit GUI; GuideSection decides when it runs.
		/// </summary>
		internal static readonly GuideSection Section = new GuideSection("Creating a New Space", "", async () => {
			await UIToolkitInterface.CollapseGUI();
		});

		/// <summary>
		/// Count of available projects taken when the Create Space step activates; the step's done
		/// predicate compares the live count against it.
		/// </summary>
		static int _spaceCount;

		/// <summary>
		/// C# runs this static constructor before any static member is first read, so Section
		/// already holds every step by the time a caller sees it.
		/// </summary>
		static Tutorial1Section0() {
			Section.Add(new GuideStep(
				"Intro 1",
				floatingPanelTarget: () => GuidesInterface.GuideBarElement,
				floatingPanelHeader: "Importing and Sharing Data",
				floatingPanelText: $"In this tutorial, you will learn how to create a space, import data, and share a space with other users."));
			Section.Add(new GuideStep(
				"Explorer",
				elementToHighlight: () => UIToolkitElements.OpenProjectsButton,
				done: () => !UIToolkitElements.ExplorerPanel.IsClosed,
				floatingPanelHeader: "Creating a New Space",
				floatingPanelText: $"To import new data, you need to first create a space. In WelveNix, spaces serve as containers for projects and datasets.",
				floatingPanelNextActionText: "Open the explorer to continue."));
			Section.Add(new GuideStep(
				"Create Space",
				elementToHighlight: () => UIToolkitElements.AddExplorerButton,
				done: () => {
					// Returns false until the project list grows past the snapshot. For example,
					// with 3 spaces at activation it stays false until a 4th appears.
					if (AppState.AvailableProjects.List.Count <= _spaceCount)
						return false;
			
					// Once the list grows, the snapshot is raised to the new count. The first list
					// entry is then taken as the new space, which relies on new spaces being
					// listed first.
					_spaceCount = AppState.AvailableProjects.List.Count;
					Tutorial1Common.SpaceId = AppState.AvailableProjects.List.First().SpaceId;
					return true;
				},
				onActivate: () => {
					// Taking the snapshot on activation keeps spaces that already existed from
					// satisfying the done predicate.
					_spaceCount = AppState.AvailableProjects.List.Count;
					return Task.CompletedTask;
				},
				floatingPanelHeader: "Creating a New Space",
				floatingPanelText: $"Within the remote explorer, you'll find spaces you own or have access to. This is also where you can create a new space.",
				floatingPanelNextActionText: "Press here to begin creating a new space."));
			Section.Add(new GuideStep(
				"Space Metadata",
				elementToHighlight: () => UIToolkitElements.ProjectMetadata,
				floatingPanelHeader: "Creating a New Space",
				floatingPanelText: $"Use the inspector to view and edit your new space's metadata, such as changing its name. You can also edit the metadata later."));
			Section.Add(new GuideStep(
				"Accept",
				elementToHighlight: () => UIToolkitElements.ProjectAcceptChanges,
				done: () => GuidesInterface.RequiredButtonClicked,
				onActivate: () => {
					// Registers the Save Changes button so that
					// GuidesInterface.RequiredButtonClicked, which the done predicate reads,
					// reports when it is pressed.
					GuidesInterface.RequireClick(UIToolkitElements.ProjectAcceptChanges);
					return Task.CompletedTask;
				},
				floatingPanelHeader: "Creating a New Space",
				floatingPanelText: $"The creation of your new space will be completed once you press 'Save Changes'.",
				floatingPanelNextActionText: "Press 'Save Changes' to continue."));
			// Completes only when a space is loaded and its SpaceId equals the one recorded in the
			// Create Space step.
			Section.Add(new GuideStep(
				"Load the Space",
				elementToHighlight: () => UIToolkitElements.LoadSpaceButton,
				done: () => GlobalAppState.LoadedSpaces.LoadedSpace != null && GlobalAppState.LoadedSpaces.LoadedSpace.SpaceId.Equals(Tutorial1Common.SpaceId),
				onActivate: async () => {
					// Waits 30 frames, then polls until the recorded space is present in
					// AvailableProjects before moving it to the top, to match the panel text.
					await MelveNexRoutines.Helpers.Async.WaitForFrames(30);
					try {
						await MelveNexRoutines.Helpers.Async.WaitUntilTrue(() => AppState.AvailableProjects.List.FirstOrDefault(item => item.SpaceId.Equals(Tutorial1Common.SpaceId)) != null, 360, 1);
						UserAPI.MoveToTop(Tutorial1Common.SpaceId);
					}
					catch (WaitedTooLongException) {
						// Ignore
					}
					Tutorial1Common.SetAvailableSpacesListOrderStateCheck();
				},
				floatingPanelHeader: "Load the Space",
				floatingPanelText: $"Your new space now appears at the top of your spaces list. Let's load it into the workspace.",
				floatingPanelNextActionText: "Press here to load the space."));
		}
	}

	/// <summary>
	/// Holds the import steps, the cached wizard controls they highlight, and a counter for the
	/// sync wait.
	/// </summary>
	internal static class Tutorial1Section1 {
		/// <summary>
		/// Prepares the workspace for importing: it clears the selection and refocuses the camera,
		/// reloads the space, and opens the remote explorer and inspector. The common state checks
		/// are set last.
		/// </summary>
		internal static readonly GuideSection Section = new GuideSection("Importing Data to a Space", "", async () => {
			await SelectionAPI.ResetSelection();
			await CameraActions.FocusSelection(false);
			await Tutorial1Common.ReloadSpace(true);
			await UIToolkitInterface.OpenRemoteExplorer();
			UIToolkitInterface.OpenInspector();
			Tutorial1Common.SetCommonStateChecksForSectionsAfterFirst();
		});

		/// <summary>
		/// Because done predicates use Contains, a path ending in either the .obj or the .jpg
		/// example file satisfies the same check.
		/// </summary>
		const string ExampleFileNameWithoutExtension = "basic-tutorial-outcrop"; // Simple if-path checks rather than full name compares.
		/// <summary>
		/// Both links are bound to the floating panel text element and are interpolated into the
		/// Example Data step's text.
		/// </summary>
		static readonly HyperLink ObjHyperLink = new HyperLink(GuidesInterface.GuideFloatingPanelText, "example OBJ", "https://downloads.example/tutorial-data/basic-tutorial-outcrop.obj");
		static readonly HyperLink JpgHyperLink = new HyperLink(GuidesInterface.GuideFloatingPanelText, "example JPG", "https://downloads.example/tutorial-data/basic-tutorial-outcrop.jpg");
		/// <summary>
		/// These controls are found by queries inside onActivate callbacks. The highlight lambdas
		/// read them lazily, so they stay null until the owning step has activated.
		/// </summary>
		static WelveNia.InputControls.Buttons.IconButtonWithLabel _fileExplorerButton;
		static WelveNia.InputControls.Advanced.ListItemPath _pathControl;
		static WelveNia.InputControls.Buttons.TextButtonWithIcon _addTextureButton;
		/// <summary>
		/// Counts calls to the sync step's done predicate.
		/// </summary>
		static int _framesWaitedAfterImport;
		
		static Tutorial1Section1() {
			Section.Add(new GuideStep(
				"Intro 1",
				floatingPanelTarget: () => GuidesInterface.GuideBarElement,
				floatingPanelHeader: "Importing Data",
				floatingPanelText: $"Your newly created space is currently empty. A gray bounding box represents its default 3D extent."));
			Section.Add(new GuideStep(
				"Example Data",
				floatingPanelTarget: () => GuidesInterface.GuideBarElement,
				floatingPanelHeader: "Example Data",
				floatingPanelText: $"This tutorial provides example files to practice importing data. Follow these links to download" +
				             $" an {ObjHyperLink}" +
				             $" and an {JpgHyperLink}" +
					         $" that respectively define the geometry and texture of a surface."));
			// Activation opens the local explorer, where the importer lives; the step completes
			// once the wizard window is visible.
			Section.Add(new GuideStep(
				"Begin Importing",
				elementToHighlight: () => UIToolkitElements.ExplorerDataImporter,
				done: () => UIToolkitElements.DataWizardWindow.IsVisible(),
				onActivate: async () => await UIToolkitInterface.OpenLocalExplorer(),
				floatingPanelHeader: "Importing Data",
				floatingPanelText: $"The data import wizard is accessed via the local explorer. Ensure the target space is selected for import.",
				floatingPanelMoreText: $"Remember, your current selection is displayed in the breadcrumb trail in the top bar and is outlined with a respective color in the 3D view.",
				floatingPanelNextActionText: "Press here to continue."));
			Section.Add(new GuideStep(
				"The Data Import Wizard",
				elementToHighlight: () => UIToolkitElements.DataWizardWindow,
				floatingPanelTarget: () => UIToolkitElements.DataWizardWindow,
				floatingPanelHeader: "The Data Import Wizard",
				floatingPanelText: $"This import wizard displays the various data types and formats that are currently supported in WelveNix. You can simply select the type you wish to import and follow the subsequent steps."));
			// Completes when the OBJ entry's large section becomes visible, meaning the user
			// selected OBJ.
			Section.Add(new GuideStep(
				"OBJ Import",
				elementToHighlight: () => UIToolkitElements.ExpandRightObj,
				done: () => UIToolkitElements.ExpandRightObj._sectionLarge.IsVisible(),
				floatingPanelTarget: () => UIToolkitElements.DataWizardWindow,
				floatingPanelHeader: $"Surface Import from OBJ",
				floatingPanelText: $"In this example, we want to import a surface mesh from an OBJ file. ",
				floatingPanelNextActionText: "Select OBJ to continue."));
			Section.Add(new GuideStep(
				"OBJ Import",
				elementToHighlight: () => UIToolkitElements.ObjPathExpandDown,
				done: () => UIToolkitElements.ObjPathExpandDown._expansionPanelLower.IsVisible(),
				floatingPanelTarget: () => UIToolkitElements.DataWizardWindow,
				floatingPanelHeader: "Importing a Geometry from OBJ",
				floatingPanelText: $"First, you need to define the path to the file you wish to import.",
				floatingPanelNextActionText: "Expand the 'Path' panel to continue."));
			// The null check covers the case where the path control has not been found yet.
			Section.Add(new GuideStep(
				"OBJ Import",
				elementToHighlight: () => _fileExplorerButton,
				done: () => _pathControl != null && _pathControl.TextFieldSingleLine.value.Contains(ExampleFileNameWithoutExtension),
				onActivate: () => {
					// With a single path field present, the first ListItemPath and the first
					// button named open-file-explorer belong to the OBJ path.
					_pathControl = UIToolkitQueries.QueryAll<WelveNia.InputControls.Advanced.ListItemPath>(UIToolkitElements.ObjPathExpandDown).FirstOrDefault();
					_fileExplorerButton = UIToolkitQueries.QueryAll<WelveNia.InputControls.Buttons.IconButtonWithLabel>(UIToolkitElements.ObjPathExpandDown, "open-file-explorer").FirstOrDefault();
					return Task.CompletedTask;
				},
				floatingPanelTarget: () => UIToolkitElements.DataWizardWindow,
				floatingPanelHeader: "Importing a Geometry from OBJ",
				floatingPanelText: $"Use the file explorer to identify the path to the example OBJ you just downloaded.",
				floatingPanelNextActionText: "Open the file explorer to continue."));
			// Completes when more than one ListItemPath exists. For example, with 1 OBJ path
			// field, pressing Add Texture adds a second, and the count of 2 ends the step.
			Section.Add(new GuideStep(
				"OBJ Import",
				elementToHighlight: () => _addTextureButton,
				onActivate: () => {
					_addTextureButton = UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButtonWithIcon>(UIToolkitElements.ObjPathExpandDown, "add-texture-field", true);
					return Task.CompletedTask;
				},
				done: () => UIToolkitQueries.QueryAll<WelveNia.InputControls.Advanced.ListItemPath>(UIToolkitElements.ObjPathExpandDown).Count > 1,
				floatingPanelTarget: () => UIToolkitElements.DataWizardWindow,
				floatingPanelHeader: "Importing a Texture from JPG",
				floatingPanelText: $"Surface meshes may be textured. You can apply textures manually if they are not automatically included with your mesh file.",
				floatingPanelMoreText: $"In general, surface meshes can be textured or untextured. " +
					         $"Depending on how they were generated or processed, OBJ files may include texture references that are automatically applied. " +
					         $"If not, you have the flexibility to add textures yourself as outlined here.",
				floatingPanelNextActionText: "Select 'Add Texture' to continue."));
			// Reuses the cached fields for the texture path. LastOrDefault picks the field and
			// file-explorer button that Add Texture just appended, and the same file-stem check
			// applies.
			Section.Add(new GuideStep(
				"OBJ Import",
				elementToHighlight: () => _fileExplorerButton,
				done: () => _pathControl.TextFieldSingleLine.value.Contains(ExampleFileNameWithoutExtension),
				onActivate: () => {
					// Replacing the cached controls here moves the highlight from the OBJ field's
					// button to the texture field's button.
					_pathControl = UIToolkitQueries.QueryAll<WelveNia.InputControls.Advanced.ListItemPath>(UIToolkitElements.ObjPathExpandDown).LastOrDefault();
					_fileExplorerButton = UIToolkitQueries.QueryAll<WelveNia.InputControls.Buttons.IconButtonWithLabel>(UIToolkitElements.ObjPathExpandDown, "open-file-explorer").LastOrDefault();
					return Task.CompletedTask;
				},
				floatingPanelTarget: () => UIToolkitElements.DataWizardWindow,
				floatingPanelHeader: "Importing a Texture from JPG",
				floatingPanelText: $"Use the file explorer to identify the path to the example JPG downloaded.",
				floatingPanelNextActionText: "Press here to open the file explorer."));
			Section.Add(new GuideStep(
				"OBJ Import",
				elementToHighlight: () => UIToolkitElements.ObjDataNameField,
				floatingPanelTarget: () => UIToolkitElements.DataWizardWindow,
				floatingPanelHeader: $"Defining Names for Imported Data",
				floatingPanelText: $"Imported data inherits the file's name by default. However, you have the option to specify a custom name manually."));
			Section.Add(new GuideStep(
				"OBJ Import",
				elementToHighlight: () => UIToolkitElements.ObjOtherSettingsExpandDown,
				floatingPanelTarget: () => UIToolkitElements.DataWizardWindow,
				floatingPanelHeader: $"Other Import Settings",
				floatingPanelText: $"Depending on the source of the OBJ, you might need to adjust other settings. For our example file, we can leave the default.",
				floatingPanelMoreText: $"Adjustments may be required based on the OBJ's creation process or the originating system's conventions, such as using the Z-axis as 'up' or inverting the X-axis. Please review your data to ensure these settings are configured correctly."));
			// Completes once the current space holds at least one static mesh, which marks the
			// import as landed locally.
			Section.Add(new GuideStep(
				"OBJ Import",
				elementToHighlight: () => UIToolkitElements.ImportDataButton,
				done: () => Tutorial1Common.Space.Contents.StaticMeshes.Count > 0,
				floatingPanelHeader: "Finalizing the Import Process",
				floatingPanelText: $"Once everything is set up, you can import the data to the selected space.",
				floatingPanelNextActionText: "Press here to import."));
			Section.Add(new GuideStep(
				"OBJ Import",
				done: () => {
					// The first 59 calls return false; from the 60th call on, the step completes
					// as soon as no loads are pending.
					_framesWaitedAfterImport++;
					if (_framesWaitedAfterImport < 60)
						return false;
					return GlobalAppState.OtherVolatileState.LoadingCount == 0;
				},
				onActivate: () => {
					// Resetting on activation makes the wait start over each time this step is
					// entered.
					_framesWaitedAfterImport = 0;
					return Task.CompletedTask;
				},
				floatingPanelTarget: () => GuidesInterface.GuideBarElement,
				floatingPanelHeader: "Syncing with the Remote Server",
				floatingPanelText: $"Finalizing the import involves syncing with the remote server. This can vary in time based on file size and network speed.",
				floatingPanelNextActionText: "Wait for syncing to complete."));
		}
	}
}
