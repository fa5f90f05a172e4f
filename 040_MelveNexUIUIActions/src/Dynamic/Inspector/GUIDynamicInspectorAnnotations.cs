/*
 * Connects the inspector controls of annotation blocks to the annotation modification API.
 * BindAnnotationBlockActionsToVisualElements sets up the block's dropdown and then dispatches on
 * the concrete block type to a Register method. That method casts the block's VisualElement to its
 * control type, writes the initial values and attaches callbacks. Most edits go through
 * AnnotationsBlocksActionsAPI, while the callout size sliders change the block locally and push
 * the whole annotation to the server and clients on mouse up. Two polling schedules keep the
 * sketch select toggle and colour icon in step with state that changes elsewhere.
 */
using UnityEngine;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.API;
using MelveNex.API.Content;
using MelveNex.API.Content.Server;
using MelveNex.API.Selection;
using MelveNex.UI.UIActions.Dynamic.Dropdowns;
using MelveNex.UI.UIActions.Dynamic.Inspector;
using Humanizer;
using UnityEngine.UIElements.Experimental;
using MelveNex.AppState;
using WelveNia.Container.Blocks;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.UI.InputControls;
using MelveNex.UI.Settings;
using MelveNex.UI.UIActions.DeepLinkingUI;
using UnityEngine.UIElements;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using Modification = MelveNex.API.Content.Modification;

namespace MelveNex.UI.UIActions.Dynamic.Inspector
{
    static partial class GUIDynamicInspectorAnnotations
    {
        /// <summary>
        /// Block that the two colour setters at the end of the class write to. Both dereference it,
        /// so it must hold a block before either is called.
        /// </summary>
        static AnnotationSketchBlock _selectedAnnotationSketchBlock;

        /// <summary>
        /// Builds the dropdown for every block type first, then binds by type. Pattern cases are
        /// tested in order, so a type derived from a listed one binds with the first match. A video
        /// block gets only its dropdown, and an unlisted type logs an error and is not bound.
        /// </summary>
        public static void BindAnnotationBlockActionsToVisualElements(AnnotationBaseBlock block)
        {
            var dropdownModel = new BlocksDropdown();
            dropdownModel.SetUpAnnotationBlockDropdown(block);

            // Here we check the type of the block and select the bind logic
            switch (block)
            {
                case AnnotationCalloutBlock callout:
                    RegisterCallout(callout);
                    break;
                case AnnotationImageBlock image:
                    RegisterImage(image);
                    break;
                case AnnotationNoteBlock note:
                    RegisterNote(note);
                    break;
                case AnnotationVideoBlock video:
                    break;
                case AnnotationViewBlock view:
                    RegisterView(block, view);
                    break;
                case AnnotationSketchBlock sketchBlock:
                    RegisterSketch(sketchBlock);
                    break;
                default:
                    Debug.LogError("Unexpected AnnotationBlockType found while binding UI elements");
                    break;
            }
        }

        /// <summary>
        /// Binds the view's name, zoom and capture buttons and its sharing link buttons; shared links
        /// last 7 days, as the copy-link button of a space.
        /// </summary>
        private static void RegisterView(AnnotationBaseBlock block, AnnotationViewBlock view)
        {
            // The cast requires the view block's VisualElement to be a ViewBlockControl; any other
            // control type throws InvalidCastException here.
            var control = (ViewBlockControl)view.VisualElement;

            RegisterNameCallbackV2(control.BlockName.TextFieldElement, block, block.Name);

            control.ZoomButton.Button.clicked += async () => await Modification.Annotations.AnnotationsBlocksActionsAPI.ZoomTo(view);
            control.CaptureButton.Button.clicked += () => Modification.Annotations.AnnotationsBlocksActionsAPI.Capture(view);
            // Share and Refresh run the identical call, so both buttons regenerate the link the
            // same way.
            control.ShareButton.Button.clicked += async () => await DeepLinkingUIActions.RefreshSharingLink(view, 7);
            control.RefreshLinkButton.Button.clicked += async () => await DeepLinkingUIActions.RefreshSharingLink(view, 7);
            control.CopyLinkButton.Button.clicked += () => DeepLinkingUIActions.CopySharingLinkToClipboard(view.SharingLink);
            control.ShowCodeButton.Button.clicked += async () =>
            {
                // The QR screenshot is created only while the link has no code. Later clicks reuse
                // the stored code, and awaiting lets the screenshot step finish before the popup
                // opens.
                if (view.SharingLink.Code == null)
                {
                    await DeepLinkingUIActions.ViewCreateQRCodeScreenShot(view);
                }
                DeepLinkingUIActions.ShowQRCodePopup(view.SharingLink);
            };
        }

