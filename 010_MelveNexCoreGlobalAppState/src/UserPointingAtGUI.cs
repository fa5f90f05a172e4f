using MelveNex.Core.GlobalAppState;


namespace MelveNex.Core.GlobalAppState
{
  /// <summary> Notes which UI elements the user is currently pointing at. UI element focus normally doesn't require pointing,
  /// but in XR (as opposed to mouse input) UI elements often require both pointing and a special focus event. </summary>
  public static class UserPointingAtGUI
  {
    /// <summary> UGUI interface elements. These failure to officially support XR may create temporary problems. </summary>
    public static bool UGUI = false;
    /// <summary> UIToolkit interface elements. Functions correctly in mouse and XR input modes out of the box.</summary>
    public static bool UITK = false;
    /// <summary> MixedReality interface elements, specifically those affected by pointer raycasting (pointing with a finger or clicking)
    /// must set this to true in order to prevent clicks that hit them from passing through and triggering worlds in the explorer.</summary>
    public static bool PrimaryPointerMixedRealityUI = false;
    /// <summary> This lets an external source like MelveNex Cloud render an overlay over the current space, which will also block raycast events/click. </summary>
    public static bool ExternalOverlay = false;

    /// <summary> Global, per-frame data set. When true, implies the user is/might be interacting with one or more UI elements. </summary>
    public static bool Any => UITK || UGUI || PrimaryPointerMixedRealityUI || ExternalOverlay;
  }
}
