using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;

namespace MelveNex.Core.Data.GeoModeling
{
    /// <summary>
    /// The input points of one structural element: its surface points and orientations.
    /// </summary>
    public class InterpolationInput
    {
        public readonly List<SurfacePoint> _surfacePoints = new();
        public readonly List<Orientation> _orientations = new();
    }
}