        private static void RegisterSketch(AnnotationSketchBlock sketchBlock)
        {
            var view = (SketchBlockControl)sketchBlock.VisualElement;

            var selectToggle = view.SelectButton.Toggle;
            var clearButton = view.ClearButton.Button;
            var pointSourceToggle = view.PointSourceToggle.Toggle;
            var visibleToggle = view.ShowToggle.Toggle;
            var colorButton = view.ColorPickerButton.Button;
            var sketchThickness = view.PenSizeSlider.BasicSlider;

            // Name
            RegisterNameCallbackV2(view.BlockName.TextFieldElement, sketchBlock, sketchBlock.Name);

            // Select
            selectToggle.value = false;
            // Turning the toggle on records this block in GlobalSelector before switching to
            // Sketching mode. Turning it off only returns to View mode and leaves that record in
            // place.
            selectToggle.RegisterValueChangedCallback(evt =>
            {
                if (evt.newValue)
                {
                    GlobalSelector.LastSelectedSketchBlock = sketchBlock;
                    ControlModes.SetControlMode(ControlMode.Sketching);
                    
                    view.SelectButton
                        .SetActive(true, false, WelveNia.WelveNixVisualElement.TabDirection.Forward);
                }
                else
                {
                    ControlModes.SetControlMode(ControlMode.View);

                    view.SelectButton
                        .SetActive(false, false, WelveNia.WelveNixVisualElement.TabDirection.Forward);
                }
            });
            // Runs every 500 ms. If the mode is changed to View elsewhere while the toggle is on,
            // the next tick sets the toggle false; the change callback above then sets View mode
            // again and deactivates the select button. BlockedByGUI is excluded, so that mode
            // leaves the toggle as it is.
            selectToggle.schedule.Execute(() =>
            {
                if (ControlModes.ControlMode != ControlMode.Sketching && 
                    ControlModes.ControlMode != ControlMode.BlockedByGUI) 
                {
                    selectToggle.value = false;
                }
            }).Every(500);

            // Clear button
            clearButton.clicked += () =>
            {
                Modification.Annotations.Sketching.ClearSketch(sketchBlock, true, false);
            };

            // Point source toggle
            pointSourceToggle.value = true;
            // The toggle starts on, which maps to Cursor; off maps to QController. Its initial
            // value is set before registration, so SetPointSource is not called at bind time.
            pointSourceToggle.RegisterValueChangedCallback(evt =>
            {
                Modification.Annotations.Sketching.SetPointSource(evt.newValue == true
                    ? SketchingPointSource.Cursor
                    : SketchingPointSource.QController);
            });
            // Visible toggle
            visibleToggle.RegisterValueChangedCallback(evt =>
            {
                if (evt.newValue)
                {
                    sketchBlock.Show();
                }
                else
                {
                    sketchBlock.Hide();
                }
            });

            // Color Picker
            colorButton.clicked += () => { };
            var icon = view.ColorPickerButton.Icon;
            // The icon colour is re-read from SelectedColor every 200 ms rather than through an
            // event. A colour set through the static setters below therefore appears on this
            // block's icon within that interval.
            colorButton.schedule.Execute(() => { icon.style.backgroundColor = sketchBlock.SelectedColor; })
                .Every(200);

            // Thickness
            sketchThickness.value = sketchBlock.SelectedThickness;
            // While dragging, every slider change is sent with a final argument of false. When
            // pointer capture ends, the last slider value is sent once more, with the block passed
            // in as callback user data.
            sketchThickness.RegisterValueChangedCallback(evt =>
            {
                Modification.Annotations.AnnotationsBlocksActionsAPI.ChangeSketchBlockThickness(sketchBlock,
                    evt.newValue, false);
            });
            sketchThickness.RegisterCallback<PointerCaptureOutEvent, AnnotationSketchBlock>(
                (evt, block) =>
                {
                    Modification.Annotations.AnnotationsBlocksActionsAPI
                        .ChangeSketchBlockThickness(block, sketchThickness.value, false);
                }, sketchBlock);
        }

