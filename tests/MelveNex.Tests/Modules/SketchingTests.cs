/*
 * Feeds a hand-made six-point path to Sketching.SimplifyPath and checks which points survive.
 */
using System.Collections.Generic;
using MelveNex.API.Content.Modification.Annotations;
using UnityEngine;
using Xunit;

namespace MelveNex.Tests.Modules
{
    /// <summary>
    /// Job D34: a drawn sketch line is simplified (012, Ramer-Douglas-Peucker) before it is kept.
    /// </summary>
    public class SketchingTests
    {
        [Fact]
        public void PointsWithinEpsilonOfTheLineAreDroppedAndACornerIsKept()
        {
            var drawn = new List<Vector3>
            {
                new Vector3(0, 0, 0), new Vector3(1, 0.001f, 0), new Vector3(2, 0, 0),
                new Vector3(3, 1, 0), new Vector3(4, 2.001f, 0), new Vector3(5, 3, 0),
            };

            // Against the chord (0,0)-(5,3), (2,0) is the farthest point at about 1.03, so it is
            // kept. On (0,0)-(2,0), the point (1,0.001) is 0.001 away. On (2,0)-(5,3), (3,1) and
            // (4,2.001) are each under 0.001 away. All of these are below 0.01, so they are
            // dropped.
            List<Vector3> kept = Sketching.SimplifyPath(drawn, 0.01f);

            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(5, 3, 0) }, kept);
        }
    }
}
