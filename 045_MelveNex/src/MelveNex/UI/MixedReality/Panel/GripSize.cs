/*
 * Enumerates two grip sizes; Small is the zero value, so default(GripSize) is Small.
 */
namespace MelveNex.UI.MixedReality.Panel
{
  public enum GripSize
  {
    Small,
    Large
  }
}