        /// <summary>
        /// Returns a key-down handler that unticks the given toggle on Escape. On the sketch select
        /// toggle, this fires that toggle's change handler and so returns to View mode.
        /// </summary>
        static EventCallback<KeyDownEvent> PressEscapeToGoBackToViewMode(Toggle select) =>
            evt => { if (evt.keyCode == KeyCode.Escape) { select.value = false; } };

        /// <summary>
        /// Same as the Escape handler, but it triggers on a right mouse button press.
        /// </summary>
        static EventCallback<MouseDownEvent> PressRightClickToGoBackToViewMode(Toggle select) =>
            evt => { if (evt.button == (int)MouseButton.RightMouse) { select.value = false; } };

        /// <summary>
        /// The starting text is written before the change callback is registered, so that
        /// assignment never reaches ChangeName. Every later value change calls ChangeName with the
        /// field's current text. The same field is returned so callers can chain more callbacks, as
        /// the callout binder does.
        /// </summary>
        private static TextField RegisterNameCallbackV2(TextField textField, AnnotationBaseBlock baseBlock,
            string newText)
        {
            var field = textField;

            field.value = newText;

            field.RegisterValueChangedCallback(evt =>
            {
                Modification.Annotations.AnnotationsBlocksActionsAPI.ChangeName(baseBlock, field.value, true);
            });

            return field;
        }

        private static void RegisterImage(AnnotationImageBlock annotationImageBlock)
        {
            // The image control's BlockName is passed as the TextField itself, whereas the other
            // controls pass BlockName.TextFieldElement.
            RegisterNameCallbackV2(((ImageBlockControl) annotationImageBlock.VisualElement).BlockName, annotationImageBlock, 
                annotationImageBlock.Name);
            
            GuiImageViewerCallbacks.RegisterAnnotationImageBlockCallbacks(annotationImageBlock);
         
            // Runs once at bind time, after the image viewer callbacks are attached.
            Modification.Annotations.AnnotationsBlocksActionsAPI.ChangeImageBlockPath(annotationImageBlock, false);
        }

        private static void RegisterNote(AnnotationNoteBlock noteBlock)
        {
            // Unlike the other binders, no initial text is written to these fields, and the name
            // edit calls ChangeName directly rather than going through RegisterNameCallbackV2.
            var view = (NoteBlockControl)noteBlock.VisualElement;

            var noteText = view.TextFieldNoteContent;
            var noteName = view.TextFieldNoteName;
            
            noteName.RegisterValueChangedCallback(evt =>
            {
                Modification.Annotations.AnnotationsBlocksActionsAPI.ChangeName(noteBlock, noteName.value, true);
            });

            noteText.RegisterValueChangedCallback(evt =>
            {
                Modification.Annotations.AnnotationsBlocksActionsAPI.ChangeText(noteBlock, noteText.value, true);
            });
        }

