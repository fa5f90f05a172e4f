/*
 * Obsolete content type for a clipping primitive. It builds the id "clipping_primitive/{dataId}",
 * takes a random animal name and belongs to the given space. Its state lives in
 * ClippingPrimitiveState, which the BaseState override reads and writes.
 */
using System;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.PrimalRoutines;
using JetBrains.Annotations;

namespace MelveNex.Core.Data.MelveNexContent
{
    [PublicAPI]
    [Obsolete]
    // ReSharper disable once InconsistentNaming
    public sealed class MelveNexClippingPrimitive : MelveNexContentBase
    {
        public BaseState ClippingPrimitiveState;
        public override MelveNexContentType Type => MelveNexContentType.ClippingPrimitive;

        public sealed override BaseState BaseState { get => ClippingPrimitiveState; protected set => ClippingPrimitiveState = value; }

        public MelveNexClippingPrimitive(string dataId, MelveNexSpace space) : base($"clipping_primitive/{dataId}", 0)
        {
            ClippingPrimitiveState = new BaseState(this);
            Name = MelveNex.Core.PrimalRoutines.Random.GetRandomAnimalName();
            this.Space = space;
        }
    }

}
