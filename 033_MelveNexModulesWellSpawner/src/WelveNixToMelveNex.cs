/*
 * Splits one combined tube mesh, which holds several well paths, into one mesh per well and pairs
 * each piece with a collar point to build MelveNexWell objects. Segment ends are found where the
 * tube's cell index pairs stop continuing each other. The first vertex of each segment is taken as
 * that well's top, and each collar takes the segment whose top lies nearest to it. The vertex
 * range and every vertex attribute over it are then copied into a new mesh.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.Data.Modifiers;
using UnityEngine;

namespace MelveNex.Modules.WellSpawner
{
    //It is assumed that the collar and trajectories are ordered in the same order.
    // This means that wellNames[i] is the name that corresponds to location[i]
    internal static class WelveNixToMelveNex
    {
        /// <summary>
        /// Returns one well per collar vertex, so the count follows the collars and not the tube
        /// segments. scalingParam is only read here and set on each collar mesh.
        /// </summary>
        public static List<MelveNexWell> ToWellCollars(MelveNexWellTubes melveNexWellTubes, WelveNixBoreholeCollars welveNixCollars, ref ScalingParam scalingParam)
        {
            var allCollarLocation = welveNixCollars.Mesh.VerticesWorld;


            var wellCollarData = new List<MelveNexWell>();
            var segments = FindIndexEndOfSegments(melveNexWellTubes.WelveNixMeshTube.Cells); //Gets the end index of each well
            List<Vector3> topTubesCoord = GetTopTubesCoord(melveNexWellTubes.WelveNixMeshTube.VerticesWorld, segments); //Gets the top vertex of each well.

            for (int i = 0; i < allCollarLocation.Length; i++)
            {
                var wellName = welveNixCollars.WellNames[i];
                var dataId = ((WelveNixBase)welveNixCollars).DataId;
                var pointId = i;
                var welveNixMesh = new WelveNixMesh(new Vector3[] { allCollarLocation[i] }, new int[] { 1 }) { ScalingParam = scalingParam };

                // Nothing stops two collars from picking the same segment; each then gets its own
                // copy of that tube.
                var closestIndex = FindClosestIndex(topTubesCoord, allCollarLocation[i]);

                // Segment k starts one past the end of segment k-1. Example: segments [2, 5] give
                // start 3 and end 5 for k = 1.
                int startIndex;
                if (closestIndex == 0) { startIndex = 0; }
                else { startIndex = segments[closestIndex - 1] + 1; }

                var endIndex = segments[closestIndex];

                // Passes endIndex + 1 as an exclusive end, so the vertex at endIndex itself is
                // kept. Example: start 4, end 9 copies vertices 4 to 9.
                var welveNixWellTubes = SplitTubesIntoSingleWells(melveNexWellTubes, startIndex, endIndex + 1);

                var vizParamCollection = melveNexWellTubes.VizParamCollection;
                var melveNexWell = new MelveNexWell(wellName, welveNixMesh, welveNixWellTubes, vizParamCollection, dataId, pointId);
                wellCollarData.Add(melveNexWell);


            }

            return wellCollarData;
        }

        /// <summary>
        /// Linear scan for the smallest Euclidean distance. The strict comparison keeps the
        /// earliest index on ties, and an empty list yields 0.
        /// </summary>
        private static int FindClosestIndex(List<Vector3> topTubesCoord, Vector3 allCollarLocation)
        {
            var index = 0;
            var distance = float.MaxValue;
            for (int i = 0; i < topTubesCoord.Count; i++)
            {
                var tempDistance = Vector3.Distance(topTubesCoord[i], allCollarLocation);
                if (tempDistance < distance)
                {
                    distance = tempDistance;
                    index = i;
                }
            }

            return index;
        }
        /// <summary>
        /// With segments [2, 5] this returns vertices 0 and 3, since each later well starts one
        /// past the previous end.
        /// </summary>
        private static List<Vector3> GetTopTubesCoord(Vector3[] verticesGame, List<int> segments)
        {
            var allTubesCoord = new List<Vector3> { verticesGame[0] };
            for (var i = 0; i < segments.Count - 1; i++)//-1 Because we add the first coord manually because endindex + 1
            {
                allTubesCoord.Add(verticesGame[segments[i] + 1]);
            }
            return allTubesCoord;

        }

        /// <summary>
        /// Reads the cells as pairs (a0, b0, a1, b1, ...) and records b_k wherever it differs from
        /// a_(k+1). Example: [0,1,1,2,3,4,4,5] gives [2, 5], with 5 coming from the final step.
        /// This relies on each well's vertices being numbered contiguously.
        /// </summary>
        static List<int> FindIndexEndOfSegments(int[] allIndices)
        {
            var allEndIndex = new List<int>();

            for (int i = 1; i < allIndices.Length - 1; i += 2)
            {
                var ind = allIndices[i];
                var nextInd = allIndices[i + 1];
                if (ind != nextInd) { var newInd = (int)ind; allEndIndex.Add(newInd); }
            }

            allEndIndex.Add(allIndices[allIndices.Length - 1]);

            return allEndIndex;
        }

        static WelveNixMesh SplitTubesIntoSingleWells(MelveNexWellTubes melveNexWell, int startIndex, int endIndex)
        {
            var mesh = melveNexWell.WelveNixMeshTube.VerticesWorld;

            // endIndex is exclusive, so the slice holds endIndex - startIndex vertices. Each
            // attribute array is cut over the same range, which assumes one value per vertex.
            var verticesGame = new Vector3[endIndex - startIndex];

            System.Array.Copy(mesh, startIndex, verticesGame, 0, endIndex - startIndex);

            var vertexAttributes = melveNexWell.WelveNixMeshTube.VertexAttributes;

            var vertexAttubutesTemp = new SortedDictionary<string, float[]>();
            foreach (var key in vertexAttributes.Keys)
            {
                var attribute = vertexAttributes[key];
                var tempVertexAttribute = new float[endIndex - startIndex];
                System.Array.Copy(attribute, startIndex, tempVertexAttribute, 0, endIndex - startIndex);
                vertexAttubutesTemp.Add(key, tempVertexAttribute);
            }

            // Cells are rebuilt as 0 to n-1, so they index the copied slice rather than the
            // original tube.
            var cells = Enumerable.Range(0, endIndex - startIndex).ToArray();

            var well = new WelveNixMesh(verticesGame, cells, null, vertexAttubutesTemp, true);
            return well;

        }
    }
}
