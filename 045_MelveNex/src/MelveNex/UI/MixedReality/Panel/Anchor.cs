/*
 * Enumerates seven anchor choices, from None through World, camera and hand targets, to
 * ParentPanel.
 */
namespace MelveNex.UI.MixedReality.Panel
{
  public enum Anchor
  {
    None,
    World,
    CameraNear,
    CameraFar,
    LeftHand,
    RightHand,
    ParentPanel
  }
}
