/*
 * Wires the add-modifier window, which stays hidden and disabled until its open button is pressed.
 * The capture button fills the manual fields from the selected content, and the dropdowns offer
 * the coordinate-system choices. Two tabs switch between the manual and coordinate-system panels.
 * On accept, a ModifierInput is built from the tab held in _currentTab. Local or Global is then
 * picked by comparing orders of magnitude, and the position is converted to match. The result goes
 * to the content API, and the modifier list is refreshed from the content it returns.
 */
using MelveNex.API.Content.Server;
using MelveNex.Core.Data.MelveNexContent;
using static MelveNex.Core.Data.GeoReferencing.CoordinateReferenceSystem;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.MelveNexRoutines.UIToolkitControlsExtensions;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Routines;
using MelveNex.Modules.UIToolkitMelveNex;
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Object = System.Object;

namespace MelveNex.UI.Callbacks.Screen.Static.Windows
{
	public static partial class GUIModifiers
	{
		/// <summary>
		/// Decides which builder the accept button uses: Manual reads the text fields, CoordSys
		/// converts the dropdown choices, and any other value makes accept throw.
		/// </summary>
		static ModifierTabs _currentTab;

		public static void RegisterModifiersCallbacks()
        {
	        // Starts hidden and disabled; the open button below reverses both before reopening the
	        // window.
	        UIToolkitElements.AddModifierWindow.style.display = DisplayStyle.None;
	        UIToolkitElements.AddModifierWindow.SetEnabled(false);
	        UIToolkitElements.AddModifierButton.Button.clicked += () =>
	        {
		        UIToolkitElements.AddModifierWindow.SetEnabled(true);
		        UIToolkitElements.AddModifierWindow.style.display = DisplayStyle.Flex;
		        // Back into the tree, where the window's own close button (CloseWindow) takes it out.
		        UIToolkitElements.AddModifierWindow.OpenWindow(false);
	        };
	        UIToolkitElements.CloseModifierPanelButton.ClosePanelOnClick(UIToolkitElements.AddModifierWindow);
	        
	        RegisterAcceptChanges();

	        // Position comes from the content's geo-located position, not the transform, while
	        // rotation and scale are read straight from the transform as Euler angles and local
	        // scale.
	        UIToolkitElements.CaptureModifierFromTransf.Button.clicked += () =>
	        {
		        var transform = GlobalSelector.SelectedContent.Transform;
		        var geoLocatedPosition = GameObjectsMelveNexUtilities.GetMelveNexContentGeoLocatedPosition(GlobalSelector.SelectedContent);
		        UIToolkitElements.PositionModifier.SetTextFieldsFromVector3(geoLocatedPosition);
		        UIToolkitElements.RotationModifier.SetTextFieldsFromVector3(transform.eulerAngles);
		        UIToolkitElements.ScaleModifier.SetTextFieldsFromVector3(transform.localScale);
	        };

	        RegisterCoordSystemCallbacks();

	        // Called once here so the manual panel is the one shown before any tab is clicked.
	        OnButtonOnclicked();
	        UIToolkitElements.ModifiersManualTab.Button.clicked += OnButtonOnclicked;
	        
	        // The coordinate-system tab starts disabled, though its click handler is still
	        // registered below.
	        UIToolkitElements.ModifiersCoordSysTab.SetEnabled(false);
	        
	        UIToolkitElements.ModifiersCoordSysTab.Button.clicked += () =>
	        {
		        ShowOneSwitchTheRest(UIToolkitElements.ModifiersCoordSysPanel);
		        UIToolkitElements.ModifiersCoordSysTab
			        .SetActive(true, true, WelveNia.WelveNixVisualElement.TabDirection.DownAndUp);
	        };
        }

        static void RegisterAcceptChanges()
        {
	        UIToolkitElements.AcceptChangesModifier.Button.clicked += async () =>
	        {
				ModifierInput modifier;
				
		        switch (_currentTab)
		        {
			        case ModifierTabs.Manual:
				        modifier = TextFieldsToModifier();
				        break;
			        
			        case ModifierTabs.CoordSys:
				        modifier = CoordinateReferenceSystemChangeToModifier();
				        break;
			        
			        default:
				        throw new ArgumentOutOfRangeException();
		        }
		        
		        var content = GlobalSelector.SelectedContent;
		        
		        // Content order of magnitude is the rounded negative log10 of ProjectScale, e.g.
		        // ProjectScale 0.001 gives 3 and ProjectScale 1 gives 0.
		        var modifierType = SelectModifierType(modifier.position, modifier.scale, (int) Math.Round(-Math.Log10(content.ProjectScale)));
		        var processedPosition = ProcessModifierPosition(modifierType, modifier.isRelativePosition, modifier.position, content);
		        
		        // The returned content replaces the local one, so the list refresh shows the newly
		        // added modifier.
		        content = await ContentMetaAPI.AddNewModifierToContent(new ModifierBase(modifier, processedPosition), content);
		        UIToolkitInterface.UpdateModifiersList(content);
		        
		        UIToolkitElements.AddModifierWindow.style.display = DisplayStyle.None;
	        };
        }

