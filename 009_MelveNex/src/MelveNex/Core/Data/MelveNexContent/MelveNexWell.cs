using System.Linq;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.WelveNix;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// One well: its collar point and its tube trajectory with the attributes along it.
    /// </summary>
    public sealed class MelveNexWell : MelveNexContentBase
    {
        public WellState WellState;
        public readonly string WellName;

        /// <summary>
        /// The collar (top point) of the well, one vertex.
        /// </summary>
        public readonly WelveNixMesh CollarLocation;

        /// <summary>
        /// The trajectory points of the well and their attributes.
        /// </summary>
        public readonly WelveNixMesh TubeMesh;

        public readonly VizParamCollection VizParamCollection;
        public MeshRenderer MeshRenderer;
        public TubeRenderer TubeRenderer;

        public override MelveNexContentType Type => MelveNexContentType.Well;

        public override BaseState BaseState
        {
            get => WellState;
            protected set => WellState = (WellState)value;
        }

        public Vector3[] WellPointsWorld => TubeMesh.VerticesWorld;

        public Vector3[] WellPointsGame => TubeMesh.VerticesGame;

        /// <summary>
        /// One colour per trajectory point from the active attribute's colour bar; white where the
        /// well has no attribute to show.
        /// </summary>
        public Color32[] PointColors
        {
            get
            {
                var count = TubeMesh.Vertices.Length;
                var attributeName = VizParamCollection?.ActiveAttributeName;
                if (attributeName == null
                    || !VizParamCollection.Parameters.TryGetValue(attributeName, out var vizParam)
                    || !TubeMesh.VertexAttributes.TryGetValue(attributeName, out var values))
                {
                    return Enumerable.Repeat((Color32)Color.white, count).ToArray();
                }

                return Enumerable.Range(0, count)
                    .Select(i => (Color32)(i < values.Length ? vizParam.EvaluateColor(values[i]) : Color.white))
                    .ToArray();
            }
        }

        /// <param name="pointId">Index of the well among the collars of its data.</param>
        public MelveNexWell(string wellName, WelveNixMesh collarLocation, WelveNixMesh tubeMesh,
            VizParamCollection vizParamCollection, string dataId, int pointId) : base(dataId, pointId)
        {
            WellName = wellName;
            CollarLocation = collarLocation;
            TubeMesh = tubeMesh;
            VizParamCollection = vizParamCollection;
            Name = wellName;
            WellState = new WellState(this, DataHasher);
            RootState = WellState;
        }
    }
}
