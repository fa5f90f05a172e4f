/*
 * Registers the inspector callbacks for static content: the subheader controls, the static mesh
 * options and the volume callbacks. The subheader controls are the visibility toggle, the go-to
 * buttons, the gizmo panels, name editing and transforms. Each two-way control pairs an event
 * callback, which pushes user input into the current selection, with a scheduler poll (100–500
 * ms), which pulls state back into the control. This lets the selection change without any
 * callback being registered again. The gizmo setup runs twice, once for the quick bar panel and
 * once for the inspector panel, and each run has its own button map and ChangeGizmoTo closure.
 * RegisterStaticDataCallbacks is the only entry point.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using MelveNex.API.App.Routines;
using MelveNex.API.Content.Modification;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.UIToolkitMelveNex;
using WelveNia.Advanced;
using WelveNia.Container;
using Plugins.elleLin.API;
using UnityEngine;
using UnityEngine.UIElements;
using TransformGizmoAPI = MelveNex.API.App.Routines.TransformGizmoAPI;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
   public static class GUIInspectorStaticData
   {
        internal static void RegisterStaticDataCallbacks()
        {
            RegisterSubheaderInspectorCallbacks();
            GUIInspectorStaticMesh.RegisterCallbackRollbacks();
            GUIInspectorStaticMesh.RegisterCallbackMeshColorPicker();
            UIToolkitElements.MeshColorPickerButton.Button.schedule.Execute(() => 
                GUIInspectorStaticMesh.UpdateColorFieldFromGo(UIToolkitElements.MeshColorPickerButton.Button)).Every(150);
            
            UIToolkitElements.FlipInsideOut.BindToStaticProperty(() => 
                InspectorControls.SelectedStaticMeshIsInverted);

            // Checking the box adds a clipping plane under the user space to the last selected
            // static mesh, refreshes that mesh space's clipping list and then sets IsTopoClipping
            // on the mesh state. Unchecking it destroys the clipping topology.
            UIToolkitElements.IsTopography.RegisterValueChangedCallback(evt =>
            {
                if (evt.newValue)
                {
                    var meshData = GlobalSelector.LastSelectedStaticMesh;
                    ClippingPrimitivesAPI.AddClippingPlaneToMesh(meshData,MelveNexHierarchy.UserSpace);
                    GUIInspector.UpdateClippingPrimitivesList(meshData.Space);
                    meshData.MeshState.IsTopoClipping = evt.newValue;
                }
                else
                {
                    ClippingPrimitivesAPI.DestroyClippingTopology();
                }
            });
          
            UIToolkitElements.IsTranslucent.BindToStaticProperty(() => 
                InspectorControls.SelectedStaticMeshIsTranslucent);

            UIToolkitElements.MeshCellsAndVertices.schedule.Execute(GUIInspectorStaticMesh.UpdateMeshProperties).Every(150);

            GUIInspectorStaticVolume.RegisterVolumeCallbacks();
        }

        private static void RegisterSubheaderInspectorCallbacks()
        {
            UIToolkitElements.HideShowQuickAccess.Toggle
               .RegisterValueChangedCallback(evt => 
            {
                // Skips the server sync when the state already matches. This happens each time the
                // 100 ms poll below sets the toggle from that same state, so the poll never causes
                // a sync.
                if (GlobalSelector.SelectedContent.BaseState.IsActive == evt.newValue)
                {
                    return;
                }
                
                StateModifierAndServerSync.ChangeIsActive(
                    GlobalSelector.SelectedContent.BaseState,
                    evt.newValue);
            });
            
            UIToolkitElements.HideShowQuickAccess.schedule.Execute(() =>
            {
                if (GlobalSelector.SelectedContent == null)
                {
                    return;
                }
                
                UIToolkitElements.HideShowQuickAccess.Toggle.value = 
                  GlobalSelector.SelectedContent.BaseState.IsActive;
                
            }).Every(100);
            
            UIToolkitElements.GoToObjectButtons.ForEach(GoTo);
            
            // Adds each gizmo panel as a child of the button that opens it. That pair is then
            // passed both to RegisterGizmoCallbacks and to the show/hide handlers below.
            UIToolkitElements.OpenGizmoHandlersQB.Add(UIToolkitElements.GizmoQuickBarControlQB);
            UIToolkitElements.OpenGizmoHandlersInspector.Add(UIToolkitElements.GizmoQuickBarControlInspector);
            
            RegisterGizmoCallbacks(UIToolkitElements.GizmoQuickBarControlQB, UIToolkitElements.OpenGizmoHandlersQB);
            RegisterGizmoCallbacks(UIToolkitElements.GizmoQuickBarControlInspector, UIToolkitElements.OpenGizmoHandlersInspector); 
            
            UIToolkitElements.OpenGizmoHandlersQB.Button.clicked += () =>
            {
                QuickbarV2.ShowOrHideInspectorControl(
                    (QuickBarPanel)UIToolkitElements.GizmoQuickBarControlQB, UIToolkitElements.OpenGizmoHandlersQB);
            };
            
            UIToolkitElements.OpenGizmoHandlersInspector.Button.clicked += () =>
            {
                QuickbarV2.ShowOrHideInspectorControl(
                    (QuickBarPanel)UIToolkitElements.GizmoQuickBarControlInspector, UIToolkitElements.OpenGizmoHandlersInspector);
            };
            
            // In delayed mode the field commits its value only on Enter or loss of focus, so the
            // bound name is not rewritten on every keystroke.
            UIToolkitElements.InspectorTargetGameObjectName.TextFieldElement.isDelayed = true;
            UIToolkitElements.InspectorTargetGameObjectName.BindToStaticProperty(() => 
                InspectorControls.SelectedContentName);
            
            // Pointer events pass through the name field at first. The EditName toggle is what
            // switches it into editing.
            UIToolkitElements.InspectorTargetGameObjectName.pickingMode = PickingMode.Ignore;
            
            // When the edit toggle is turned off, the typed text becomes the content's name. The
            // explorer list view, if there is one, is then rebuilt so it shows the new name.
            void ToggleEditContentName()
            {
                if (UIToolkitElements.EditName.ToggleStateChecked)
                {
                    UIToolkitElements.InspectorTargetGameObjectName.ActivateField();
                }
                else
                {
                    UIToolkitElements.InspectorTargetGameObjectName.DeactivateField();
                    GlobalSelector.SelectedContent.BaseState.SetName(UIToolkitElements.InspectorTargetGameObjectNameTextField.value);
                    GlobalSelector.SelectedContent.ExplorerListView?.Rebuild();
                }
            }
            
            UIToolkitElements.EditName.RegisterToggleState(ToggleEditContentName);
            
            GUIInspectorTransform.RegisterTransforms(UIToolkitElements.TransformControls);
        }

        private static void RegisterGizmoCallbacks(
            GizmoQuickBarControl control,
            WelveNia.InputControls.Buttons.IconButtonWithLabel buttonThatOpensTheControl)
        {
            // This value is set before the change callback exists, so it does not resize the
            // gizmo. The platform assignment below runs after registration and does resize it: on
            // XR the value goes from 0.5 to 2 and ChangeGizmoSize(2) fires. An unlisted platform
            // keeps 0.5, and because the value does not change, nothing fires.
            control.GizmoSizeSlider.BasicSlider.value = .5f;
            
            control.GizmoSizeSlider.BasicSlider.RegisterValueChangedCallback(evt =>
            {
                TransformGizmoAPI.ChangeGizmoSize(evt.newValue);
            });
            
            control.GizmoSizeSlider.BasicSlider.value = AppConfig.Platform switch
            {
                Platform.ComputerEditor => 3f,
                Platform.ComputerStandalone => 1f,
                Platform.XR => 2f,
                _ => control.GizmoSizeSlider.BasicSlider.value,
            };
            
            control.Gizmo2DToggle.Toggle.RegisterValueChangedCallback(evt =>
            {
                // ComputerEditor, ComputerStandalone and any unlisted platform share the default
                // branch. Only XR logs a warning instead of switching to a 2D gizmo.
                switch (AppConfig.Platform)
                {
                    case Platform.ComputerEditor:
                    case Platform.ComputerStandalone:
                    default:
                    TransformGizmoAPI.ChangeRLDGizmoTo2D(evt.newValue);
                        break;
                    case Platform.XR:
                        Debug.LogWarning("2D transform gizmo not implemented for XR.");
                        break;
                }
            });
            
            control.GizmoLocalToggle.Toggle.RegisterValueChangedCallback(evt =>
            {
                switch (AppConfig.Platform)
                {
                    case Platform.ComputerEditor:
                    case Platform.ComputerStandalone:
                    default:
                        TransformGizmoAPI.ChangeRLDTransformSpace(evt.newValue);
                        break;
                    case Platform.XR:
                        Debug.LogWarning("Switching between local and world transform gizmo not implemented for XR.");
                            break;
                }
            });
            
            // ChangeGizmoTo indexes this map, so every type passed to it must be one of these four
            // keys. Any other type makes the lookup throw KeyNotFoundException.
            Dictionary<TransformGizmoType, WelveNia.InputControls.Buttons.IconButtonWithLabel> gizmoButtons = new()
            {
                { TransformGizmoType.Move, control.GizmoMoveButton },
                { TransformGizmoType.Rotate, control.GizmoRotateButton },
                { TransformGizmoType.Scale, control.GizmoScaleButton },
                { TransformGizmoType.None, control.GizmoNoneButton }
            };
            
            // Every 150 ms, takes the gizmo type that TransformGizmoAPI reports when it differs
            // from the type this control last recorded. A change made through the other panel's
            // copy of these controls, or anywhere else, is then mirrored here.
            buttonThatOpensTheControl.schedule.Execute(() =>
            {
                TransformGizmoType currentGizmo = TransformGizmoAPI.ActiveTransformGizmoType;
                
                if (currentGizmo == control.ActiveGizmoType)
                {
                    return;
                }
                
                ChangeGizmoTo(currentGizmo);
            }).Every(150);

            control.GizmoMoveButton.Button.clicked += () => ChangeGizmoTo(TransformGizmoType.Move);
            control.GizmoRotateButton.Button.clicked += () => ChangeGizmoTo(TransformGizmoType.Rotate);
            control.GizmoScaleButton.Button.clicked += () => ChangeGizmoTo(TransformGizmoType.Scale);
            control.GizmoNoneButton.Button.clicked += () => ChangeGizmoTo(TransformGizmoType.None);

            // Records the type first, so the next poll sees no difference and does not call this
            // again. It then marks the button active, switches the gizmo, and puts the chosen
            // tool's icon on the open button; for None it uses the panel's own icon instead.
            void ChangeGizmoTo(TransformGizmoType gizmoType)
            {
                control.ActiveGizmoType = gizmoType;
                var gizmoButton = gizmoButtons[gizmoType];
                gizmoButton.SetActive(true);

                TransformGizmoAPI.ChangeGizmo(gizmoType);
                
                buttonThatOpensTheControl.Icon.style.backgroundImage =
                    gizmoType == TransformGizmoType.None ?
                    control.Icon.style.backgroundImage :
                    gizmoButton.Icon.style.backgroundImage;
            }
        }

        private static void GoTo(WelveNia.InputControls.Buttons.IconButtonWithLabel button)
        {
            // Acts only on the standalone platform and only for a right mouse press, where it
            // calls FocusSelection(false). Other mouse buttons and other platforms are ignored
            // here.
            button.Button.RegisterCallback<MouseDownEvent>(evt =>
            {
                if (AppConfig.Platform != Platform.ComputerStandalone)
                {
                    return;
                }
                
                if (evt.button != (int)MouseButton.RightMouse)
                {
                    return;
                }
                
                CameraActions.FocusSelection(false);
            });
            
            // A click passes true only on the standalone platform. There, a click and a
            // right-press therefore call the two different FocusSelection variants.
            button.Button.clicked += () => CameraActions.FocusSelection(AppConfig.Platform == Platform.ComputerStandalone);
            
            button.ControlHideMode = UIControlsHideType.Hide;
            // Off the standalone platform, the button is checked every 500 ms and hidden while
            // nothing is selected. On standalone this code never hides it.
            if (AppConfig.Platform != Platform.ComputerStandalone)
                button.schedule.Execute(() =>
                {
                    if (GlobalSelector.SelectedContent == null)
                    {
                        button.HideControl();
                    }
                    else
                    {
                        button.ShowControl(false);
                    }
                }).Every(500);
        }
   }
}
