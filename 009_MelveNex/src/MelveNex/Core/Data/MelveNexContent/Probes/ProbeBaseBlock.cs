/*
 * Base of every probe block. The constructor sets an id (the text of a random number when none is
 * given), a name that falls back to the block type, and an address built from the type and id. It
 * then links the block to its probe as Probe and ParentContent and registers it there. Dispose
 * reverses this: it leaves the probe, destroys the block's own scene object and detaches its UI
 * element.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.MelveNexContent.Probes
{
    /// <summary>
    /// A block of a probe (sensor, orientation, GPS, tape measure). Its address, e.g. "Gps/42",
    /// is what the probe's meta stores.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ProbeBaseBlock : BaseBlock
    {
        [JsonProperty("id")] public string DataContainerId;
        public string Address;
        public bool IsNew;
        public MelveNexProbe Probe;

        [JsonProperty("project")] public string SpaceId => Probe?.SpaceId;

        protected ProbeBaseBlock(BaseBlockArgs baseBlockArgs, MelveNexProbe probe) : base(baseBlockArgs)
        {
            DataContainerId = baseBlockArgs.DataContainerId ?? $"{MelveNex.Core.PrimalRoutines.Random.SystemRandom.Next()}";
            IsNew = baseBlockArgs.IsNew;
            Name = baseBlockArgs.BlockName ?? baseBlockArgs.BlockType.ToString();
            Address = $"{baseBlockArgs.BlockType}/{DataContainerId}";
            Probe = probe;
            ParentContent = probe;
            probe.AddBlockToProbe(this);
        }

        [JsonConstructor]
        protected ProbeBaseBlock()
        {
        }

        public override void Dispose()
        {
            Probe?.RemoveBlockFromProbe(this);
            // The probe's own GameObject is never destroyed here, so disposing a block that shares
            // it leaves the probe's object in place.
            if (GameObject != null && (Probe == null || GameObject != Probe.GameObject))
            {
                Object.Destroy(GameObject);
            }

            VisualElement?.RemoveFromHierarchy();
        }
    }
}
