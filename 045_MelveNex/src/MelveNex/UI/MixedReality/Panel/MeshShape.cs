/*
 * Enumerates mesh shapes; None is the zero value, so default(MeshShape) is None.
 */
namespace MelveNex.UI.MixedReality.Panel
{
  public enum MeshShape
  {
    None,
    Flat,
    Cylindrical
  }
}
