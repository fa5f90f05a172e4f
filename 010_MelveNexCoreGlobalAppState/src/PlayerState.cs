/*
 * Holds the latest cast position and normal near the camera; negative infinity means no value has
 * been set.
 */
using UnityEngine;

namespace MelveNex.Core.GlobalAppState
{
  public static class PlayerState
  {
    public static readonly Vector3 InvalidVector3 = Vector3.negativeInfinity;
    public static Vector3 CastedPositionNearCamera { get; internal set; } = InvalidVector3;
    public static Vector3 CastedNormalNearCamera { get; internal set; } = InvalidVector3;
  }
}
