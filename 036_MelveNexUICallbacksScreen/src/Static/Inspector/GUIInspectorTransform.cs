/*
 * Binds the inspector's transform control to the selected content: a relative size slider,
 * position/rotation/scale text fields, world or model scale buttons, and a rollback button.
 * Text-field edits write the Unity transform and then copy it into BaseState, and the rollback
 * button pushes state to the server. On non-Quest platforms, hovering the rollback button previews
 * the reset. It snapshots the transform, applies the reset, and marks the move with a sphere and
 * curved line. Leaving the button restores the snapshot unless the button was clicked. The static
 * fields carry that snapshot between the enter and leave handlers.
 */
using System;
using MelveNex.API.Content.Modification;
using MelveNex.API.Content.Server.State;
using MelveNex.API.Selection;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.MelveNexRoutines.UIToolkitControlsExtensions;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Routines;
using MelveNex.UI.UIActions;
using WelveNia.InputControls.TextFields;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    internal static class GUIInspectorTransform
    {
        /// <summary>
        /// Snapshot of local position, rotation (as Euler angles) and scale taken on pointer enter
        /// and restored on pointer leave.
        /// </summary>
        private static Vector3 _tempLocalPosition;
        private static Vector3 _tempLocalRotation;
        private static Vector3 _tempLocalScale;
        /// <summary>
        /// Content the hover preview acts on, kept so pointer leave restores that same object even
        /// if the selection changed meanwhile.
        /// </summary>
        private static MelveNexContentBase _tempContent;
        /// <summary>
        /// True while a hover preview is active and should be undone on leave. A click sets it
        /// false so the reset stays.
        /// </summary>
        private static bool _moveBack;
        /// <summary>
        /// Marker sphere at the pre-reset position, destroyed on pointer leave.
        /// </summary>
        private static GameObject _tempSphere;

        public static void RegisterTransforms(WelveNia.Advanced.TransformControl transformControl)
        {
            RegisterTransformSizeSlider(transformControl);
            RegisterTransformTextFields(transformControl);
            RegisterTransformRollback(transformControl);
            RegisterProjectWorldOrModelScale(transformControl);
        }
        
        

        /// <summary>
        /// The slider is relative. Each change applies only the step newValue - previousValue, so 0
        /// → 0.2 → 0.5 applies 0.2 then 0.3.
        /// </summary>
        private static void RegisterTransformSizeSlider(WelveNia.Advanced.TransformControl transformControl)
        {
            var gameObjectSizeSlider = transformControl.sizeSlider;
            
            gameObjectSizeSlider.RegisterValueChangedCallback(_ =>  
            {
                // A new value of about zero is skipped, so snapping the slider back to 0 on
                // release does not apply a negative step and undo the resize.
                if (Math.Abs(_.newValue) < 1E-10)
                {
                    return;
                }
                var sizeMultiplier = _.newValue - _.previousValue;
                GameObjectManipulation.SetScale(GlobalSelector.SelectedContent, sizeMultiplier);
            });
            
            // On release the slider returns to 0 for the next drag, and a final SetScale with 0
            // and true ends the gesture.
            gameObjectSizeSlider.RegisterCallback<PointerCaptureOutEvent>(_ =>
            {
                gameObjectSizeSlider.value = 0;
                GameObjectManipulation.SetScale(GlobalSelector.SelectedContent, 0, true);
            });
            
            // Button method
            transformControl.rollbackSlider.Button.clicked += () =>
            {
                // Resets scale to (1,1,1) on the selected content and pushes its BaseState to the
                // server and all clients. Nothing happens with no selection.
                if (GlobalSelector.SelectedContent == null)
                {
                    return;
                }
                GlobalSelector.SelectedContent.Transform.localScale = Vector3.one;
                PushStateAPI.PushStateToServerAndAllClients(GlobalSelector.SelectedContent.BaseState);
            };
        }
        
        /// <summary>
        /// Each field group shows its getter's value, and each single field change rebuilds the
        /// whole vector from all three fields. Changes arriving while the group lacks focus, or
        /// with nothing selected, are ignored, so only user edits touch the transform.
        /// </summary>
        private static void RegisterTransformTextFields(WelveNia.Advanced.TransformControl transformControl)
        {
            var transformPosition = transformControl.transformPosition;
            var transformRotation = transformControl.transformRotation;
            var transformScale = transformControl.transformScale;
            
            transformPosition.UpdateTextFieldsFromVector3(GetLastSelectedVector3Position); 
            transformRotation.UpdateTextFieldsFromVector3(GetLastSelectedVector3Rotation);
            transformScale.UpdateTextFieldsFromVector3(GetLastSelectedVector3Scale);
            
            transformPosition.XYZFields.ForEach(textFieldInner =>
            {
                textFieldInner.RegisterValueChangedCallback(_ =>
                {
                    if (!transformPosition.IsFocused)
                    {
                        return;
                    }
                    
                    if (GlobalSelector.SelectedContent == null)
                    {
                        return;
                    }
                        
                    var melveNexContent = GlobalSelector.SelectedContent;
                    // Typed values are geo-located coordinates, converted into the content's Unity
                    // local position before use.
                    var newLocalPosition = GameObjectsMelveNexUtilities.GeoLocatedToUnityLocalPosition(transformPosition.GetValuesFromTextFields(out bool specialKeyWasPressed), GlobalSelector.SelectedContent);
                    
                    // With the special key held the typed values are an offset added to the
                    // current position, otherwise they replace it.
                    if (specialKeyWasPressed)
                    {
                        // Remove the converted origin so only the typed offset is applied.
                        newLocalPosition -= GameObjectsMelveNexUtilities.GeoLocatedToUnityLocalPosition(Vector3.zero, melveNexContent);
                        melveNexContent.Transform.localPosition += newLocalPosition.RoundedVector3();
                    }
                    else
                    {
                        melveNexContent.Transform.localPosition = newLocalPosition.RoundedVector3();
                    }

                    // Unity transform values are copied into BaseState after every edit so the
                    // serializable state matches what the user sees.
                    melveNexContent.BaseState.UnityTransformsToSerializableObject();
                });
            });
            
            transformRotation.XYZFields.ForEach(textFieldInner =>
            {
                textFieldInner.RegisterValueChangedCallback(_ =>
                {
                    if (!transformRotation.IsFocused)
                    {
                        return;
                    }
                    
                    if (GlobalSelector.SelectedContent == null)
                    {
                        return;
                    }

                    var melveNexContent = GlobalSelector.SelectedContent;
                    var newLocalEulerAngles = transformRotation.GetValuesFromTextFields(out bool specialKeyWasPressed);
                    
                    // With the special key held the typed angles are added, so current y 90 plus
                    // typed 15 gives 105. Otherwise they replace the angles.
                    if (specialKeyWasPressed)
                    {
                        melveNexContent.Transform.localEulerAngles = (melveNexContent.Transform.localEulerAngles + newLocalEulerAngles).RoundedVector3();
                    }
                    else
                    {
                        melveNexContent.Transform.localEulerAngles = newLocalEulerAngles.RoundedVector3();
                    }
                    
                    melveNexContent.BaseState.UnityTransformsToSerializableObject();
                });
            });
            
            transformScale.XYZFields.ForEach(textFieldInner =>
            {
                textFieldInner.RegisterValueChangedCallback(_ =>
                {
                    if (!transformScale.IsFocused)
                    {
                        return;
                    }
                    
                    if (GlobalSelector.SelectedContent == null)
                    {
                        return;
                    }
                    
                    var melveNexContent = GlobalSelector.SelectedContent;
                    var tempTransform = melveNexContent.Transform;
                    // The fields show localScale × ProjectScale (see GetLastSelectedVector3Scale),
                    // so typed values are divided back. Example: ProjectScale 10 and typed 2 give
                    // localScale 0.2.
                    var newLocalScale = transformScale.GetValuesFromTextFields(out bool specialKeyWasPressed) / melveNexContent.ProjectScale;
                    
                    if (specialKeyWasPressed)
                    {
                        tempTransform.localScale += newLocalScale.RoundedVector3();
                    }
                    else
                    {
                        tempTransform.localScale = newLocalScale.RoundedVector3();
                    }
                    
                    melveNexContent.BaseState.UnityTransformsToSerializableObject();
                });
            });
        }
        
        /// <summary>
        /// Returns the geo-located position, the same coordinate space the position edit handler
        /// reads back. It returns zero when nothing is selected or the content has no Space.
        /// </summary>
        private static Vector3 GetLastSelectedVector3Position()
        {
            var lastSelectedContent = GlobalSelector.SelectedContent;
            if (lastSelectedContent?.Space != null)
            {
                return lastSelectedContent.GetMelveNexContentGeoLocatedPosition();
            }
            else
            {
                return Vector3.zero;
            }
        }
        
        private static Vector3 GetLastSelectedVector3Rotation()
        {
            var lastSelectedContent = GlobalSelector.SelectedContent;
            if (lastSelectedContent?.Space != null)
            {
                // Returns localEulerAngles, matching what the edit handler writes.
                return lastSelectedContent.Transform.localEulerAngles;
            }
            else
            {
                return Vector3.zero;
            }
        }
        
        /// <summary>
        /// Multiplies by ProjectScale so the field shows scale in project units. It returns zero
        /// without a selection or Space.
        /// </summary>
        private static Vector3 GetLastSelectedVector3Scale()
        {
            var lastSelectedContent = GlobalSelector.SelectedContent;
            if (lastSelectedContent?.Space != null)
            {
                return lastSelectedContent.Transform.localScale * lastSelectedContent.ProjectScale;
            }
            else
            {
                return Vector3.zero;
            }
        }
        
        /// <summary>
        /// Each button awaits the scale change before marking itself active.
        /// </summary>
        private static void RegisterProjectWorldOrModelScale(WelveNia.Advanced.TransformControl transformControl)
        {
            // Register callbacks
            transformControl.worldScaleIconButton.Button.clicked += async () =>
            {
                await UIActionsSpaces.GoToScale(ProjectScaleMode.World);
                transformControl.worldScaleIconButton.SetActive(true, true);
            };
            
            transformControl.modelScaleIconButton.Button.clicked += async () =>
            {
                await UIActionsSpaces.GoToScale(ProjectScaleMode.Model);
                transformControl.modelScaleIconButton.SetActive(true, true);
            };
            
            // Schedule this method to verify that the scale is always consistent with the selected space.
            transformControl.schedule.Execute(() =>
            {
                if (GlobalSelector.LastSelectedSpace == null)
                {
                    return;
                }

                switch (GlobalSelector.LastSelectedSpace.ProjectScaleMode)
                {
                    case ProjectScaleMode.World:
                        transformControl.worldScaleIconButton.SetActive(true, true);
                        break;
                    case ProjectScaleMode.Model:
                        transformControl.modelScaleIconButton.SetActive(true, true);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }).Every(100);;

            // Model scale is the initial active button until the scheduled check runs.
            transformControl.modelScaleIconButton.SetActive(true, false);
        }

        private static void RegisterTransformRollback(WelveNia.Advanced.TransformControl transformControl)
        {
            var transformRollback = transformControl.transformRollback.Button;
            
            transformRollback.clicked += () =>
            {
                // Clearing _moveBack means the pointer-leave handler keeps this reset instead of
                // restoring the hover snapshot.
                GameObjectManipulation.ResetTransformToModifiers(null, true);
                _moveBack = false;
            };
            
            // On MetaQuest3 the button only resets on click, with no hover preview.
            if (MelveNex.Core.Data.AppConfig.Platform == MelveNex.Core.Data.Platform.MetaQuest3)
            {
                return;
            }

            // Shared by the enter and leave handlers. Each enter replaces it, so leave removes the
            // line from the latest hover.
            Action drawLine = null;
            transformRollback.RegisterCallback<PointerEnterEvent>(_ =>
            {
                var lastSelectedContent = GlobalSelector.SelectedContent;
                _tempContent = lastSelectedContent;
                if (lastSelectedContent == null)
                {
                    _moveBack = false;
                    return;
                }
                var transform = lastSelectedContent.Transform;
                
                _tempLocalPosition = transform.localPosition;
                // Rotation is stored as Euler angles and rebuilt with Quaternion.Euler on leave.
                _tempLocalRotation = transform.localRotation.eulerAngles;
                _tempLocalScale = transform.localScale;

                var originalPosition = transform.position;
                // Applies the reset for preview, capturing world positions before and after so the
                // marker and line can span the move.
                GameObjectManipulation.ResetTransformToModifiers(null, false);
                var newPosition = transform.position;
                _tempSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                _tempSphere.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                _tempSphere.transform.position = originalPosition;
                // SetParent keeps the world position by default, so the sphere stays at the
                // original spot while following the space container.
                _tempSphere.transform.SetParent(lastSelectedContent.Space.ContainerTransform);
                _tempSphere.GetComponent<MeshRenderer>().material.color = WelveNixColors.Green;
                var curvature = UnityEngine.Random.insideUnitSphere;
                
                drawLine = () => MelveNex.Core.MelveNexRoutines.Helpers.Shapes3D.PrimitivesDrawer.DrawStylizedCurvedLine(originalPosition, newPosition, curvature, WelveNixColors.Green, 0.2f, 0.15f);
                lastSelectedContent.AddActionToUpdateList(drawLine);
                
                _moveBack = true;
            });
            transformRollback.RegisterCallback<PointerLeaveEvent>(_ =>
            {
                // Leave without a matching enter, or after an enter with no selection, does
                // nothing.
                if (_tempContent == null)
                {
                    return;
                }
                if (_moveBack)
                {
                    _tempContent.Transform.localPosition = _tempLocalPosition;
                    _tempContent.Transform.localRotation = Quaternion.Euler(_tempLocalRotation);
                    _tempContent.Transform.localScale = _tempLocalScale;
                }
                
                _tempContent.RemoveActionFromUpdateList(drawLine);
                UnityEngine.Object.Destroy(_tempSphere);
            });
        }
    }
}
