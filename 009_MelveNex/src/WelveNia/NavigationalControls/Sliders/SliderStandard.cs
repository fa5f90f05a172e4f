/*
 * Wraps three Unity sliders (a float Slider, a SliderInt and a MinMaxSlider) from one UXML
 * template and shows only the one that matches the configured type, beside a read-only numeric
 * text field, an optional title and a reset button. The UXML factory builds the element through
 * the parameterless constructor, then UxmlTraits.Init copies the attributes into internal fields,
 * records the starting value and calls PostInit. PostInit pushes those fields into the active
 * slider and Redraw sets up the title and visibility. Afterwards SetValue and SetHighValue keep
 * the cached fields and the Unity control in step. Binding either mirrors a reflected property by
 * polling every 100 ms, or mirrors a FloatSetting or IntSetting by polling every 10 ms; in the
 * settings mode, writes can optionally wait until the pointer capture is released.
 */
#region

using System;
using System.Globalization;
using System.Linq;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Scripting;

#endregion

namespace WelveNia.NavigationalControls.Sliders {
    /// <summary>
    ///     Controls element that allows the user to slide between any two values, displaying a numeric representation of
    ///     the current value. Supports Normal, Range and Integer only types.
    /// </summary>
    public class SliderStandard : WelveNixVisualElementInput {
        /// <summary>
        /// Standardized Format for the numerical field for all sliders.
        /// </summary>
        private const string FloatFormat = "F3";

        #region Private variables

        /// <summary>
        ///     Defines the Type of slider, Normal, Range etc
        /// </summary>
        private SliderType _sliderType;

        /// <summary>
        ///     The numerical value that corresponds to the left edge of the slider (the slider's minimum
        ///     value).
        /// </summary>
        internal float _lowValue;

        /// <summary>
        ///     The maximum value of the range slider.
        /// </summary>
        private float _maxValue;

        /// <summary>
        ///     Current value of the slider.
        /// </summary>
        internal float _value;

        /// <summary>
        /// Copy of _value taken in UxmlTraits.Init just before PostInit; the reset button restores
        /// the slider to this value.
        /// </summary>
        private float _startingValue;

        /// <summary>
        ///     Determines by how much the value is changed when clicking on the tracker body or using page up and page down.
        /// </summary>
        private float _pageSize;

        /// <summary>
        ///     Determines if the slider is vertical or horizontal
        /// </summary>
        private SliderDirection _direction;

        /// <summary>
        ///     Whether the range of the Slider is from high to low or the invert
        /// </summary>
        private bool _inverted;

        /// <summary>
        ///     The Unity <see cref="SliderInt" /> object
        /// </summary>
        private readonly SliderInt _intSlider;

        /// <summary>
        /// The Unity <see cref="MinMaxSlider" /> object
        /// </summary>
        private readonly MinMaxSlider _rangeSlider;

        /// <summary>
        /// The Unity <see cref="Slider" /> object
        /// </summary>
        private readonly Slider _basicSlider;

        /// <summary>
        /// The Unity <see cref="TextField" /> element
        /// </summary>
        private readonly TextField _numTextField;

        /// <summary>
        /// Standard Button on the right side of the slider.
        /// </summary>
        public readonly IconButtonWithLabel Rollback;

        /// <summary>
        ///     Displays the Min-Max text value when a <see cref="SliderType.Range" /> is used
        /// </summary>
        private readonly Label _rangeLabel;

        /// <summary>
        ///     The root Title <see cref="VisualElement" />
        /// </summary>
        internal readonly VisualElement _title;

        /// <summary>
        ///     The Icon for the Title
        /// </summary>
        private readonly VisualElement _titleIcon;

        /// <summary>
        ///     The Text label for the title
        /// </summary>
        private readonly Label _labelElement;


        /// <summary>
        /// Guards RegisterSettingsBindingCallbacks so its schedule and callbacks are added only
        /// once, however often Bind is called; a later Bind only swaps the setting fields below,
        /// which those callbacks read on every run.
        /// </summary>
        private bool _bindingCallbacksRegistered;

