/*
 * A UI Toolkit single-line text input that builds itself from a UXML template, loaded through the
 * addressable loader once and then cached for all instances. UXML attributes are copied into
 * fields by the traits class, then PostInit pushes them into the template's child elements and
 * hides parts that are empty. Focus callbacks registered in the constructor update static state
 * shared by every instance: a focused flag and the last field to gain focus. On non-desktop
 * platforms a blur can hand focus straight back to the field. The binding methods keep a string
 * property and the field in sync both ways by polling.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
using MelveNex.Core.Data.GUI;

namespace WelveNia.InputControls.TextFields {
public class TextFieldSingleLine : WelveNixVisualElementInput {
  [Preserve]
  public new class UxmlFactory : UxmlFactory<TextFieldSingleLine, UxmlTraits> { }

  [Preserve]
  public new class UxmlTraits : WelveNixUxmlTraits {
    private UxmlStringAttributeDescription leadingIconAddress = new UxmlStringAttributeDescription { name = "LeadingIconAddress", defaultValue = "" };

    private UxmlStringAttributeDescription trailingIconAddress = new UxmlStringAttributeDescription { name = "trailingIconAddress", defaultValue = "" };
    private UxmlStringAttributeDescription text = new UxmlStringAttributeDescription { name = "Text", defaultValue = "" };
    private UxmlStringAttributeDescription label = new UxmlStringAttributeDescription { name = "Label", defaultValue = "" };

    private UxmlBoolAttributeDescription isPassword = new UxmlBoolAttributeDescription { name = "is-password", defaultValue = false };
    private UxmlStringAttributeDescription helpText = new UxmlStringAttributeDescription { name = "HelpText", defaultValue = "" };

    /// <summary>
    /// Default -1 is passed to TextField.maxLength, where -1 means no length limit.
    /// </summary>
    private UxmlIntAttributeDescription maxChar = new UxmlIntAttributeDescription { name = "MaxChar", defaultValue = -1 };
    private UxmlBoolAttributeDescription isReadOnly = new UxmlBoolAttributeDescription { name = "IsReadOnly", defaultValue = false };

    /// <summary>
    /// Init and PostInit run in this order: every field must be filled before PostInit, because
    /// PostInit reads them to configure the child elements.
    /// </summary>
    public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc) {
      base.Init(ve, bag, cc);
      var instance = ve as TextFieldSingleLine;
      instance._leadingIconAddress = leadingIconAddress.GetValueFromBag(bag, cc);
      instance._trailingIconAddress = trailingIconAddress.GetValueFromBag(bag, cc);
      instance._mainText = text.GetValueFromBag(bag, cc);
      instance._helpText = helpText.GetValueFromBag(bag, cc);
      instance.Label = label.GetValueFromBag(bag, cc);
      instance._isPassword = isPassword.GetValueFromBag(bag, cc);
      instance._maxChar = maxChar.GetValueFromBag(bag, cc);
      // Read-only is applied at once rather than in PostInit, since the setter writes straight to
      // the inner TextField, which the constructor has already created.
      instance.isReadOnly = isReadOnly.GetValueFromBag(bag, cc);
      GrabWelveNixValuesFromUxml(instance, bag, cc);
      instance.PostInit();
    }
  }

  private const string PATH = "UXML_Templates/InputControls/TextFields/text-field-single-line";
  /// <summary>
  /// Static, so the template is loaded on the first construction only; every later instance clones
  /// the same asset.
  /// </summary>
  private static VisualTreeAsset _template = null;
  public readonly TextField TextFieldElement;
  private readonly Label TextFieldLabel;
  private readonly VisualElement LeadingIcon;
  private readonly VisualElement TrailingIcon;
  private readonly Label TextFieldHelp;
  public readonly IconButtonWithLabel TrailingButton;
  private bool _isPassword = false;
  private string _leadingIconAddress = "";
  internal string _trailingIconAddress = "";
  internal string _mainText = "";
  private string _helpText = "";
  public string Label = "";
  internal int _maxChar = -1;

  private bool _isAlwaysReadOnly;

  // isreadonly doesn't support focus events
  // so needed to add this
  // purpose: making sure no delay occurs between
  // android touching a field and the android on-screen
  // keyboard being shown
  private static VisualElement _lastFocusedTextElement;
  public static bool IsTextFieldFocused;
  /// <summary>
  /// Used when limiting focusability only to required text fields.
  /// If we eg. regenerate entire document, and anchor some external text field
  /// elsewhere, probably would not want to allow the text field user is writing to lose focus 
  /// </summary>
  private const string TextInputFieldFocusHackStyle = "tn-text-input-focus-hack";

  // BEWARE: THIS VALUE SHOULD NOT BE ANYWHERE EXCEPT HERE!
  // setting this true does the following (as a quick hack)
  // when, and only when, blur event happens:
  // makes text input touch transparent
  // and grabs focus again
  // this is done because some bug (snowball throwing) sets
  // the ptr over the app nondefault, leading to 'sticking' the mrtkkeyboard
  private static bool _doMrtkKeyboardHackOnNextBlurEvent = true;
  /// <summary>
  /// Setting this true also forces isReadOnly true. Setting it false only removes the inactive
  /// class and leaves isReadOnly as it was.
  /// </summary>
  public bool isAlwaysReadOnly {
    get => _isAlwaysReadOnly;
    set {
      _isAlwaysReadOnly = value;
      if(_isAlwaysReadOnly) isReadOnly = true;
    
      if(value)
        AddToClassList("tn-input-fields-inactive");
      else
        RemoveFromClassList("tn-input-fields-inactive");
    }
  }

  /// <summary>
  /// Proxies the inner TextField. The inactive class is shared with isAlwaysReadOnly and
  /// DeactivateField, so clearing it here also removes the styling those applied.
  /// </summary>
  public bool isReadOnly {
    get => TextFieldElement.isReadOnly;
    set {
      TextFieldElement.isReadOnly = value;
      if(value)
        AddToClassList("tn-input-fields-inactive");
      else
        RemoveFromClassList("tn-input-fields-inactive");
    }
  }

  public string value {
    get => TextFieldElement.value;
    set { TextFieldElement.value = value; }
  }

  public TextFieldSingleLine() {
    var uxmlPath = $"{PATH}.uxml";
    // Loads the template lazily, so the loader is only touched when the first instance is built.
    if(_template == null) {
      _template = MelveNexLoader.Addressable<VisualTreeAsset>(uxmlPath);
    }

    // Each instance gets its own cloned tree, so the element queries below return that instance's
    // children.
    var templateContainer = _template.Instantiate();

    TextFieldElement = templateContainer.Q<TextField>("text-field");
    TextFieldLabel = templateContainer.Q<Label>("text-field-label");
    TextFieldHelp = templateContainer.Q<Label>("text-field-help-text");

    LeadingIcon = templateContainer.Q<VisualElement>("leading-icon");
    TrailingButton = templateContainer.Q<IconButtonWithLabel>("trailing-button");

    // The trailing icon is the icon inside the trailing button, so hiding it in SetImage leaves
    // the button element itself in place.
    TrailingIcon = TrailingButton.Icon;

    Add(templateContainer);
    RegisterTextFieldFocusEvents(TextFieldElement);
    // Delayed mode fires value-changed only on Enter or on focus loss, so the help reset and
    // property bindings see committed text, not each keystroke.
    TextFieldElement.isDelayed = true;
  }

  /// <summary>
  /// SetText targets the same inner field as TextFieldElement. The value-changed callback is
  /// registered last, so setting the initial text does not clear the help text that SetLabel has
  /// just set.
  /// </summary>
  internal void PostInit() {
    SetImage(_leadingIconAddress, IconPosition.Leading);
    SetImage(_trailingIconAddress, IconPosition.Trailing);
    SetText(_mainText, "text-field");
    SetLabel(_helpText, "text-field-help-text");

    TextFieldLabel.text = Label;
    TextFieldElement.isPasswordField = _isPassword;
    TextFieldElement.maxLength = _maxChar;
    // Must follow the text assignments, since it decides visibility from the label and help text.
    Redraw();

    // The eye toggle is wired only when the field was a password field at init time.
    RegisterIsPasswordCallback();

    TextFieldElement.RegisterValueChangedCallback(_ => {
      ResetHelpState();
    });
  }

  public void ResetHelpState() { SetHelpState(HelpState.None); }

  /// <summary>
  /// Both state classes are removed first, so at most one is present. For example,
  /// SetHelpState(Error, "Required") adds text-field-error and shows the help label with that
  /// message. Calling it with no message hides the label.
  /// </summary>
  public void SetHelpState(HelpState state, string message = "") {
    TextFieldElement.RemoveFromClassList("text-field-error");
    TextFieldElement.RemoveFromClassList("text-field-accepted");

    switch(state) {
      case HelpState.Success:
        TextFieldElement.AddToClassList("text-field-accepted");
        break;
      case HelpState.Error:
        TextFieldElement.AddToClassList("text-field-error");
        break;
      case HelpState.None:
      case HelpState.WELVENIX:
        break;
      default:
        Debug.LogError($"Help state {state} not implemented.");
        break;
    }

    TextFieldHelp.text = message;
    TextFieldHelp.style.display = string.IsNullOrEmpty(message) ? DisplayStyle.None : DisplayStyle.Flex;
  }

  /// <summary>
  /// Each click flips _isPassword, so the first click shows the plain text with the eye icon and
  /// the next click masks it again.
  /// </summary>
  private void RegisterIsPasswordCallback() {
    if(_isPassword) {
      TrailingButton.Button.clicked += () => {
        _isPassword = !_isPassword;
        TrailingButton.SetImage(_isPassword ? "Icons/custom-icons/eye-off.png" : "Icons/custom-icons/eye.png");
        TextFieldElement.isPasswordField = _isPassword;
      };
    }
  }

  public void BlurOnPurpose() { TextFieldElement.Blur(); }

  /// <summary>
  /// Static, but each lambda captures its own textField. _lastFocusedTextElement is set on focus-in
  /// and never cleared, so it keeps naming the most recently focused field.
  /// </summary>
  private static void RegisterTextFieldFocusEvents(TextField textField) {
    var unityTextInputElement = textField.Q<VisualElement>("unity-text-input"); 
    textField.RegisterCallback<FocusInEvent>(_ => {
      _lastFocusedTextElement = textField;
      IsTextFieldFocused = true;
      unityTextInputElement.AddToClassList(TextInputFieldFocusHackStyle);
    });
    textField.RegisterCallback<FocusOutEvent>(_ => {
      IsTextFieldFocused = false;
      unityTextInputElement.RemoveFromClassList(TextInputFieldFocusHackStyle);
    });
    // A field leaving the panel is blurred and drops the shared flag and style, so a detached
    // element does not leave IsTextFieldFocused true.
    textField.RegisterCallback<DetachFromPanelEvent>(_ => {
      textField.Blur();
      IsTextFieldFocused = false;
      unityTextInputElement.RemoveFromClassList(TextInputFieldFocusHackStyle);
    });
    // The flag alternates between blurs: a blur that finds it true clears it and refocuses the
    // field, and the next blur, such as one following that refocus, finds it false, sets it back
    // and is let through.
    textField.RegisterCallback<BlurEvent>(async _ => {
      if (AppConfig.Platform == Platform.Desktop) return;

      if (!_doMrtkKeyboardHackOnNextBlurEvent) {
        _doMrtkKeyboardHackOnNextBlurEvent = true;
        return;
      }
      
      _doMrtkKeyboardHackOnNextBlurEvent = false;
      // The inner text element is made to ignore pointer picking before refocusing. Nothing in
      // this handler restores it.
      textField.Q<TextElement>().pickingMode = PickingMode.Ignore;
#pragma warning disable VSTHRD110
      await Task.Yield();
#pragma warning restore VSTHRD110
      // just in case another text field already
      // focused after that yield
      if(textField != _lastFocusedTextElement)
        return;
      
      // Reached only when no other field gained focus during the yield, which would have replaced
      // _lastFocusedTextElement.
      textField.Focus();
    });
  }

  private void Redraw() {
    TextFieldLabel.style.display = string.IsNullOrEmpty(TextFieldLabel.text) ? DisplayStyle.None : DisplayStyle.Flex;
    TextFieldHelp.style.display = string.IsNullOrEmpty(TextFieldHelp.text) ? DisplayStyle.None : DisplayStyle.Flex;
    // The trailing button is shown only when a trailing icon address was given, and the password
    // toggle depends on that button.
    TrailingButton.style.display = string.IsNullOrEmpty(_trailingIconAddress) ? DisplayStyle.None : DisplayStyle.Flex;
  }

  /// <summary>
  /// An empty address hides the icon, removes the lead or trail class from its grandparent and
  /// returns before any texture is loaded. Any other value is loaded as an addressable texture and
  /// set as the icon's background image.
  /// </summary>
  private void SetImage(string address, IconPosition iconName) {
    VisualElement icon;

    switch(iconName) {
      case IconPosition.Leading:
        icon = LeadingIcon;
        if(string.IsNullOrEmpty(address)) {
          var parent = icon.parent.parent;
          icon.style.display = DisplayStyle.None;
          parent.RemoveFromClassList("text-field-lead");
          return;
        }

        break;
      case IconPosition.Trailing:
        icon = TrailingIcon;
        if(string.IsNullOrEmpty(address)) {
          var parent = icon.parent.parent;
          icon.style.display = DisplayStyle.None;
          parent.RemoveFromClassList("text-field-trail");
          return;
        }

        break;
      default:
        throw new ArgumentOutOfRangeException(nameof(iconName), iconName, null);
    }

    var texture = MelveNexLoader.Addressable<Texture2D>(address);
    icon.style.backgroundImage = texture;
  }

  /// <summary>
  /// Looks the element up by name under this control, so it finds the first match in the template.
  /// </summary>
  private void SetText(string text, string textFieldName) {
    var textField = this.Q<TextField>(textFieldName);
    textField.value = text;
  }

  private void SetLabel(string text, string labelName) {
    var textField = this.Q<Label>(labelName);
    textField.text = text;
  }

  /// <summary>
  /// Pointer picking is switched off on both the inner text element and this control, and the field
  /// is blurred, so it can neither be touched nor keep focus.
  /// </summary>
  public void DeactivateField() {
    TextFieldElement.Q<TextElement>().pickingMode = PickingMode.Ignore;
    AddToClassList("tn-input-fields-inactive");
    pickingMode = PickingMode.Ignore;
    BlurOnPurpose();
    GUIUtilFunctions.ActivateOrDeactivateTextField(PickingMode.Ignore, this);
  }

  /// <summary>
  /// Reverses DeactivateField, but calls Focus on this control rather than on the inner TextField.
  /// </summary>
  public void ActivateField() {
    TextFieldElement.Q<TextElement>().pickingMode = PickingMode.Position;
    RemoveFromClassList("tn-input-fields-inactive");
    pickingMode = PickingMode.Position;
    Focus();
    GUIUtilFunctions.ActivateOrDeactivateTextField(PickingMode.Position, this);
  }

  /// <summary>
  /// The expression body must be a property access such as () =&gt; obj.Name, or the casts throw.
  /// The property's value is cast to string, and instance is the target it is read from and written
  /// to.
  /// </summary>
  public void BindToProperty<T, TField>(T instance, Expression<Func<TField>> propertyExpression) {
    var memberExpression = (MemberExpression)propertyExpression.Body;
    var propertyInfo = (PropertyInfo)memberExpression.Member;

    var currentValue = (string)propertyInfo.GetValue(instance);
    TextFieldElement.value = currentValue;

    // User edits write back to the property. Writes from the poll below also raise this callback,
    // which writes the same value back.
    TextFieldElement.RegisterValueChangedCallback(evt => { propertyInfo.SetValue(instance, evt.newValue); });

    // Every 100 ms the property is polled, and the field is updated only when the two differ. Each
    // call adds another callback and another scheduled poll.
    TextFieldElement.schedule.Execute(() => {
      var value = (string)propertyInfo.GetValue(instance);

      if(value != TextFieldElement.value) {
        TextFieldElement.value = value;
      }
    }).Every(100);
  }

  /// <summary>
  /// Same two-way binding as BindToProperty, but with a null target, so the expression must name a
  /// static string property.
  /// </summary>
  public void BindToStaticProperty(Expression<Func<string>> propertyExpression) {
    var memberExpression = (MemberExpression)propertyExpression.Body;
    var propertyInfo = (PropertyInfo)memberExpression.Member;

    var currentValue = (string)propertyInfo.GetValue(null);
    TextFieldElement.value = currentValue;

    TextFieldElement.RegisterValueChangedCallback(evt => { propertyInfo.SetValue(null, evt.newValue); });

    TextFieldElement.schedule.Execute(() => {
      var value = (string)propertyInfo.GetValue(null);

      if(value != TextFieldElement.value) {
        TextFieldElement.value = value;
      }
    }).Every(100);
  }
}
}
