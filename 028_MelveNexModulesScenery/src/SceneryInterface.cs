/*
 * Keeps the scene's colour theme, background and floor choices in static fields and pushes each
 * one to the scene whenever it is set. Each setter stores its value and calls the matching Apply
 * method, which takes materials and objects from a cached SceneryHelper. Changing the theme
 * reapplies both the background and the floor. With no SceneryHelper in the scene only the main
 * camera changes. A floor height set at such a time is kept but never moved into place later,
 * since ApplyFloor does not touch the position.
 */
using MelveNex.Core.Data.Settings;
using UnityEngine;

namespace MelveNex.Modules.Scenery
{
    /// <summary>
    /// The scene's look: colour theme, what the camera shows behind the contents and the floor.
    /// Each setting is kept and applied at once to the main camera, the skybox and the objects
    /// held by the scene's SceneryHelper (when the scene has one).
    /// </summary>
    public static class SceneryInterface
    {
        private static readonly Color DarkBackground = new Color(0.12f, 0.12f, 0.13f, 1f);
        private static readonly Color LightBackground = new Color(0.86f, 0.87f, 0.89f, 1f);

        /// <summary>
        /// A passthrough camera clears to transparent black so the device's camera feed shows.
        /// </summary>
        private static readonly Color PassthroughBackground = new Color(0f, 0f, 0f, 0f);

        private static ColorTheme _colorTheme = ColorTheme.Default;
        private static CameraBackground _cameraBackground = CameraBackground.SkyboxWithMountains;
        private static Floor _floor = Floor.GridLinesTransparent;
        private static float _floorVerticalPosition;

        private static SceneryHelper _helper;

        private static SceneryHelper Helper
        {
            get
            {
                // Unity's == null is also true for a destroyed helper, so the lookup runs again
                // after a scene change. While the scene has no helper, every access searches anew.
                if (_helper == null)
                {
                    _helper = Object.FindObjectOfType<SceneryHelper>();
                }

                return _helper;
            }
        }

        public static ColorTheme ColorTheme
        {
            get => _colorTheme;
            set
            {
                _colorTheme = value;
                ApplyCameraBackground();
                ApplyFloor();
            }
        }

        public static CameraBackground CameraBackground
        {
            get => _cameraBackground;
            set
            {
                _cameraBackground = value;
                ApplyCameraBackground();
            }
        }

        public static Floor Floor
        {
            get => _floor;
            set
            {
                _floor = value;
                ApplyFloor();
            }
        }

        /// <summary>
        /// World height of the floor.
        /// </summary>
        public static float FloorVerticalPosition
        {
            get => _floorVerticalPosition;
            set
            {
                _floorVerticalPosition = value;
                // Only y changes; the floor keeps its x and z.
                var floor = Helper != null ? Helper.floor : null;
                if (floor != null)
                {
                    var position = floor.transform.position;
                    floor.transform.position = new Vector3(position.x, value, position.z);
                }
            }
        }

        private static bool IsDark => _colorTheme == ColorTheme.Dark;

        private static void ApplyCameraBackground()
        {
            var helper = Helper;
            // Any other background, Passthrough among them, makes the camera clear to a solid
            // colour instead of the skybox.
            bool skybox = _cameraBackground == CameraBackground.Skybox || _cameraBackground == CameraBackground.SkyboxWithMountains;

            if (helper != null)
            {
                // The skybox material follows the theme even when the camera does not show it, so
                // switching back to a skybox shows the matching one.
                var skyboxMaterial = IsDark ? helper.skyboxDark : helper.skyboxLight;
                if (skyboxMaterial != null)
                {
                    RenderSettings.skybox = skyboxMaterial;
                }

                if (helper.horizonMountains != null)
                {
                    // The mountains are shown only for SkyboxWithMountains, but their material
                    // follows the theme either way.
                    helper.horizonMountains.SetActive(_cameraBackground == CameraBackground.SkyboxWithMountains);
                    var mountainsRenderer = helper.horizonMountains.GetComponent<Renderer>();
                    var mountainsMaterial = IsDark ? helper.mountainsDark : helper.mountainsLight;
                    if (mountainsRenderer != null && mountainsMaterial != null)
                    {
                        mountainsRenderer.sharedMaterial = mountainsMaterial;
                    }
                }
            }

            var camera = Camera.main;
            // Without a main camera, the helper's objects above have still been updated.
            if (camera == null) return;

            camera.clearFlags = skybox ? CameraClearFlags.Skybox : CameraClearFlags.SolidColor;
            // Dark with a solid background clears to (0.12, 0.12, 0.13). Passthrough ignores the
            // theme and clears to transparent black.
            camera.backgroundColor = _cameraBackground == CameraBackground.Passthrough
                ? PassthroughBackground
                : IsDark ? DarkBackground : LightBackground;
        }

        private static void ApplyFloor()
        {
            var helper = Helper;
            if (helper == null || helper.floor == null) return;

            // None hides the floor and picks no material, so the renderer keeps its last one.
            helper.floor.SetActive(_floor != Floor.None);

            var material = _floor switch
            {
                Floor.GridCheckers => IsDark ? helper.floorGridCheckersDark : helper.floorGridCheckersLight,
                Floor.GridLines => IsDark ? helper.floorGridLinesDark : helper.floorGridLinesLight,
                Floor.GridLinesTransparent => IsDark ? helper.floorGridLinesTransparentDark : helper.floorGridLinesTransparentLight,
                _ => null
            };

            var floorRenderer = helper.floor.GetComponent<Renderer>();
            if (floorRenderer != null && material != null)
            {
                floorRenderer.sharedMaterial = material;
            }
        }
    }
}
