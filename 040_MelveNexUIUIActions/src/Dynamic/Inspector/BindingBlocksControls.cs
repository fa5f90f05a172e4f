/*
 * Wires each annotation block's inspector controls to the block's properties and to app actions
 * when the block's UI is built. BindAnnotationBlockActionsToVisualElements is the entry point: it
 * sets up the block dropdown and then dispatches on the concrete block type to a Register method.
 * Many bindings are two-way property bindings; the rest are click handlers and repeating scheduler
 * polls. The polls keep selection, pen mode, summon availability and colour icons in step with
 * global state instead of reacting to events. Sketch blocks share static state, so the pen-control
 * visibility of one sketch control can affect the polling of another.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.API.App.Routines.Mods;
using MelveNex.API.Selection;
using MelveNex.AppState;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.HyperLink;
using MelveNex.UI.InputControls.ControllerBehaviours;
using MelveNex.UI.Settings;
using MelveNex.UI.UIActions.DeepLinkingUI;
using MelveNex.UI.UIActions.Dynamic.Dropdowns;
using QFSW.QC;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.UIElements.Experimental;

namespace MelveNex.UI.UIActions.Dynamic.Inspector
{
    public static class BindingBlocksControls
    {
        private static AnnotationSketchBlock _selectedAnnotationSketchBlock;

        public static void BindAnnotationBlockActionsToVisualElements(AnnotationBaseBlock block)
        {
            // The dropdown is set up for every block before the type switch, so even a video
            // block, which has no case body, still gets its dropdown.
            var blocksDropdown = new BlocksDropdown();
            blocksDropdown.SetUpAnnotationBlockDropdown(block);
            // Pattern cases are tested top to bottom; a type not listed falls through to the error
            // log and gets only the dropdown.
            switch (block)
            {
                case AnnotationCalloutBlock block0:
                    RegisterCallout(block0);
                    break;
                case AnnotationImageBlock block1:
                    RegisterImage(block1);
                    break;
                case AnnotationNoteBlock block2:
                    RegisterNote(block2);
                    break;
                case AnnotationVideoBlock block3:
                    break;
                case AnnotationViewBlock block4:
                    RegisterView(block4);
                    break;
                case AnnotationSketchBlock block5:
                    RegisterSketch(block5);
                    break;
                case AnnotationClipBlock block6:
                    RegisterClip(block6);
                    break;
                case AnnotationSensorBlock block7:
                    RegisterSensor(block7);
                    break;
                default:
                    Debug.LogError("Unexpected AnnotationBlockType found while binding UI elements");
                    break;
            }
        }
        
        private static void RegisterSensor(AnnotationSensorBlock sensorBlock)
        {
            // Controls are looked up by element name, so "selector" and "value" must exist in the
            // sensor block's visual tree.
            var button = sensorBlock.VisualElement.Q<Button>("selector");
            var probeValue = sensorBlock.VisualElement.Q<Label>("value");
            // The button's caption shows the current sensing attribute, and the same button is
            // handed to the dropdown setup.
            button.text = sensorBlock.SensingAttribute;
            BlocksDropdown.SetUpAttributeSensingBlockDropdown(sensorBlock, button);
        }

        

        internal static void ReadProbeValueEnabledState(Label probeValue, AnnotationSensorBlock probeSensor)
        {
            var enabledInHierarchy = probeValue.enabledInHierarchy;
        }
        
        /// <summary>
        /// Makes the select toggle mirror global selection: checking it selects this block,
        /// unchecking it selects the annotation's content, and a 200 ms poll pulls the toggle back
        /// in line when selection changes elsewhere.
        /// </summary>
        private static void RegisterSelectButton(AnnotationBaseBlock block, WelveNia.InputControls.Buttons.IconButtonWithLabel button)
        {
            // Starts unchecked; the first poll tick sets the real state.
            button.Toggle.value = false;
            button.Toggle.RegisterValueChangedCallback(evt =>
            {
                button.SetActive(evt.newValue);
                if (evt.newValue)
                {
                    // Selection tasks are discarded rather than awaited, so the callback returns
                    // at once.
                    _ = SelectionAPI.SelectBlock(block);
                }
                else
                {
                    _ = SelectionAPI.SelectContent(block.Annotation.AnnotatedContent);
                }
            });
            button.Toggle.schedule.Execute(() =>
            {
                var selected = GlobalSelector.IsSelected(block);
                button.SetActive(selected);
                // SetValueWithoutNotify is used so that correcting the toggle does not fire the
                // callback above, which would issue another selection request.
                if (button.Toggle.value != selected)
                {
                    button.Toggle.SetValueWithoutNotify(selected);
                }
            }).Every(200);
        }

        private static void RegisterClip(AnnotationClipBlock clipBlock)
        {
            RegisterSelectButton(clipBlock, clipBlock.Control.SelectButton);
            // ClipEnable, ClipShowHide and the name field are each bound to one clip property
            // through BindToProperty.
            clipBlock.Control.ClipEnable.BindToProperty(clipBlock, 
                () => clipBlock.IsEnabled);
            clipBlock.Control.ClipShowHide.BindToProperty(clipBlock, 
                () => clipBlock.IsVisible);
            clipBlock.Control.BlockNameTextFieldSingleLine.BindToProperty(clipBlock, 
                () => clipBlock.Name);
        }

        private static void RegisterNote(AnnotationNoteBlock noteBlock)
        {
            // The block's VisualElement is cast to a NoteBlockControl; a note block with any other
            // element type throws an InvalidCastException here.
            var blockVisualElement = (WelveNia.Container.Blocks.NoteBlockControl)noteBlock.VisualElement;
            var noteElement = blockVisualElement.LabelNoteContent;
            
            blockVisualElement.TextFieldSingleLineNoteName.BindToProperty(noteBlock, 
                () => noteBlock.Name);
            blockVisualElement.TextFieldSingleLineNoteContent.BindToProperty(noteBlock, 
                () => noteBlock.Text);
            
            // The content field reacts to every edit, and HyperLinkMethods gets both the old and
            // new text so it can process the link markup.
            blockVisualElement.TextFieldSingleLineNoteContent.TextFieldElement.RegisterValueChangedCallback(
                evt =>
                {
                    HyperLinkMethods.ProcessTextInput(evt.previousValue, evt.newValue, blockVisualElement);
                });
            
            // Local helper that gives links in the rendered note label a hover look by rewriting
            // the colour inside the label's rich text.
            void HandleLinkStyles(Label label)
            {
                label.RegisterCallback<PointerOverLinkTagEvent>( evt =>
                {
                    var currentText = label.text;
                    var linkId = evt.linkID;

                    var hoverLinkColor = "#086168";
                    
                    // Handle link hover style
                    label.AddToClassList("hover-mouse-symbol");
                
                    // Update color of the hovered link to hover color
                    string pattern = $@"<link=""{linkId}""[^>]*><color=#([A-Fa-f0-9]{{6}})";
                    // The rewrite acts on the label's current text, so it builds on whatever
                    // earlier hover or leave rewrites left there.
                    label.text = Regex.Replace(currentText, pattern, match =>
                        match.Value.Replace("#" + match.Groups[1].Value, hoverLinkColor));
                });
                label.RegisterCallback<PointerOutLinkTagEvent>(_ =>
                {
                    var currentText = label.text;

                    var linkColor = "#649D9F";
                    // This pattern has no link anchor: on leaving, every "#" followed by six hex
                    // digits anywhere in the label is set to the link colour. That reverts the
                    // hovered link along with any other colour code in the text.
                    string pattern = "#([A-Fa-f0-9]{6})";
                    
                    // Remove link hover style
                    label.RemoveFromClassList("hover-mouse-symbol");
                    
                    // Reset all colors back to the link color
                    label.text = Regex.Replace(currentText, pattern, linkColor);
                });
            }
            
            // Pointer-up on a link tag is routed to the shared hyperlink handler; the hover
            // styling is attached afterwards on the same label.
            noteElement.RegisterCallback<PointerUpLinkTagEvent>(AnnotationsBlocksActionsAPI.HyperlinkOnPointerUp);
            HandleLinkStyles(noteElement);
        }

        private static void RegisterCallout(AnnotationCalloutBlock block)
        {
            block.Control.BlockName.BindToProperty(block, 
                () => block.Name);
            RegisterSelectButton(block, block.Control.SelectButton);
            // Label size, point size and render are two-way bound; the three shape buttons below
            // write BlockPointShape directly with no selection step.
            block.Control.labelSizeSlider.BindToProperty(block, 
                () => block.LabelSize);
            block.Control.pointSizeSlider.BindToProperty(block, 
                () => block.PointSize);
            block.Control.renderToggle.BindToProperty(block, 
                () => block.Render);
            block.Control.sphereCallout.Button.clicked += () =>
            {
                block.BlockPointShape = CalloutBlockPointShape.Sphere;
            };
            block.Control.squareCallout.Button.clicked += () =>
            {
                block.BlockPointShape = CalloutBlockPointShape.Square;
            };
            block.Control.arrowCallout.Button.clicked += () =>
            {
                block.BlockPointShape = CalloutBlockPointShape.Arrow;
            };
        }

        /// <summary>
        /// Returns a key handler that unchecks the given toggle on Escape. Through a handler like
        /// the one in RegisterSelectButton, that unchecking would select the annotated content
        /// again.
        /// </summary>
        private static EventCallback<KeyDownEvent> PressEscapeToGoBackToViewMode(Toggle select)
        {
            return evt =>
            {
                if (evt.keyCode == KeyCode.Escape)
                {
                    select.value = false;
                }
            };
        }

        /// <summary>
        /// Same as the Escape helper, but for a mouse press; button index 1 is the right mouse
        /// button in Unity.
        /// </summary>
        private static EventCallback<MouseDownEvent> PressRightClickToGoBackToViewMode(Toggle select)
        {
            return evt =>
            {
                if (evt.button == 1) // Right Click
                {
                    select.value = false;
                }
            };
        }

        private static void RegisterImage(AnnotationImageBlock annotationImageBlock)
        {
            var blockVisualElement = (WelveNia.Container.Blocks.ImageBlockControl)annotationImageBlock.VisualElement;

            // The viewer callbacks are registered before ChangeImageBlockPath runs, and that call
            // gets false as its second argument.
            GuiImageViewerCallbacks.RegisterAnnotationImageBlockCallbacks(annotationImageBlock);
            AnnotationsBlocksActionsAPI.ChangeImageBlockPath(annotationImageBlock, false);
        }

        private static void RegisterSketch(AnnotationSketchBlock sketchBlock)
        {
            var sketchBlockControl = sketchBlock.Control;
            
            sketchBlockControl.BlockName.BindToProperty(sketchBlock, 
                () => sketchBlock.Name);
            sketchBlockControl.ShowToggle.BindToProperty(sketchBlock,
                () => sketchBlock.IsActive);
            // Undo and redo act through the shared SketchAtPointer instance, so the block is
            // selected and the selection awaited first, which makes the action apply after this
            // block is selected.
            sketchBlockControl.UndoButton.Button.clicked += async () =>
            {
                await SelectionAPI.SelectBlock(sketchBlock);
                SketchAtPointer.Instance.Undo();
            };
            
            sketchBlockControl.RedoButton.Button.clicked += async () =>
            {
                await SelectionAPI.SelectBlock(sketchBlock);
                SketchAtPointer.Instance.Redo();
            };

            // All four mode buttons go through PenModeButtonClicked, which handles toggling off
            // and selection.
            sketchBlockControl.PenModeFreeHandButton.Button.clicked += () => PenModeButtonClicked(sketchBlock, PenMode.HandDrawingFreehand);
            sketchBlockControl.PenModePointWiseButton.Button.clicked += () =>
                PenModeButtonClicked(sketchBlock, PenMode.HandDrawingPointwise);
            sketchBlockControl.PenModeStraightLineButton.Button.clicked += () =>
                PenModeButtonClicked(sketchBlock, PenMode.HandDrawingLine);
            sketchBlockControl.PenModeEraserButton.Button.clicked += () => PenModeButtonClicked(sketchBlock, PenMode.Eraser);

            // Every 100 ms, a sketch block that is no longer selected is forced into ViewMode, and
            // the buttons are redrawn from the block's mode. Deselecting a block therefore ends
            // drawing within one tick.
            sketchBlockControl.schedule.Execute(() =>
            {
                if (!GlobalSelector.IsSelected(sketchBlock))
                {
                    sketchBlock.ActivePenMode = PenMode.ViewMode;
                }
                SetGUIPenModeFromBlock(sketchBlock, sketchBlockControl);
            }).Every(100);
            
            // A block that has never had a mode is moved to ViewMode before its buttons are drawn,
            // because SetGUIPenModeFromBlock throws on Undefined. This runs before the first
            // scheduled poll tick.
            if (sketchBlock.ActivePenMode == PenMode.Undefined)
            {
                sketchBlock.ActivePenMode = PenMode.ViewMode;
                SetGUIPenModeFromBlock(sketchBlock, sketchBlockControl);
            }
            // CastToMesh and PenDistance are static, so every sketch block's controls read and
            // write the same two values.
            sketchBlockControl.CastToggle.BindToStaticProperty(() => AnnotationSketchBlock.CastToMesh);
            sketchBlockControl.schedule.Execute(() =>
            {
                // While pen controls are hidden, the poll skips its work, so it does not show the
                // distance slider that HidePenControls just hid.
                if (_penControlsHidden)
                {
                    return;
                }
                // The distance slider is shown only when CastToMesh is false.
                sketchBlockControl.PenDistanceSlider
                    .style.display = AnnotationSketchBlock.CastToMesh ? DisplayStyle.None : DisplayStyle.Flex;
                
            }).Every(100);
            sketchBlockControl.PenDistanceSlider.BindingToStaticProperty(() => AnnotationSketchBlock.PenDistance);
            // The colour button keeps a checked state that BindNewColorPicker reads to decide
            // between opening and closing the picker.
            sketchBlockControl.ColorPickerButton.RegisterToggleState();
            sketchBlockControl.ColorPickerButton.Button.clicked += 
                async () =>
                {
                    await SelectionAPI.SelectBlock(sketchBlock);
                    await BindNewColorPicker(sketchBlockControl, sketchBlock);
                };
            // The colour button icon is tinted with the block's pen colour every 200 ms, so
            // colours set elsewhere show up without an event.
            sketchBlockControl.ColorPickerButton.schedule.Execute(() =>
            {
                sketchBlockControl.ColorPickerButton.Icon.style.unityBackgroundImageTintColor = sketchBlock.PenColor;
            }).Every(200);
            sketchBlockControl.PenSizeSlider.BindToProperty(sketchBlock,
                () => sketchBlock.PenSize);
        }

        /// <summary>
        /// Runs the mode buttons as a group of toggles. Example: with Freehand active, clicking
        /// Freehand sets ViewMode and returns. With Pointwise active, clicking Line first stops the
        /// open polyline, selects the block if needed, then sets Line.
        /// </summary>
        private static void PenModeButtonClicked(AnnotationSketchBlock block, PenMode penMode)
        {
            // An unfinished pointwise polyline is closed before any mode change, including
            // toggling Pointwise off.
            if (block.ActivePenMode == PenMode.HandDrawingPointwise)
            {
                SketchAtPointer.Instance.StopPolyline();
            }
            
            if (penMode == block.ActivePenMode)
            {
                block.ActivePenMode = PenMode.ViewMode;
                return;
            }
            
            // Only drawing modes need the block selected; the selection request is not awaited, so
            // the mode is set at once.
            if (penMode != PenMode.ViewMode && (!GlobalSelector.IsSelected(block)))
            {
                _ = SelectionAPI.SelectBlock(block);
            }

            block.ActivePenMode = penMode;
        }

        /// <summary>
        /// Opens a new colour picker when the colour button's state is checked, and closes the
        /// current one when it is not.
        /// </summary>
        private static async Task BindNewColorPicker(WelveNia.Container.Blocks.SketchBlockControl sketchBlockControl, AnnotationSketchBlock block)
        {
            // Yields once before reading ToggleStateChecked, so the branch sees the toggle state
            // after the current click handling has returned.
            await Task.Yield();
            if (sketchBlockControl.ColorPickerButton.ToggleStateChecked)
            {
                // A new picker is built on each open, starting from the block's current pen colour
                // and placed with absolute positioning.
                sketchBlockControl.ColorPicker = new WelveNia.ColorPicker()
                {
                    pickingMode = PickingMode.Position,
                    style =
                    {
                        position = Position.Absolute,
                    },
                    RGB = block.PenColor
                };
                

                await sketchBlockControl.ColorPicker.OpenColorPicker(block.PenColor,
                    sketchBlockControl.ColorPickerButton.parent);
                // Each value change writes straight to the block's pen colour, so the brush
                // updates live while the picker is open.
                sketchBlockControl.ColorPicker.RegisterActionOnValueChanged(() =>
                {
                    ChangeBrushColor(block, sketchBlockControl);
                });
                // Closing the panel unchecks the button, so the next click takes the opening
                // branch again.
                sketchBlockControl.ColorPicker.RegisterOnClosePanelAction(() => ChangeBrushColorAndExit(sketchBlockControl), WelveNia.WelveNixVisualElementContainer.PanelLocation.Up);
                // The picker's previous-colour icon shows the colour the pen had when the picker
                // opened.
                sketchBlockControl.ColorPicker.PreviousColorIconButton.Icon.style.unityBackgroundImageTintColor = block.PenColor;
            }
            else
            {
                await sketchBlockControl.ColorPicker.ClosePanel();
            }
        }
        
        private static void ChangeBrushColor(AnnotationSketchBlock block, WelveNia.Container.Blocks.SketchBlockControl control)
        {
            block.PenColor = control.ColorPicker.SelectedColor;
        }

        private static void ChangeBrushColorAndExit(WelveNia.Container.Blocks.SketchBlockControl control)
        {
            control.ColorPickerButton.ToggleStateChecked = false;
            // Clears the button's active look as well as its checked state.
            control.ColorPickerButton.SetActive(false, false);
        }

        /// <summary>
        /// Shows the block's pen mode on the buttons. A drawing mode turns on only its own button
        /// and does not turn the others off, whereas ViewMode turns all four off. Undefined or
        /// unknown modes throw.
        /// </summary>
        private static void SetGUIPenModeFromBlock(AnnotationSketchBlock block, WelveNia.Container.Blocks.SketchBlockControl sketchBlockControl)
        {
            switch (block.ActivePenMode)
            {
                case PenMode.HandDrawingFreehand:
                    sketchBlockControl.PenModeFreeHandButton.SetActive(true, true);
                    break;
                case PenMode.HandDrawingPointwise:
                    sketchBlockControl.PenModePointWiseButton.SetActive(true, true);
                    break;
                case PenMode.HandDrawingLine:
                    sketchBlockControl.PenModeStraightLineButton.SetActive(true, true);
                    break;
                case PenMode.Eraser:
                    sketchBlockControl.PenModeEraserButton.SetActive(true, true);
                    break;
                case PenMode.ViewMode:
                    sketchBlockControl.PenModeFreeHandButton.SetActive(false, true);
                    sketchBlockControl.PenModePointWiseButton.SetActive(false, true);
                    sketchBlockControl.PenModeStraightLineButton.SetActive(false, true);
                    sketchBlockControl.PenModeEraserButton.SetActive(false, true);
                    break;
                case PenMode.Undefined:
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(block.ActivePenMode),
                        block.ActivePenMode, null);
            }
            // Eraser and ViewMode hide the colour, size, distance and cast controls; the three
            // line modes show them.
            HidePenControls(sketchBlockControl, block.ActivePenMode is PenMode.Eraser or PenMode.ViewMode);
        }

        /// <summary>
        /// Shared by every sketch control: whichever control last called HidePenControls decides
        /// whether all of their distance-slider polls are skipped.
        /// </summary>
        private static bool _penControlsHidden = false;
        private static void HidePenControls(WelveNia.Container.Blocks.SketchBlockControl sketchBlockControl, bool hide)
        {
            _penControlsHidden = hide;
            sketchBlockControl.CastToggle.style.display =
                hide ? DisplayStyle.None : DisplayStyle.Flex;
            
            sketchBlockControl.ColorPickerButton.style.display =
                hide ? DisplayStyle.None : DisplayStyle.Flex;
                        
            sketchBlockControl.PenSizeSlider.style.display = 
                hide ? DisplayStyle.None : DisplayStyle.Flex;
                        
            // The distance slider is hidden here along with the rest, while its own 100 ms poll is
            // paused by the flag set above.
            sketchBlockControl.PenDistanceSlider.style.display = 
                hide ? DisplayStyle.None : DisplayStyle.Flex;
        }

        private static void RegisterView(AnnotationViewBlock block)
        {
            var viewBlockControl = block.Control;
            
            viewBlockControl.BlockName.BindToProperty(block, 
                () => block.Name);
            viewBlockControl.ShowToggle.BindToProperty(block,
                () => block.Visible);
            // The thumbnail is linked right after the capture call returns, so it shows the
            // block's Thumbnail as it stands at that moment.
            viewBlockControl.CaptureButton.Button.clicked += () =>
            {
                AnnotationsBlocksActionsAPI.Capture(block);
                block.LinkTexture2DToVisualElement(block.Thumbnail, viewBlockControl);
            };
            viewBlockControl.ZoomButton.RegisterButtonActionAndRememberIt( () => UIActionsViewBlocks.ZoomTo(block));
            // The summon button is enabled only during a collaborative session; a 200 ms poll
            // keeps it in step as sessions start and end.
            viewBlockControl.SummonButton.schedule.Execute(() =>
            {
                viewBlockControl.SummonButton.SetEnabledAndChildren(UserState.UserInCollaborativeSession);
            }).Every(200);
            viewBlockControl.SummonButton.Button.clicked += () =>
            {
                // Stores the click time as Unix milliseconds in UTC.
                block.SetToBeSummonedTimeStamp(new System.DateTimeOffset(System.DateTime.UtcNow).ToUnixTimeMilliseconds());
            };
            viewBlockControl.ShareButton.Button.clicked += () =>
            {
                // The link refresh is not awaited, so UpdateControl runs right away, and the
                // expiry in days comes from the applied collaboration settings.
                _ = DeepLinkingUIActions.RefreshSharingLink(block, SettingsAppState.AppliedSettings.Collab.SharingLinkExpirationDays.Value);
                viewBlockControl.UpdateControl(block);
            };
            viewBlockControl.RefreshLinkButton.Button.clicked += () => _ = DeepLinkingUIActions.RefreshSharingLink(block, SettingsAppState.AppliedSettings.Collab.SharingLinkExpirationDays.Value);
            // Copy and QR code read block.SharingLink at click time, so they use whatever link the
            // latest refresh has stored.
            viewBlockControl.CopyLinkButton.Button.clicked += () =>
                DeepLinkingUIActions.CopySharingLinkToClipboard(block.SharingLink);
            viewBlockControl.ShowCodeButton.Button.clicked += () =>
                DeepLinkingUIActions.ShowQRCodePopup(block.SharingLink);
        }
    }
}
