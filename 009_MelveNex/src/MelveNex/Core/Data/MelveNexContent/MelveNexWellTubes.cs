using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.WelveNix;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// The tubes of all wells of a space in one mesh, before they are split into single wells.
    /// </summary>
    public sealed class MelveNexWellTubes : MelveNexContentBase
    {
        public WellTubesState WellTubesState;
        public readonly WelveNixMesh WelveNixMeshTube;
        public readonly VizParamCollection VizParamCollection;

        public override MelveNexContentType Type => MelveNexContentType.WellTubes;

        public override BaseState BaseState
        {
            get => WellTubesState;
            protected set => WellTubesState = (WellTubesState)value;
        }

        /// <summary>
        /// The tube vertices are placed with the space's scaling.
        /// </summary>
        public MelveNexWellTubes(WelveNixBoreholeCylinder cylinders, ref ScalingParam scalingParam) :
            base(cylinders.DataId, 0)
        {
            WelveNixMeshTube = cylinders.Mesh;
            WelveNixMeshTube.ScalingParam = scalingParam;
            VizParamCollection = new VizParamCollection(WelveNixMeshTube);
            Name = "Well tubes";
            WellTubesState = new WellTubesState(this, DataHasher);
            RootState = WellTubesState;
        }
    }
}
