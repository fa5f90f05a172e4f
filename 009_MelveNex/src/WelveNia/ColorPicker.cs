/*
 * Builds a colour picker panel from a UXML template and keeps its controls in step: three channel
 * sliders, a 2D gradient area, a radial hue ring, a hex text field and current and previous colour
 * swatches. Each input path turns its value into 0–255 channel values on the sliders and then
 * calls SyncAllFromColorBars, which redraws every control from those values and runs the
 * registered change actions. The R, G and B properties are the shared state: each reads its
 * channel from its own slider but writes it into all three, so every slider can paint its gradient
 * with the other two channels. The hue ring radius depends on layout, so it is recomputed whenever
 * it is still NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia
{
    public class ColorPicker : WelveNixVisualElementContainer
    {
        readonly ColorSlider _redColorBar;
        readonly ColorSlider _greenColorBar;
        readonly ColorSlider _blueColorBar;
        readonly ColorSlider2D _gradientBar;
        readonly ColorSlider2D _hueBar;
        float _hueRadius;
        /// <summary>
        /// Channel value on a 0–255 scale that the red slider owns; the setter copies it into all
        /// three sliders so the green and blue bars draw their gradients with the current red, and
        /// G and B follow the same pattern.
        /// </summary>
        float R
        {
            get => _redColorBar.R;
            set
            {
                _redColorBar.R = value;
                _greenColorBar.R = value;
                _blueColorBar.R = value;
            }
        }

        float G
        {
            get => _greenColorBar.G;
            set
            {
                _redColorBar.G = value;
                _greenColorBar.G = value;
                _blueColorBar.G = value;
            }
        }

        float B
        {
            get => _blueColorBar.B;
            set
            {
                _redColorBar.B = value;
                _greenColorBar.B = value;
                _blueColorBar.B = value;
            }
        }

        /// <summary>
        /// The getter divides the 0–255 channels back to 0–1, so R=255, G=128, B=0 gives (1, 0.502,
        /// 0). The setter first pushes the colour into the sliders, then redraws everything and
        /// notifies listeners.
        /// </summary>
        public Color RGB
        {
            get
            {
                var rgb = new Color(R / 255, G / 255, B / 255);
                return rgb;
            }
            set
            {
                SyncColorSlidersFromColor(value);
                SyncAllFromColorBars();
            }
        }

        public Color SelectedColor
        {
            get => RGB;
            set => RGB = value;
        }

        public readonly WelveNia.InputControls.TextFields.TextFieldSingleLine HexadecimalInput;
        readonly WelveNia.InputControls.Buttons.IconButtonWithLabel _currentColorIconButton;
        public readonly WelveNia.InputControls.Buttons.IconButtonWithLabel PreviousColorIconButton;
        /// <summary>
        /// Invoked in the order they were added, at the end of each SyncAllFromColorBars call.
        /// </summary>
        List<Action> _onColorChangedActions = new List<Action>();

        /// <summary>
        /// Extra gap in pixels added to the panel width when ClosePanel slides the panel out to the
        /// left.
        /// </summary>
        const int
            PanelMargin = 20
            ;


        #region Init

        public ColorPicker()
        {
            // Only the first child of the instantiated template is kept as this element's content,
            // and the queries below rely on the element names inside it.
            var colorPopup = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/InputControls/color-popup.uxml").Instantiate()
                .Children().First();

            Add(colorPopup);
            AddToClassList("transition-panel");

            //Query panel elements
            _redColorBar = this.Q<ColorSlider>("red-color-bar");
            _greenColorBar = this.Q<ColorSlider>("green-color-bar");
            _blueColorBar = this.Q<ColorSlider>("blue-color-bar");
            _gradientBar = this.Q<ColorSlider2D>("gradient-bar");
            _hueBar = this.Q<ColorSlider2D>("hue-bar");
            HexadecimalInput = this.Q<WelveNia.InputControls.TextFields.TextFieldSingleLine>("hexadecimal-input");
            _currentColorIconButton = this.Q<WelveNia.InputControls.Buttons.IconButtonWithLabel>("current-color-icon-button");
            PreviousColorIconButton = this.Q<WelveNia.InputControls.Buttons.IconButtonWithLabel>("previous-color-icon-button");

            //Initialize all properties files
            _redColorBar.SetValueTo(100);
            _blueColorBar.SetValueTo(150);
            _greenColorBar.SetValueTo(100);
            SyncAllFromColorBars();

            // Runs before the ring texture is drawn. If layout has not happened yet the radius can
            // still be NaN here, and it is computed again on a later sync.
            PostInit();
            _hueBar.UpdateGradientSliderTextureWithRadialHue();

            // Registered last so that setting the initial values above does not trigger the sync
            // callbacks.
            RegisterCallbacks();
        }

        /// <summary>
        /// Actions are kept for the lifetime of the picker, and an action added twice runs twice on
        /// every change.
        /// </summary>
        public void RegisterActionOnValueChanged(Action action)
        {
            _onColorChangedActions.Add(action);
        }

        /// <summary>
        /// Computes the radius first if layout was not ready earlier, so the dragger lands on the
        /// snapping ring.
        /// </summary>
        void MoveDraggerPositionToHue(Color c)
        {
            if (float.IsNaN(_hueRadius))
            {
                SetHueRadius();
            }

            _hueBar.MoveDraggerPositionToHUE(c, _hueRadius);
        }

        /// <summary>
        /// Moves the panel next to panelAttachedTo, inside either the XR right panel or the
        /// standard panels area, and only then places the hue dragger at the hue of currentColor;
        /// the channel sliders keep their values.
        /// </summary>
        public async Task OpenColorPicker(Color currentColor, VisualElement panelAttachedTo)
        {
            VisualElement panelAreaToTeleport;

            if (AppConfig.Platform == Platform.XR)
            {
                panelAreaToTeleport = UIToolkitElements.XRPrimaryRightPanel;
            }
            else
            {
                panelAreaToTeleport = UIToolkitElements.PanelsArea;
            }

            await MoveElementToPosition(panelAreaToTeleport, panelAttachedTo, RelativePosition.Left);
            MoveDraggerPositionToHue(currentColor);
        }

        public override async Task ClosePanel()
        {
            if (resolvedStyle != null)
            {
                // Slides the panel left by its own width plus the margin while it fades out, so a
                // 300px panel moves to x = -320.
                var closedPanelTranslationOverride = -resolvedStyle.width - PanelMargin;
                style.translate = new Translate(closedPanelTranslationOverride, 0, 0);
            }

            style.opacity = 0;

            // Removal waits for the transition so the slide and fade can play, and base.ClosePanel
            // runs only after the element has left the hierarchy.
            await WaitForTransitionToEnd();
            RemoveFromHierarchy();
            await base.ClosePanel();
        }

        #endregion

        #region Callbacks

        private void RegisterCallbacks()
        {
            // Clicking either swatch makes its tint colour the selected colour again.
            PreviousColorIconButton.Button.clicked += () => { RGB = PreviousColorIconButton.Icon.style.unityBackgroundImageTintColor.value; };
            _currentColorIconButton.Button.clicked += () => { RGB = _currentColorIconButton.Icon.style.unityBackgroundImageTintColor.value; };
            //Slider Callbacks
            _redColorBar.slider.RegisterValueChangedCallback(_ => { SyncAllFromColorBars(); });
            _greenColorBar.slider.RegisterValueChangedCallback(_ => { SyncAllFromColorBars(); });
            _blueColorBar.slider.RegisterValueChangedCallback(_ => { SyncAllFromColorBars(); });

            // A press on the area picks the colour under the pointer at once, while the move
            // handler below acts only during a drag.
            _gradientBar._areaBar.RegisterCallback<PointerDownEvent>(evt =>
            {
                SyncColorSlidersFromGradient(_gradientBar);
                SyncAllFromColorBars();
            });
            // ReSharper disable once PossibleNullReferenceException
            _gradientBar.dragElement.RegisterCallback<PointerMoveEvent>(evt =>
            {
                if (!_gradientBar.isDragging)
                {
                    return;
                }

                SyncColorSlidersFromGradient(_gradientBar);
                SyncAllFromColorBars();
            });

            _hueBar._areaBar.RegisterCallback<PointerDownEvent>(_ => { SyncFromHueBar(); });
            _hueBar.dragElement.RegisterCallback<PointerMoveEvent>(_ =>
            {
                if (!_hueBar.isDragging)
                {
                    return;
                }

                SyncFromHueBar();
            });

            // The text is typed without a leading '#', which is added before parsing. An
            // unparsable value marks the field as an error and leaves the colour unchanged.
            HexadecimalInput.TextFieldElement.RegisterValueChangedCallback(evt =>
                {
                    var hexadecimalValue = evt.newValue;
                    var color = new Color();
                    var success = ColorUtility.TryParseHtmlString("#" + hexadecimalValue, out color);
                    if (!success)
                    {
                        HexadecimalInput.SetHelpState(WelveNia.InputControls.TextFields.HelpState.Error);
                        return;
                    }

                    HexadecimalInput.SetHelpState(WelveNia.InputControls.TextFields.HelpState.None);

                    SyncColorSlidersFromColor(color);
                    // Passing false stops the hex field from being rewritten with the normalised
                    // RGBA text while the user is still typing in it.
                    SyncAllFromColorBars(false);
                }
            );
        }

        #endregion

        #region Behaviour

        void PostInit()
        {
            SetHueRadius();
        }

        void SetHueRadius()
        {
            // Half the ring area width minus half the dragger width keeps the dragger centre
            // inside the area, so a 200px area with a 20px dragger gives 90. Before layout the
            // widths can be NaN, and then the snapping ring stays unset until a later attempt.
            _hueRadius = _hueBar._areaBar.worldBound.width / 2 - _hueBar.dragElement.worldBound.width / 2;
            if (!float.IsNaN(_hueRadius))
            {
                _hueBar._dragger.SetSnappingRing(_hueRadius);
            }
        }

        void SyncAllFromColorBars(bool updateHexadecimalFields = true)
        {
            (R, G, B) = (R, G, B);
            var currentColor = new Color(R / 255, G / 255, B / 255);
            _redColorBar.UpdateGradientSliderTexture();
            _greenColorBar.UpdateGradientSliderTexture();
            _blueColorBar.UpdateGradientSliderTexture();
            _gradientBar.UpdateGradientAndMoveDragger(currentColor);

            if (float.IsNaN(_hueRadius))
            {
                SetHueRadius();
            }

            MoveDraggerPositionToHue(currentColor);

            if (updateHexadecimalFields)
            {
                // Set without notify so the hex callback does not parse the text and start another
                // sync. The text includes the alpha pair, so pure red becomes FF0000FF.
                HexadecimalInput.TextFieldElement.SetValueWithoutNotify(ColorUtility.ToHtmlStringRGBA(currentColor));
                HexadecimalInput.SetHelpState(WelveNia.InputControls.TextFields.HelpState.None);
            }

            _currentColorIconButton.Icon.style.unityBackgroundImageTintColor = currentColor;

            //Invoke Registered Actions
            foreach (var onColorChangedAction in _onColorChangedActions)
            {
                onColorChangedAction();
            }
        }


        void SyncColorSlidersFromGradient(ColorSlider2D colorSlider2D)
        {
            SyncColorSlidersFromColor(colorSlider2D.Color);
        }

        void SyncColorSlidersFromColor(Color color)
        {
            // Converts 0–1 components to whole 0–255 values by truncating, so 0.5 becomes 127, not
            // 128.
            var (tmpR, tmpG, tmpB) = ((int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255));
            (R, G, B) = (tmpR, tmpG, tmpB);

            // Set without notify so no slider callback fires and nothing re-enters
            // SyncAllFromColorBars; callers run the sync themselves.
            _redColorBar.slider.SetValueWithoutNotify(tmpR);
            _greenColorBar.slider.SetValueWithoutNotify(tmpG);
            _blueColorBar.slider.SetValueWithoutNotify(tmpB);
        }

        void SyncFromHueBar()
        {
            // Takes only the hue from the ring and keeps the current saturation and value. With a
            // current colour of (1, 0.5, 0.5) and a hue of 1/3 from the ring, the result is (0.5,
            // 1, 0.5).
            Color.RGBToHSV(_hueBar.Color, out var newH, out _, out _);
            Color.RGBToHSV(RGB, out _, out var newS, out var newV);

            _hueBar.Color = Color.HSVToRGB(newH, newS, newV);

            SyncColorSlidersFromGradient(_hueBar);
            SyncAllFromColorBars();
        }


        #endregion

        #region UXML

        [Preserve]
        public new class UxmlFactory : UxmlFactory<ColorPicker, UxmlTraits>
        {
        }

        [Preserve]
        // ReSharper disable once HollowTypeName
        public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                // Runs PostInit again after the UXML attributes are applied, which recomputes the
                // hue radius.
                base.Init(ve, bag, cc);
                ((ColorPicker)ve).PostInit();
            }
        }

        #endregion
    }
}