        static ModifierInput TextFieldsToModifier()
        {
	        bool isPositionCorrect;
	        // Each out flag travels with its vector into ModifierInput, so a field that fails to
	        // read still yields a modifier.
	        var position = UIToolkitElements.PositionModifier.GetValuesFromTextFields(out isPositionCorrect);
	        bool isRotationCorrect;
	        var rotation = UIToolkitElements.RotationModifier.GetValuesFromTextFields(out isRotationCorrect);
	        bool isScaleCorrect;
	        var scale = UIToolkitElements.ScaleModifier.GetValuesFromTextFields(out isScaleCorrect);
	        
	        return new ModifierInput(position, rotation, scale, isPositionCorrect, isRotationCorrect, isScaleCorrect);
        }
        
        static void RegisterCoordSystemCallbacks()
        {
	        // Three from/to pairs, for datum, projection and hemisphere, each filled from its
	        // enum's values.
	        UIToolkitElements.FromDatumModifier.SetUpDropdown<Datum>();
	        UIToolkitElements.FromProjectionModifier.SetUpDropdown<Projection>();
	        UIToolkitElements.FromHemisphereModifier.SetUpDropdown<NorthSouth>();
	        UIToolkitElements.ToDatumModifier.SetUpDropdown<Datum>();
	        UIToolkitElements.ToProjectionModifier.SetUpDropdown<Projection>();
	        UIToolkitElements.ToHemisphereModifier.SetUpDropdown<NorthSouth>();
        }
        
        static void OnButtonOnclicked()
        {
	        ShowOneSwitchTheRest(UIToolkitElements.ModifiersManualPanel);
	        UIToolkitElements.ModifiersManualTab
		        .SetActive(true, true, WelveNia.WelveNixVisualElement.TabDirection.DownAndUp);
        }

        /// <summary>
        /// Hides every sibling under the same parent, this panel included, then shows only this
        /// one, so only one panel is ever left visible.
        /// </summary>
        static void ShowOneSwitchTheRest(WelveNia.Container.ExpansionPanel.ExpansionPanelLower thisPanel)
        {
	        foreach (var panel in thisPanel.parent.Children())
	        {
		        panel.style.display = DisplayStyle.None;
	        }

	        thisPanel.style.display = DisplayStyle.Flex;
        }

        static Vector3 ProcessModifierPosition(ModifierType modifierType, bool isRelativePosition, Vector3 position, MelveNexContentBase content)
        {
	        Vector3 processedPosition;
	        
	        // Local relative positions are scaled by the content's ScalingParam.Scale, e.g.
	        // (1,0,0) with a scale of 2 becomes (2,0,0). Local absolute positions are converted
	        // from geo-located to Unity local coordinates, and Global positions pass through
	        // unchanged.
	        switch (modifierType)
	        {
		        case ModifierType.None:
			        // None is not a valid result here and throws, as does any unlisted value.
			        throw new ArgumentOutOfRangeException();
		        
		        case ModifierType.Local:
			        if (isRelativePosition)
			        {
				        processedPosition = position * content.ScalingParam.Scale;
			        }
			        else
			        {
				        processedPosition = GameObjectsMelveNexUtilities.GeoLocatedToUnityLocalPosition(position, content, 3);
			        }
			        break;
		        
		        case ModifierType.Global:
			        processedPosition = position;
			        break;
		        
		        default:
			        throw new ArgumentOutOfRangeException();
	        }

	        return processedPosition;
        }

        /// <summary>
        /// Global is chosen when position or scale is at least two orders of magnitude above the
        /// content. For example, with a content magnitude of 0 and a position length of 150, log10
        /// rounds to 2, so the result is Global. A zero vector takes the content's own order of
        /// magnitude, so it never counts as large.
        /// </summary>
        static ModifierType SelectModifierType(Vector3 position, Vector3 scale, int contentOrderOfMagnitude)
        {
	        // With a content magnitude of 3, a position length of 5000 gives round(3.7) = 4, a
	        // difference of 1, so the position alone is not large.
	        var positionOrderOfMagnitude = position.magnitude > 0 ? (int) Math.Round(Math.Log10(position.magnitude)) : contentOrderOfMagnitude;
	        var scaleOrderOfMagnitude = scale.magnitude > 0 ? (int) Math.Round(Math.Log10(scale.magnitude)) : contentOrderOfMagnitude;
	        var isPositionLarge = positionOrderOfMagnitude - contentOrderOfMagnitude >= 2;
	        var isScaleLarge = scaleOrderOfMagnitude - contentOrderOfMagnitude >= 2;

	        if (!(isPositionLarge || isScaleLarge))
	        {
		        return ModifierType.Local;
	        }

	        return ModifierType.Global;
        }
    }
}
