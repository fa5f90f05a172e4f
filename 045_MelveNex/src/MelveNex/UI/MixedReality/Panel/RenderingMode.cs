/*
 * Enumerates rendering modes; Uninitialized is the zero value, so an unassigned field reads
 * Uninitialized.
 */
namespace MelveNex.UI.MixedReality.Panel
{
  public enum RenderingMode
  {
    Uninitialized,
    AlwaysHide,
    ShowIfHasContent,
    ShowAsOverlay,
    ShowAsOverlayAndExtendNearClipPlane
  }
}