        private static void RegisterCallout(AnnotationCalloutBlock calloutBlock)
        {
            // Uses the block's typed Control property instead of casting VisualElement.
            var view = calloutBlock.Control;
            

            var renderToggle = view.renderToggle.Toggle;
            var calloutLabelSizeSlider = view.labelSizeSlider.BasicSlider;
            var calloutPointSizeSlider = view.pointSizeSlider.BasicSlider;
            var sphereCallout = view.sphereCallout.Button;
            var squareCallout = view.squareCallout.Button;
            var arrowCallout = view.arrowCallout.Button;

            // Focusing the name field points the gizmo at the callout's label interactable. The
            // block arrives as callback user data, so the lambda reads it from its parameter.
            RegisterNameCallbackV2(view.BlockName.TextFieldElement, calloutBlock, calloutBlock.Name)
                .RegisterCallback<FocusInEvent, AnnotationCalloutBlock>(
                    (evt, callout) => 
                    { 
                        SelectionAPI.GizmoTargetWorldInteractable(callout.LabelWorldInteractable);
                    }, calloutBlock);

            //CALLOUT TEXT SIZE SLIDER LOCKER
            calloutLabelSizeSlider.RegisterValueChangedCallback(evt =>
            {
                // Value changes only set LabelSize locally while the slider moves. The server push
                // happens on mouse up below, so a drag sends one update instead of one per step.
                calloutBlock.LabelSize = evt.newValue;
            });
            
            //CALLOUT TEXT SIZE SLIDER PUBLIC UPDATE
            calloutLabelSizeSlider.RegisterCallback<MouseUpEvent>( evt =>
            {
                BlocksServer.PushAnnotationToServerAndAllClients(calloutBlock.Annotation);
            });
            
            //CALLOUT POINT SIZE SLIDER LOCKER
            calloutPointSizeSlider.RegisterValueChangedCallback(evt =>
            {
                // The slider value is scaled by 0.01; for example, 50 gives a PointSize of 0.5.
                // That same value becomes the uniform world scale on the point's
                // GameObjectRescaler.
                calloutBlock.PointSize = evt.newValue * 0.01f;
                
                calloutBlock.Point.GetComponent<MelveNex.Core.Components.GameObjectRescaler>()
                    .UniformWorldScale = calloutBlock.PointSize;
            });
            
            //CALLOUT POINT SIZE SLIDER PUBLIC UPDATE
            calloutPointSizeSlider.RegisterCallback<MouseUpEvent>( evt =>
            {
                BlocksServer.PushAnnotationToServerAndAllClients(calloutBlock.Annotation);
            });
            
            //CALLOUT RENDER TOGGLE
            renderToggle.value = calloutBlock.Render;
            renderToggle.RegisterValueChangedCallback(evt =>
            {
                calloutBlock.Render = renderToggle.value;
            });

            // The three shape buttons differ only in the geometry they pass to
            // ChangeCalloutShapeAtTheBase.
            sphereCallout.clicked += () =>
            {
                Modification.Annotations.AnnotationsBlocksActionsAPI.ChangeCalloutShapeAtTheBase(calloutBlock,
                    AnnotationsCalloutGeometry.Sphere, true);
            };
            squareCallout.clicked += () =>
            {
                Modification.Annotations.AnnotationsBlocksActionsAPI.ChangeCalloutShapeAtTheBase(calloutBlock,
                    AnnotationsCalloutGeometry.Cube, true);
            };
            arrowCallout.clicked += () =>
            {
                Modification.Annotations.AnnotationsBlocksActionsAPI.ChangeCalloutShapeAtTheBase(calloutBlock,
                    AnnotationsCalloutGeometry.Arrow, true);
            };
        }

        internal static void SetSelectedSketchColor(Color currentColor)
        {
            // Changes only the local colour, which that block's 200 ms icon poll then shows.
            _selectedAnnotationSketchBlock.SelectedColor = currentColor;
        }

        internal static void SetSelectedSketchColorAndPush(Color currentColor)
        {
            _selectedAnnotationSketchBlock.SelectedColor = currentColor;
            // Sets the colour, then sends the whole annotation to the server and all clients.
            BlocksServer.PushAnnotationToServerAndAllClients(_selectedAnnotationSketchBlock.Annotation);
        }
    }
}
