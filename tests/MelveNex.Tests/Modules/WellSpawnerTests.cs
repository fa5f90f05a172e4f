/*
 * Builds two tubes and two collars from WelveNix borehole data, turns them into wells and spawns
 * each well under the test space. The tubes are converted first with the space's scaling and are
 * then paired with the collars. The collar order and the collar names set the order and names of
 * the wells.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Modules.WellSpawner;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace MelveNex.Tests.Modules
{
    /// <summary>
    /// Wells of a space from WelveNix borehole data (033), as the space loader does: tubes and
    /// collars become one MelveNexWell per collar, each spawned under the space.
    /// </summary>
    public class WellSpawnerTests
    {
        [Fact]
        public void EachCollarGetsItsOwnTubeAndIsSpawnedInTheSpace()
        {
            var space = ModulesProgram.Space;
            // Two tubes as line cells: well A runs down from (0,0,0), well B from (10,0,0).
            var tubeVertices = new[]
            {
                new Vector3(0, 0, 0), new Vector3(0, -1, 0), new Vector3(0, -2, 0), new Vector3(0, -3, 0),
                new Vector3(10, 0, 0), new Vector3(10, -1, 0), new Vector3(10, -2, 0), new Vector3(10, -3, 0),
            };
            // Index pairs are line segments, three per tube: vertices 0-3 form the tube at x=0 and
            // vertices 4-7 the tube at x=10.
            var tubeCells = new[] { 0, 1, 1, 2, 2, 3, 4, 5, 5, 6, 6, 7 };
            var cylinders = new WelveNixBoreholeCylinder(
                new WelveNixUnstructRawData(new WelveNixMeshHeader(), new WelveNixMesh(tubeVertices, tubeCells, null, null, true)), "wells/tubes");
            var collarHeader = new WelveNixMeshHeader();
            // Names are listed in collar order, so the first collar, at (10,0,0), is B.
            collarHeader.MetaData["well_names"] = new JArray("B", "A");
            var collars = new WelveNixBoreholeCollars(
                new WelveNixUnstructRawData(collarHeader, new WelveNixMesh(new[] { new Vector3(10, 0, 0), new Vector3(0, 0, 0) }, new[] { 0, 1 })), "wells/collars");

            // The scaling is copied into a local because a property cannot be passed by ref; both
            // calls below use this copy.
            ScalingParam scalingParam = space.ScalingParam;
            var tubes = new MelveNexWellTubes(cylinders, ref scalingParam);
            List<MelveNexWell> wells = WellSpawnerInterface.WelveNixToMelveNexWellCollars(tubes, collars, ref scalingParam);
            GameObject[] spawned = wells.Select(w => WellSpawnerInterface.SpawnWell(w, space)).ToArray();

            // Wells follow the collar order B, A, and each well gets the tube under its own
            // collar. B's points all have x = 10 even though the tube at x = 10 is the second
            // tube.
            Assert.Equal(new[] { "B", "A" }, wells.Select(w => w.WellName));
            Assert.All(wells[0].WellPointsWorld, p => Assert.Equal(10f, p.x));
            Assert.All(wells[1].WellPointsWorld, p => Assert.Equal(0f, p.x));
            // Every spawned object hangs under the space's container and is named after its well.
            Assert.All(spawned, go => Assert.Same(space.ContainerTransform, go.transform.parent));
            Assert.Equal("A", spawned[1].name);
            // The tube renderer draws the game-space points, not the world ones.
            Assert.Equal(wells[1].WellPointsGame, wells[1].TubeRenderer.points);
        }
    }
}