        /// <summary>
        /// Only the field matching the slider type is ever assigned; the binding callbacks read it
        /// at run time, so replacing it through Bind redirects callbacks that already exist.
        /// </summary>
        private FloatSetting _boundFloatSetting;
        private IntSetting _boundIntSetting;

        #endregion

        #region Public Variables

        
        /// <summary>
        /// The Current <see cref="SliderInt"/> Slider
        /// </summary>
        public SliderInt INTSlider {
            // Throws when the slider type differs, so callers cannot drive a slider that Redraw
            // has hidden.
            get {
                if (_sliderType != SliderType.Integer)
                    throw new InvalidOperationException("Slider is not of type integer");
                return _intSlider;
            }
        }

        /// <summary>
        /// The Current <see cref="Slider"/> Slider
        /// </summary>
        public Slider BasicSlider {
            get {
                if (_sliderType != SliderType.Normal)
                    throw new InvalidOperationException("Slider is not of type normal");
                return _basicSlider;
            }
        }

        /// <summary>
        /// The Current <see cref="MinMaxSlider"/> Slider
        /// </summary>
        public MinMaxSlider RangeSlider {
            get {
                if (_sliderType != SliderType.Range)
                    throw new InvalidOperationException("Slider is not of type range");
                return _rangeSlider;
            }
        }

        #endregion

        #region Uxml Variables

        /// <summary>
        /// Set via the UXML attribute editor to guarantee the string is set before the controls Redraw() is called.
        /// </summary>
        internal string _iconAddress = "";
        /// <summary>
        /// Set via the UXML attribute editor to guarantee the string is set before the controls Redraw() is called.
        /// </summary>
        internal string _label ="";

        /// <summary>
        /// Defaults to 10, the same default as the "high-value" UXML attribute; Init overwrites it
        /// before PostInit runs.
        /// </summary>
        internal float _highValue = 10f;

        #endregion

        #region Constructors

        /// <summary>
        /// Runs before UxmlTraits.Init, so _sliderType and the value fields still hold their
        /// defaults here; all three sliders are wired up, and Redraw hides two of them later.
        /// </summary>
        public SliderStandard() {
            VisualTreeAsset visualTree =
                MelveNexLoader.Addressable<VisualTreeAsset>(
                    "UXML_Templates/NavigationalControls/Sliders/slider-standard-h.uxml");

            // Instantiate returns a container; taking its first child adds the template's root
            // element directly to this control without the wrapper.
            VisualElement markup = visualTree.Instantiate().Children().First();

            _basicSlider = markup.Q<Slider>("slider");
            // The MinMaxSlider and SliderInt are queried by type only, so the first element of
            // each type in the template is used.
            _rangeSlider = markup.Q<MinMaxSlider>();
            _intSlider = markup.Q<SliderInt>();
            _title = markup.Q<VisualElement>("slider-title");
            _numTextField = markup.Q<TextField>("slider-value-field");
            _rangeLabel = markup.Q<Label>("slider-range-label");
            _titleIcon = markup.Q<VisualElement>("slider-title-icon");
            _labelElement = markup.Q<Label>("slider-title-label");
            
            Rollback = markup.Q<IconButtonWithLabel>("slider-reset-button");
            // Hooked once here; the handler branches on the slider type at click time, so it
            // follows whatever type Init later sets.
            Rollback.Button.clicked += RollbackToStartingValues;
            
            // Mirrors the float slider into the text field with three decimals in invariant
            // culture, e.g. 2.5 becomes "2.500". The int slider uses the "N" format instead, which
            // adds group separators and two decimals, e.g. 1234 becomes "1,234.00".
            _basicSlider.RegisterValueChangedCallback(evt => { _numTextField.value = evt.newValue.ToString(FloatFormat, CultureInfo.InvariantCulture); });
            _intSlider.RegisterValueChangedCallback(evt => { _numTextField.value = evt.newValue.ToString("N", CultureInfo.InvariantCulture); });
            
            Add(markup);
            style.width = 375;
            // The field is display only; values change through the slider, the setters or the
            // bindings.
            _numTextField.isReadOnly = true;
        }

