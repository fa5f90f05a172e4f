using MelveNex.Core.Data.State;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// A 3D object (page, sphere, surface point, orientation...) placed in a space; its kind and
    /// transform live in its state.
    /// </summary>
    public sealed class MelveNexObject3D : MelveNexContentBase
    {
        public Object3DState Object3DState;

        public override MelveNexContentType Type => MelveNexContentType.Object3D;

        public override BaseState BaseState
        {
            get => Object3DState;
            protected set => Object3DState = (Object3DState)value;
        }

        /// <param name="dataId">Kind and id, e.g. "page/42".</param>
        public MelveNexObject3D(string dataId, int melveNexContentCounter = 0) : base(dataId, melveNexContentCounter)
        {
            Object3DState = new Object3DState(this);
            RootState = Object3DState;
        }
    }
}
