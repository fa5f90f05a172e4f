/*
 * Two-value enum: SurfacePoint is 0 and the default, Orientation is 1.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.GemPy
{
    public enum InputType
    {
        SurfacePoint,
        Orientation,
    }
}
