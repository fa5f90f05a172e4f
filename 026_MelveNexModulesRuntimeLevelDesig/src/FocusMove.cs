/*
 * Declares the two focus move kinds: camera and object.
 */
namespace MelveNex.Modules.RuntimeLevelDesign
{
  enum FocusMove
  {
    Camera,
    Object
  }
}
