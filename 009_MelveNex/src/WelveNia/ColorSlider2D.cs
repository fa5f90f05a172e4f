/*
 * Lets the user pick a colour by dragging a handle over a 255×255 generated texture shown as the
 * background of the template's "area" element. The texture holds either a saturation/value square
 * for one hue or a hue ring laid out by angle. The handle's translate offset, measured from the
 * area's centre, is converted to texture pixels and read back as the colour under it. The reverse
 * conversions place the handle from a colour, either inside the square or on a circle of a given
 * radius. Pointer callbacks set up in the constructor keep the Color field in step with the
 * handle.
 */
using System.Linq;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia
{
  public class ColorSlider2D : BaseField<Color>
  {
    readonly Texture2D colorSliderTexture;
    readonly Slider slider;
    internal readonly VisualElement _areaBar;

    internal readonly VisualElement dragElement;

    /// <summary>
    /// Holds the drag state for the handle; isDragging and the move callback read its flag and
    /// translate values.
    /// </summary>
    internal readonly MelveNex.Core.GUI.WelveNia.Dragger _dragger = new();
    private Vector2 dragElementStartPos;
    /// <summary>
    /// Last colour read from the texture under the handle; the pointer callbacks write it.
    /// </summary>
    internal Color Color;

    // this boolean is here because at the end of the click event the dragger will send a copy of the down event
    // to dispatch the next move event it is requiered, so we disable this event to not creat an infinit loop
    private static bool _sendingCopyOfPointerDownEventEnabled = true;

    internal bool isDragging => _dragger.m_IsDragging;

    [Preserve]
    public new class UxmlFactory : UxmlFactory<ColorSlider2D, UxmlTraits>
    {
    }

    [Preserve]
    public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
    {
      public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
      {
        base.Init(ve, bag, cc);
      }
    }

    /// <summary>
    /// No label and no input element are passed to the base; the template's panel is added to the
    /// hierarchy instead.
    /// </summary>
    public ColorSlider2D() : base(null, null)
    {
      var gs = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/InputControls/color-slider-2D.uxml")
        .Instantiate();
      VisualElement panel = gs.Children().First();
      _areaBar = panel.Q<VisualElement>("area");
      dragElement = panel.Q<VisualElement>("dragger");
      hierarchy.Add(panel);

      // Point filtering keeps each pixel a hard block, and HideAndDontSave keeps the texture out
      // of scene saving; the 255 size matches the literal 255 used by the radial fill and by the
      // handle placement.
      colorSliderTexture = new Texture2D(255, 255, TextureFormat.RGB24, false)
      {
        filterMode = FilterMode.Point,
        hideFlags = HideFlags.HideAndDontSave
      };
      _areaBar.style.backgroundImage = colorSliderTexture;
      // The starting fill uses the hue of blue.
      UpdateGradientSliderTexture(Color.blue);

      _dragger.RegisterDraggedElement(dragElement, dragElement);

      // Reads the colour only while a drag is active, using the dragger's current translate.
      dragElement.RegisterCallback<PointerMoveEvent>(evt =>
      {
        if (!_dragger.m_IsDragging)
          return;
        Color = GetColorFromDraggerPosition(new Vector2(_dragger.TranslateX, _dragger.TranslateY));
      });

      _areaBar.RegisterCallback<PointerDownEvent>(evt =>
      {
        Debug.Log("<color=yellow>Click on area</color>");
        Vector3 draggerInitialPosition = dragElement.transform.position;
        Vector2 sliderInitialPosition = dragElement.worldBound.position;

        // Pointer position minus the handle's world position plus its current transform offset
        // gives the offset that puts the handle's corner under the pointer, and the half size then
        // centres it; e.g. pointer x 300, handle x 250, transform x 10, width 20 gives 50.
        float translateX = evt.position.x - sliderInitialPosition.x + draggerInitialPosition.x -
                           dragElement.worldBound.width / 2;
        float translateY = evt.position.y - sliderInitialPosition.y + draggerInitialPosition.y -
                           dragElement.worldBound.height / 2;

        var translate = new Translate(translateX, translateY);
        dragElement.style.translate = translate;
        Color = GetColorFromDraggerPosition(new Vector2(translateX, translateY));

        // The first click on the element gives loss information about the mouse position (I don't know why)
        // so to send the correct mouse position information, we send a copy of the click event once the mouse position has been refresh
        if (_sendingCopyOfPointerDownEventEnabled)
        {
          // The copy is sent only for a non-zero offset, and the static flag blocks further copies
          // for 0.1 seconds; being static, it is shared by every instance.
          if (Mathf.Abs(translateX) > float.Epsilon || Mathf.Abs(translateY) > float.Epsilon) // here == 0 because it's float value
          {
            _sendingCopyOfPointerDownEventEnabled = false;
            StaticCoroutineManager.DoActionAfterSeconds(() => _sendingCopyOfPointerDownEventEnabled = true, .1f);
            // Sending the copy to the handle lets the dragger start a drag from this same click.
            dragElement.SendEvent(PointerDownEvent.GetPooled(evt));
          }
        }
      });
    }

    /// <summary>
    /// Uses only the hue of c; saturation rises with y and value with x, each from 0 to just under
    /// 1 (e.g. y 127 gives s ≈ 0.498).
    /// </summary>
    void UpdateGradientSliderTexture(Color c)
    {
      Color.RGBToHSV(c, out var h, out _, out _);
      if (colorSliderTexture == null)
        return;


      var pixels = new Color[colorSliderTexture.width * colorSliderTexture.height];
      for (var x = 0; x < colorSliderTexture.width; x++)
      {
        for (var y = 0; y < colorSliderTexture.height; y++)
        {
          var index = x * colorSliderTexture.width + y;
          var s = (float)y / colorSliderTexture.height;
          var v = (float)x / colorSliderTexture.width;

          pixels[index] = Color.HSVToRGB(h, s, v);
        }
      }

      colorSliderTexture.SetPixels(pixels);
      colorSliderTexture.Apply();
      MarkDirtyRepaint();
    }

    /// <summary>
    /// Each pixel's hue comes from its angle around the centre (127.5, 127.5); Atan2's range of -π
    /// to π is mapped onto 0 to 1 by dividing by 2π and adding 0.5, with full saturation and value.
    /// </summary>
    internal void UpdateGradientSliderTextureWithRadialHue()
    {
      if (colorSliderTexture == null)
        return;


      var pixels = new Color[colorSliderTexture.width * colorSliderTexture.height];
      for (var x = 0; x < colorSliderTexture.width; x++)
      {
        for (var y = 0; y < colorSliderTexture.height; y++)
        {
          var index = x * colorSliderTexture.width + y;

          var angle = Mathf.Atan2(y - (255f / 2), x - (255f / 2));
          var normalizedAngle = angle / (Mathf.PI * 2) + 0.5f;
          pixels[index] = Color.HSVToRGB(normalizedAngle, 1f, 1f);
        }
      }

      colorSliderTexture.SetPixels(pixels);
      colorSliderTexture.Apply();
      MarkDirtyRepaint();
    }

    /// <summary>
    /// Hue is ignored; saturation becomes the x pixel and value the flipped y pixel, so higher
    /// value sits higher. Pixels are scaled to element units and shifted by half the area, e.g.
    /// area width 200 and s 0.5 give 127.5 px × 200/255 − 100 = 0.
    /// </summary>
    internal void GetDraggerPositionFromColor(Color c)
    {
      Color.RGBToHSV(c, out _, out float s, out float v);

      float xPosition = (s) * colorSliderTexture.width;
      float yPosition = 255- (v * colorSliderTexture.height);

      float pixelWidthUnit = _areaBar.worldBound.width / colorSliderTexture.width;
      float pixelHeightUnit = _areaBar.worldBound.height / colorSliderTexture.height;
      float translateX = xPosition * pixelWidthUnit - (_areaBar.worldBound.width / 2);
      float translateY = yPosition * pixelHeightUnit - (_areaBar.worldBound.height / 2);

      // Leaves the handle where it is when the layout sizes produce NaN.
      if (float.IsNaN(translateX) || float.IsNaN(translateY))
        return;

      var translate = new Translate(translateX, translateY);
      dragElement.style.translate = translate;
    }

    /// <summary>
    /// At h 0 the angle is −π/2, so posOnCircle is (0, −radius) and, after negation, the handle
    /// moves radius units along +y.
    /// </summary>
    internal void MoveDraggerPositionToHUE(Color c, float radius)
    {
      Color.RGBToHSV(c, out var h, out _, out _);

      Vector2 posOnCircle = new Vector2(
        Mathf.Cos(h * 2 * Mathf.PI - Mathf.PI / 2) * radius,
        Mathf.Sin(h * 2 * Mathf.PI - Mathf.PI / 2) * radius
      );

      float translateX = -posOnCircle.x;
      float translateY = -posOnCircle.y;

      if (float.IsNaN(translateX) || float.IsNaN(translateY))
        return;

      Debug.Log($"translateX: {translateX}, translateY: {translateY}");

      var translate = new Translate(translateX, translateY);
      dragElement.style.translate = translate;
    }

    /// <summary>
    /// Inverse of the placement above: the offset from the centre becomes a pixel, with y negated
    /// so that moving up selects a higher row. For a 255-wide area, offset 0 gives 127.5, which is
    /// read as pixel 127.
    /// </summary>
    internal Color GetColorFromDraggerPosition(Vector2 localTransform)
    {
      // local length to texture2D pixel unit
      float pixelWidthUnit = _areaBar.worldBound.width / colorSliderTexture.width;
      float pixelHeightUnit = _areaBar.worldBound.height / colorSliderTexture.height;
      var commonTexturePosition = new Vector2(
        (localTransform.x + _areaBar.worldBound.width / 2) / pixelWidthUnit,
        (-localTransform.y + _areaBar.worldBound.height / 2) / pixelHeightUnit);
      // Clamping to 0..254 keeps a handle dragged past the edge on the border pixels.
      commonTexturePosition.x = Mathf.Clamp(commonTexturePosition.x, 0, colorSliderTexture.width - 1);
      commonTexturePosition.y = Mathf.Clamp(commonTexturePosition.y, 0, colorSliderTexture.height - 1);

      // Get color from x and y color slider
      Color selectedColor = colorSliderTexture.GetPixel((int)commonTexturePosition.x, (int)commonTexturePosition.y);
      return selectedColor;
    }

    /// <summary>
    /// Repaints the square for the colour's hue, then places the handle from its saturation and
    /// value.
    /// </summary>
    internal void UpdateGradientAndMoveDragger(Color c)
    {
      UpdateGradientSliderTexture(c);
      GetDraggerPositionFromColor(c);
    }
  }
}
