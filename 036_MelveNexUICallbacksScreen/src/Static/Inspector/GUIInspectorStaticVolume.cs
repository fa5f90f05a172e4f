using MelveNex.API.Content.Modification;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.MelveNexContent;

using MelveNex.API.Selection;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using WelveNia.InputControls.Buttons;
using WelveNia.NavigationalControls.Sliders;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    /// <summary>
    /// Inspector callbacks for the selected volume. Each handler returns early when no volume is
    /// selected, so controls can be changed with an empty selection without throwing.
    /// </summary>
    internal static class GUIInspectorStaticVolume
    {
        /// <summary>
        ///     Registers the volume inspector's callbacks, then keeps the time slider, the
        ///     cross-section toggle and the gradient previews in step with the selected volume every
        ///     150 ms.
        /// </summary>
        internal static void RegisterVolumeCallbacks()
        {
            RegisterCallbackChange3DTexture(UIToolkitElements.VolumeTimeSlider);
            RegisterCallbackCrossSectionPlaneIsActive(UIToolkitElements.VolumeCrossSectionIsActive);
            RegisterCallbackSetRaymarchingSteps();
            RegisterCallbackVolumeThreshold(UIToolkitElements.VolumeThreshold.RangeSlider);
            RegisterCallbackParticlesEffects();
            UIToolkitElements.GradientPickerButton.ForEach(button => RegisterCallbackGradientPicker(button.Button));

            UIToolkitElements.VolumeInspector.schedule.Execute(() =>
            {
                UpdateValueAndHighValueVolumeTimeSlider(UIToolkitElements.VolumeTimeSlider);
                UpdateVolumeCrossSectionIsActive(UIToolkitElements.VolumeCrossSectionIsActive);
                UIToolkitElements.GradientPickerButton.ForEach(button => UpdateGradientFieldFromGo(button.Button));
            }).Every(150);
        }

        /// <summary>
        ///     Updates the gradient field from the game object.
        /// </summary>
        /// <param name="button">The Button for the gradient field.</param>
        private static void UpdateGradientFieldFromGo(Button button)
        {
            var go = GlobalSelector.LastSelectedVolume?.GameObject;
            if (go == null)
            {
                return;
            }

            var meshRenderer = go.GetComponentInChildren<MeshRenderer>();

            if (meshRenderer == null)
            {
                Debug.LogError("Volume mesh renderer is missing");

                return;
            }

            // The transfer-function texture on the shared material doubles as the gradient
            // preview; the cast assumes _TFTex holds a Texture2D.
            var gradient = (Texture2D)meshRenderer.sharedMaterial.GetTexture("_TFTex");
            var icon = button.Q("icon");

            icon.style.backgroundImage = gradient;
        }


        /// <summary>
        ///     Registers a callback for changing the 3D texture in the provided VolumeTimeSlider.
        /// </summary>
        /// <param name="volumeTimeSlider">The VolumeTimeSlider to register the callback for.</param>
        private static void RegisterCallbackChange3DTexture(SliderStandard volumeTimeSlider)
        {
            volumeTimeSlider.INTSlider.RegisterValueChangedCallback(evt =>
            {
                if (GlobalSelector.LastSelectedVolume == null)
                {
                    return;
                }

                GameObjectManipulation.Change3DTexture(GlobalSelector.LastSelectedVolume, evt.newValue, true);
            });
        }

        /// <summary>
        ///     Registers a callback for the VolumeCrossSectionIsActive toggle in the Inspector GUI.
        /// </summary>
        /// <param name="volumeCrossSectionIsActive">The toggle representing the VolumeCrossSectionIsActive status.</param>
        private static void RegisterCallbackCrossSectionPlaneIsActive(Toggle volumeCrossSectionIsActive)
        {
            volumeCrossSectionIsActive.RegisterValueChangedCallback(evt =>
            {
                if (GlobalSelector.LastSelectedVolume == null)
                {
                    return;
                }

                GameObjectManipulation.SetActiveCrossSectionPlane(
                    GlobalSelector.LastSelectedVolume,
                    volumeCrossSectionIsActive.value,
                    true);
            });
        }

        /// <summary>
        ///     Updates the value and high value of the volume time slider.
        /// </summary>
        /// <param name="volumeTimeSlider">The volume time slider to update.</param>
        private static void UpdateValueAndHighValueVolumeTimeSlider(SliderStandard volumeTimeSlider)
        {
            if (GlobalSelector.LastSelectedVolume == null)
            {
                return;
            }

            // Static volumes have a single slice, so the time slider keeps whatever range and
            // value it already has.
            if (GlobalSelector.LastSelectedVolume.volumeType == MelveNexVolume.VolumeType.Static)
            {
                return;
            }

            // Slices are zero-based, so 10 slices give a slider range of 0 to 9.
            volumeTimeSlider.SetHighValue(GlobalSelector.LastSelectedVolume.NumberTimeSlices - 1);
            volumeTimeSlider.SetValue(GlobalSelector.LastSelectedVolume.ActiveTimeSlice);
        }

        /// <summary>
        ///     Updates the value of the volume cross section is active toggle.
        /// </summary>
        /// <param name="volumeCrossSectionIsActive">The toggle to update.</param>
        private static void UpdateVolumeCrossSectionIsActive(Toggle volumeCrossSectionIsActive)
        {
            if (GlobalSelector.LastSelectedVolume == null)
            {
                return;
            }

            volumeCrossSectionIsActive.value = GlobalSelector.LastSelectedVolume.VolumeState.CutPlaneIsActive;
        }


        /// <summary>
        ///     Registers a callback for the VolumeNumSteps value change event.
        /// </summary>
        /// <remarks>
        ///     This method registers a callback for the VolumeNumSteps value change event. It retrieves the
        ///     UIToolkitElements.VolumeNumSteps value from the evt parameter and calls the ChangeRayMarchingNumberOfSteps method
        ///     with the selected volume and the retrieved value.
        /// </remarks>
        private static void RegisterCallbackSetRaymarchingSteps()
        {
            UIToolkitElements.VolumeNumSteps.RegisterValueChangedCallback(evt =>
            {
                var selectedVolume = GlobalSelector.LastSelectedVolume;

                // Read from the field rather than evt.newValue; both hold the new value inside a
                // value-changed callback.
                var volumeNumberOfSteps = UIToolkitElements.VolumeNumSteps.value;

                if (selectedVolume == null)
                {
                    return;
                }

                GameObjectManipulation.ChangeRayMarchingNumberOfSteps(selectedVolume, volumeNumberOfSteps);
            });
        }

        /// <summary>
        ///     Registers a callback for the MinMaxSlider control to handle changes in volume threshold.
        /// </summary>
        /// <param name="volumeThreshold">The MinMaxSlider control.</param>
        private static void RegisterCallbackVolumeThreshold(MinMaxSlider volumeThreshold)
        {
            void ChangeVolumeThreshold(ChangeEvent<Vector2> evt)
            {
                if (GlobalSelector.LastSelectedVolume == null)
                {
                    return;
                }

                GameObjectManipulation.ChangeSharedMaterialThreshold(GlobalSelector.LastSelectedVolume, evt.newValue);
            }

            volumeThreshold.RegisterValueChangedCallback(ChangeVolumeThreshold);

            UIToolkitElements.RollbackVolumeThreshold.clicked += ResetVolumeThreshold;

            // Polls every 150 ms so the slider follows threshold changes made elsewhere.
            // SetValueWithoutNotify keeps this sync from triggering ChangeVolumeThreshold and
            // writing the same value back to the material.
            UIToolkitElements.VolumeThreshold.schedule.Execute(() =>
            {
                if (GlobalSelector.LastSelectedVolume == null)
                {
                    return;
                }

                volumeThreshold.SetValueWithoutNotify(GlobalSelector.LastSelectedVolume.VolumeThreshold);
            }).Every(150);

            void ResetVolumeThreshold()
            {
                // Vector2.up is (0, 1), the full threshold range. Unlike the other handlers this
                // has no selection check.
                GameObjectManipulation.ChangeSharedMaterialThreshold(GlobalSelector.LastSelectedVolume, Vector2.up);

                // Assigning value raises a change event, so the material update may run a second
                // time with the same range.
                UIToolkitElements.VolumeThreshold.RangeSlider.value = Vector2.up;
            }
        }

        private static void RegisterCallbackParticlesEffects()
        {
            UIToolkitElements.ParticlesSourceWidth.BasicSlider.RegisterValueChangedCallback(evt =>
            {
                if (GlobalSelector.LastSelectedVolume == null)
                {
                    return;
                }

                // Property names must match the exposed properties in the visual effect graph
                // exactly, including the space in "speed multiplier".
                GlobalSelector.LastSelectedVolume.visualEffect.SetFloat("spawnSize",
                    UIToolkitElements.ParticlesSourceWidth.BasicSlider.value);
            });

            UIToolkitElements.ParticlesSourceLocation.BasicSlider.RegisterValueChangedCallback(evt =>
            {
                if (GlobalSelector.LastSelectedVolume == null)
                {
                    return;
                }

                GlobalSelector.LastSelectedVolume.visualEffect.SetFloat("spawnPosition",
                    UIToolkitElements.ParticlesSourceLocation.BasicSlider.value);
            });

            UIToolkitElements.ParticlesSpeedMultiplier.BasicSlider.RegisterValueChangedCallback(evt =>
            {
                if (GlobalSelector.LastSelectedVolume == null)
                {
                    return;
                }

                GlobalSelector.LastSelectedVolume.visualEffect.SetFloat("speed multiplier",
                    UIToolkitElements.ParticlesSpeedMultiplier.BasicSlider.value);
            });

            UIToolkitElements.ParticlesSpawnRate.BasicSlider.RegisterValueChangedCallback(evt =>
            {
                if (GlobalSelector.LastSelectedVolume == null)
                {
                    return;
                }

                // The cast to ushort drops the fraction and wraps values above 65535 before they
                // are widened to uint.
                GlobalSelector.LastSelectedVolume.visualEffect.SetUInt("spawnRate",
                    (ushort)UIToolkitElements.ParticlesSpawnRate.BasicSlider.value);
            });
        }

        private static void RegisterCallbackGradientPicker(Button button)
        {
            button.clicked += () =>
            {
            };
        }
    }
}
