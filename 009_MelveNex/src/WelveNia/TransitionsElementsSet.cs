using MelveNex.Core.GUI.WelveNia;

namespace WelveNia
{
  /// <summary>
  /// This class contains all the necessary to animate an element (an animated panel for example)
  /// It contain the element with a specific style, the style at open and close, a reference
  /// to this element to use. And the trigger to apply the animation.
  /// </summary>
  internal class TransitionsElementsSet
  {
    public readonly WelveNixVisualElementInput TriggerElement;
    public readonly WelveNixVisualElement ClosedElement;
    public readonly WelveNixVisualElement OpenedElement;
    public readonly WelveNixVisualElement OppositeElement;

    public TransitionsElementsSet(WelveNixVisualElementInput triggerElement,
                                  WelveNixVisualElement closedElement,
                                  WelveNixVisualElement openedElement,
                                  WelveNixVisualElement oppositeElement)
    {
      TriggerElement = triggerElement;
      ClosedElement = closedElement;
      OpenedElement = openedElement;
      OppositeElement = oppositeElement;
    }
  }
}