        /// <summary>
        /// Called by UxmlTraits.Init after every attribute has been read; it configures only the
        /// active slider. Integer casts truncate toward zero, e.g. a value of 2.9 gives 2 and -2.9
        /// gives -2. For Range, _value and _maxValue become the lower and upper handles, and
        /// _lowValue and _highValue become the limits.
        /// </summary>
        internal void PostInit() {

            switch (_sliderType) {
                case SliderType.Normal:
                    _basicSlider.highValue = _highValue;
                    _basicSlider.lowValue = _lowValue;
                    _basicSlider.value = _value;
                    _basicSlider.pageSize = _pageSize;
                    _basicSlider.direction = _direction;
                    _basicSlider.inverted = _inverted;

                    break;
                case SliderType.Integer:
                    _intSlider.highValue = (int)_highValue;
                    _intSlider.lowValue = (int)_lowValue;
                    _intSlider.value = (int)_value;
                    _intSlider.pageSize = (int)_pageSize;
                    _intSlider.direction = _direction;
                    _intSlider.inverted = _inverted;

                    break;
                case SliderType.Range:
                    _rangeSlider.highLimit = _highValue;
                    _rangeSlider.lowLimit = _lowValue;
                    _rangeSlider.minValue = _value;
                    _rangeSlider.maxValue = _maxValue;

                    break;
                default: throw new ArgumentOutOfRangeException();
            }

            // These are written for every type; the label uses the default float formatting, while
            // the text field uses the three-decimal invariant format.
            _rangeLabel.text = $"{_lowValue} - {_highValue}";
            _numTextField.value = _value.ToString(FloatFormat, CultureInfo.InvariantCulture);
            // Must come last, because Redraw reads _sliderType, _label and _iconAddress, which
            // Init has already filled in.
            Redraw();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the cached bound and the range label, then pushes the bound to the active
        /// slider; for Range this moves the limit, not a handle.
        /// </summary>
        public void SetHighValue(float value) {
            _highValue = value;
            _rangeLabel.text = $"{_lowValue} - {_highValue}";

            switch (_sliderType) {
                case SliderType.Normal:
                    _basicSlider.highValue = _highValue;
                    break;
                case SliderType.Integer:
                    _intSlider.highValue = (int)_highValue;
                    break;
                case SliderType.Range:
                    _rangeSlider.highLimit = _highValue;
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Assigning .value on a Unity field raises its change event when the value differs, so the
        /// constructor's text mirroring and any bound-setting callback also run. For Range only the
        /// lower handle moves. The settings polling loop calls this every 10 ms.
        /// </summary>
        public void SetValue(float value) {
            _value = value;
            _numTextField.value = _value.ToString(FloatFormat, CultureInfo.InvariantCulture);

            switch (_sliderType) {
                case SliderType.Normal:
                    _basicSlider.value = _value;
                    break;
                case SliderType.Integer:
                    _intSlider.value = (int)_value;
                    break;
                case SliderType.Range:
                    _rangeSlider.minValue = _value;
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Goes through the type-checked properties. In deferred mode the slider's change callback
        /// only caches the value, so the setting is written here directly; otherwise that callback
        /// forwards the new value itself. Range resets to the fixed handles 0 and 1, not to the
        /// starting value.
        /// </summary>
        private void RollbackToStartingValues() {
            switch (_sliderType) {
                case SliderType.Normal:
                    BasicSlider.value = _startingValue;
                    if (_waitForPointerCapturedOutBeforeApplyingSetting)
                        _boundFloatSetting.Value = _startingValue;
                    break;
                case SliderType.Integer:
                    INTSlider.value = (int)_startingValue;
                    if (_waitForPointerCapturedOutBeforeApplyingSetting)
                        _boundIntSetting.Value = (int)_startingValue;
                    break;
                case SliderType.Range:
                    RangeSlider.value = new Vector2(0f, 1f);
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Picks one of four title layouts: with neither icon nor label, the whole title is
        /// removed; with a label only, the icon element is removed; with an icon only, the image
        /// loads and the label element keeps its template text; with both, both are applied. Then
        /// it shows only the slider of the current type.
        /// </summary>
        private void Redraw() {
            bool hasIconAddress = !string.IsNullOrEmpty(_iconAddress);
            bool hasLabelText = !string.IsNullOrEmpty(_label);

            if (!hasIconAddress && !hasLabelText)
                _title.RemoveFromHierarchy();

            else if (!hasIconAddress && hasLabelText) {
                _titleIcon.RemoveFromHierarchy();
                SetLabel(_label);
            }

            else if (hasIconAddress && !hasLabelText)
                SetImage(_iconAddress);

            else {
                SetImage(_iconAddress);
                SetLabel(_label);
            }

            _basicSlider.style.display = _sliderType == SliderType.Normal ? DisplayStyle.Flex : DisplayStyle.None;
            _intSlider.style.display = _sliderType == SliderType.Integer ? DisplayStyle.Flex : DisplayStyle.None;
            _rangeSlider.style.display = _sliderType == SliderType.Range ? DisplayStyle.Flex : DisplayStyle.None;
        }

        private void SetImage(string address) {
            // Loads the texture synchronously through the addressable loader and uses it as the
            // icon's background image.
            Texture2D image = MelveNexLoader.Addressable<Texture2D>(address);
            _titleIcon.style.backgroundImage = image;
        }

        private void SetLabel(string text) {
            _labelElement.text = text;
        }

        #endregion
        
        /// <summary>
        /// Expects a lambda such as () =&gt; obj.Prop. Its body must be a member access to a
        /// property, or the casts throw InvalidCastException. Values are read from and written to
        /// the instance argument, not to the expression's own target. Slider edits are written back
        /// through reflection, and a 100 ms poll pulls in outside changes.
        /// </summary>
        public void BindToProperty<T, TField>(T instance, System.Linq.Expressions.Expression<Func<TField>> propertyExpression) {
            var memberExpression = 
                (System.Linq.Expressions.MemberExpression)propertyExpression.Body;
            var propertyInfo = (System.Reflection.PropertyInfo)memberExpression.Member;

            if (propertyInfo.PropertyType == typeof(float)) {
                
                // Set Values
                _basicSlider.value = (float)propertyInfo.GetValue(instance);
                
                // Registered after the initial assignment, so seeding the slider does not write
                // the value straight back to the property.
                _basicSlider.RegisterValueChangedCallback((evt) => { propertyInfo.SetValue(instance, evt.newValue); });
                
                // Check For Updates
                _basicSlider.schedule.Execute(() => {
                    
                    var currentValue = (float)propertyInfo.GetValue(instance);

                    // A tolerance of Mathf.Epsilon means practically any difference resyncs the
                    // slider; SetValueWithoutNotify keeps the change event, and so the write-back,
                    // from firing.
                    if (Math.Abs(currentValue - _basicSlider.value) > Mathf.Epsilon)
                        _basicSlider.SetValueWithoutNotify(currentValue);
                    
                    // Comparing strings means the text field is rewritten only when its displayed
                    // text would change.
                    string currentValueString = currentValue.ToString(FloatFormat, CultureInfo.InvariantCulture);
                    if(!currentValueString.Equals(_numTextField.value))
                        _numTextField.SetValueWithoutNotify(currentValueString);

                }).Every(100);
            }
            else if (propertyInfo.PropertyType == typeof(int)) {
                _intSlider.value = (int)propertyInfo.GetValue(instance);
                _intSlider.RegisterValueChangedCallback(evt => { propertyInfo.SetValue(instance, evt.newValue); });
                // Same polling loop as the float branch, with exact integer comparison.
                _intSlider.schedule.Execute(() => {
                    var currentValue = (int)propertyInfo.GetValue(instance);

                    if (currentValue != _intSlider.value)
                        _intSlider.SetValueWithoutNotify(currentValue);
                    
                    string intValueString = currentValue.ToString(FloatFormat, CultureInfo.InvariantCulture);
                    if(!intValueString.Equals(_numTextField.value))
                        _numTextField.SetValueWithoutNotify(intValueString);
                }).Every(100);
            }

            else {
                // Other property types are only logged; nothing is registered.
                Debug.LogError($"Cannot bind SliderStandard to instance property of type {propertyInfo.PropertyType}");
            }
        }

            /// <summary>
        /// Use this when binding to a Static property (<see cref="BindingToStaticProperty"/> or <see cref="Bind(FloatSetting, bool)"/>)
        /// to ensure that Unity does not remove the code that we need to reference.
        /// </summary>
        [Preserve]
        public void BindingToStaticProperty(System.Linq.Expressions.Expression<System.Func<float>> propertyExpression) {
            // Uses "as" casts, so an unsupported expression is logged and ignored instead of
            // throwing. The property is read and written with a null target because it is static.
            var memberExpression = 
                propertyExpression.Body as System.Linq.Expressions.MemberExpression;
            
            var propertyInfo = 
                memberExpression?.Member as System.Reflection.PropertyInfo; 
            
            if(propertyInfo == null) {
                Debug.LogError("Cannot bind to this property.");
                return;
            }

            var outputType = propertyInfo.PropertyType;
            
            if (outputType == typeof(float)) {
                // Registered before the initial assignment, so if that assignment changes the
                // slider, the same value is written back to the property once.
                _basicSlider.RegisterValueChangedCallback((evt) => { propertyInfo.SetValue(null, evt.newValue); });
                
                _basicSlider.value = (float)propertyInfo.GetValue(null);
                _basicSlider.schedule.Execute(() => {
                    
                    var currentValue = (float)propertyInfo.GetValue(null);

                    // Differences of 0.0001 or less are ignored; above that, both the slider and
                    // the text field resync without raising change events.
                    if (Math.Abs(currentValue - _basicSlider.value) > .0001f) {
                        _basicSlider.SetValueWithoutNotify(currentValue);
                        _numTextField.SetValueWithoutNotify(currentValue.ToString(FloatFormat,
                            CultureInfo.InvariantCulture));
                    }

                }).Every(100);
            }

            else if (outputType == typeof(int)) {
                _intSlider.RegisterValueChangedCallback((evt) => { propertyInfo.SetValue(null, evt.newValue); });
                
                _intSlider.value =(int)propertyInfo.GetValue(null);
                _intSlider.schedule.Execute(() => {
                    var currentValue = (int) propertyInfo.GetValue(null);

                    // Both values are whole numbers, so any nonzero difference passes the 0.0001
                    // test. The text field is not refreshed here because SetValueWithoutNotify
                    // skips the constructor's mirroring callback.
                    if (Math.Abs(currentValue - _intSlider.value) > .0001f) 
                        _intSlider.SetValueWithoutNotify(currentValue);
                    
                }).Every(100);
            }            
        }
        
        
        /// <summary>
        /// If true, the bound setting wont update until the slider releases the pointer capture.
        /// </summary>
        private bool _waitForPointerCapturedOutBeforeApplyingSetting;


        /// <summary>
        /// True between the slider's PointerCaptureEvent and PointerCaptureOutEvent, i.e. during a
        /// drag. In deferred mode the polling loop skips while this is set, so the setting does not
        /// pull the handle back mid-drag.
        /// </summary>
        private bool _pointerCaptured;
        /// <summary>
        /// Latest value seen during a deferred drag; it is committed to the setting when the
        /// pointer is released.
        /// </summary>
        private float _capturedFloat;
        private int _capturedInt;

        
        /// <summary>
        /// Accepts only Integer sliders; for any other type it logs and returns without storing
        /// anything. A repeated call replaces the setting and the mode, but reuses the callbacks
        /// already registered.
        /// </summary>
        public void Bind(IntSetting setting, bool waitForPointerCaptureOutBeforeApplyingSetting = false) {
            if (_sliderType != SliderType.Integer) {
                Debug.LogError("Cannot bind integer to this type of slider.");
                return;
            }

            _boundIntSetting = setting;
            _waitForPointerCapturedOutBeforeApplyingSetting = waitForPointerCaptureOutBeforeApplyingSetting;
            
            BindCommon();
        }
        
        /// <summary>
        /// Float counterpart of the integer Bind; it accepts only Normal sliders.
        /// </summary>
        public void Bind(FloatSetting setting, bool waitForPointerCaptureOutBeforeApplyingSetting = false)
        {
            if (_sliderType != SliderType.Normal) {
                Debug.LogError("Cannot bind float to this type of slider.");
                return;
            }

            _boundFloatSetting = setting;
            _waitForPointerCapturedOutBeforeApplyingSetting = waitForPointerCaptureOutBeforeApplyingSetting;

            BindCommon();
        }

        private void BindCommon() {
            if (!_bindingCallbacksRegistered) {
                RegisterSettingsBindingCallbacks();
                _bindingCallbacksRegistered = true;
            }
        }

        /// <summary>
        /// Sets up a two-way link. A 10 ms schedule pulls the setting into the slider, the change
        /// callback pushes edits into the setting or into the capture cache, and the pointer
        /// capture events bracket each drag. Range has no case, so nothing is registered for it;
        /// Bind already rejects that type.
        /// </summary>
        private void RegisterSettingsBindingCallbacks() {
            switch (_sliderType) {
                
                case SliderType.Normal:
                
                    // Value Update Schedule
                    schedule.Execute(() => {
                        
                        // Guard: No Setting Bound
                        if (_boundFloatSetting == null)
                            return;

                        // Guard: When waiting for pointer capture out, and is captured.
                        if (_waitForPointerCapturedOutBeforeApplyingSetting && _pointerCaptured)
                            return;

                        // Goes through SetValue, which raises the change event when the value
                        // differs; in immediate mode the callback below then writes the same value
                        // back to the setting.
                        SetValue(_boundFloatSetting.Value);

                    }).Every(10);


                    BasicSlider.RegisterValueChangedCallback(evt => {
                        
                        // Guard: No Setting Bound
                        if (_boundFloatSetting == null)
                            return;

                        // Deferred mode only caches the value; the setting changes on pointer
                        // release or on reset.
                        if (_waitForPointerCapturedOutBeforeApplyingSetting) {
                            _capturedFloat = evt.newValue;
                            return;
                        }
                                
                        _boundFloatSetting.Value = evt.newValue;
                    });

                    // Seeds the cache with the current value, so a click that is released without
                    // moving commits the unchanged value.
                    BasicSlider.RegisterCallback<PointerCaptureEvent>(_ => {
                        _pointerCaptured = true;
                        _capturedFloat = BasicSlider.value;
                    });
                    
                    // Clears the flag first, so the polling loop resumes, then commits the cached
                    // value in deferred mode.
                    BasicSlider.RegisterCallback<PointerCaptureOutEvent>(_ => {
                        _pointerCaptured = false;

                        if (_waitForPointerCapturedOutBeforeApplyingSetting)
                            _boundFloatSetting.Value = _capturedFloat;
                    });

                    break;
                
                case SliderType.Integer:
                    
                    // Value Update Schedule
                    schedule.Execute(() => {
                        
                        // Guard: No Setting Bound
                        if (_boundIntSetting == null)
                            return;

                        // Guard: When waiting for pointer capture out, and is captured.
                        if (_waitForPointerCapturedOutBeforeApplyingSetting && _pointerCaptured)
                            return;

                        // Integer counterpart of the float poll; SetValue truncates nothing here
                        // because the setting already holds an int.
                        SetValue(_boundIntSetting.Value);

                    }).Every(10);


                    // Same immediate-or-cache logic as the float slider, with the int cache.
                    INTSlider.RegisterValueChangedCallback(evt => {
                        // Guard: No Setting Bound
                        if (_boundIntSetting == null)
                            return;

                        if (_waitForPointerCapturedOutBeforeApplyingSetting) {
                            _capturedInt = evt.newValue;
                            return;
                        }
                                
                        _boundIntSetting.Value = evt.newValue;
                    });
                    
                    // Seeds the int cache at drag start, mirroring the float case.
                    INTSlider.RegisterCallback<PointerCaptureEvent>(_ => {
                        _pointerCaptured = true;
                        _capturedInt = INTSlider.value;
                    });

                    // Commits the cached int on release when deferring.
                    INTSlider.RegisterCallback<PointerCaptureOutEvent>(_ => {
                        _pointerCaptured = false;

                        if (_waitForPointerCapturedOutBeforeApplyingSetting)
                            _boundIntSetting.Value = _capturedInt;
                    });
                    break;
            }
        }


        #region UXML Support

        /// <summary>
        /// Lets UXML create the control with the parameterless constructor and hand its attributes
        /// to UxmlTraits; [Preserve] keeps code stripping from removing it.
        /// </summary>
        [Preserve]
        public new class UxmlFactory : UxmlFactory<SliderStandard, UxmlTraits> { }


        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits {
            /// <summary>
            /// Each description maps a UXML attribute name to a field, with a default used when the
            /// attribute is absent, e.g. no "value" gives 1, and no "low-value" and "high-value"
            /// give a 0 to 10 range.
            /// </summary>
            private readonly UxmlStringAttributeDescription _iconAddress = new UxmlStringAttributeDescription {
                name = "IconAddress", defaultValue = ""
            };
            private readonly UxmlStringAttributeDescription _labelText = new UxmlStringAttributeDescription
                { name = "Label", defaultValue = "" };
            private readonly UxmlEnumAttributeDescription<SliderType> _sliderType = new UxmlEnumAttributeDescription<SliderType> {
                name = "type", defaultValue = SliderType.Normal
            };
            private readonly UxmlEnumAttributeDescription<SliderDirection> _mDirection =
                new UxmlEnumAttributeDescription<SliderDirection> {
                    name = "direction", defaultValue = SliderDirection.Horizontal
                };
            /// <summary>
            /// Controls only whether the numeric text field is displayed.
            /// </summary>
            private readonly UxmlBoolAttributeDescription numField = new UxmlBoolAttributeDescription
                { name = "NumericField", defaultValue = true };
            private readonly UxmlBoolAttributeDescription m_Inverted = new UxmlBoolAttributeDescription
                { name = "inverted", defaultValue = false };
            private readonly UxmlFloatAttributeDescription Value = new UxmlFloatAttributeDescription
                { name = "value", defaultValue = 1 };
            private readonly UxmlFloatAttributeDescription MaxValue = new UxmlFloatAttributeDescription
                { name = "max-value", defaultValue = 5 };
            private readonly UxmlFloatAttributeDescription m_LowValue = new UxmlFloatAttributeDescription
                { name = "low-value", defaultValue = 0 };
            private readonly UxmlFloatAttributeDescription m_HighValue = new UxmlFloatAttributeDescription
                { name = "high-value", defaultValue = 10 };
            private readonly UxmlFloatAttributeDescription m_PageSize = new UxmlFloatAttributeDescription
                { name = "page-size", defaultValue = 1 };

            /// <summary>
            /// Order matters: every field must be filled before _startingValue is captured and
            /// before PostInit, because PostInit and Redraw read them. The factory above creates
            /// SliderStandard instances, so the cast matches.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc) {
                
                base.Init(ve, bag, cc);
                var typed = ve as SliderStandard;

                typed._iconAddress = _iconAddress.GetValueFromBag(bag, cc);
                // Loads the icon right away; Redraw in PostInit applies it again when a label or
                // icon is present.
                if (!string.IsNullOrEmpty(typed._iconAddress))
                    typed.SetImage(typed._iconAddress);

                typed._sliderType = _sliderType.GetValueFromBag(bag, cc);

                // Numeric field: Drives visibility for slider field panels
                typed._numTextField.style.display = numField.GetValueFromBag(bag, cc) ? DisplayStyle.Flex : DisplayStyle.None;

                typed._value = Value.GetValueFromBag(bag, cc);
                typed._maxValue = MaxValue.GetValueFromBag(bag, cc);
                typed._lowValue = m_LowValue.GetValueFromBag(bag, cc);
                typed._highValue = m_HighValue.GetValueFromBag(bag, cc);
                typed._pageSize = m_PageSize.GetValueFromBag(bag, cc);
                typed._inverted = m_Inverted.GetValueFromBag(bag, cc);
                typed._direction = _mDirection.GetValueFromBag(bag, cc);
                typed._label = _labelText.GetValueFromBag(bag, cc);
                // The reset baseline is the UXML "value" attribute as read here.
                typed._startingValue = typed._value;
                GrabWelveNixValuesFromUxml(typed, bag, cc);
                // Last step: the cached values are pushed into the Unity controls and the layout
                // is drawn.
                typed.PostInit();
            }
        }

        #endregion
    }
}
