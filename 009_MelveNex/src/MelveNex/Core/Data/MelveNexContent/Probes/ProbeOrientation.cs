/*
 * Orientation measuring block. It reads the probe's up vector as the plane normal and derives
 * strike, dip vector, azimuth and dip relative to the probed content's up axis. Serialization is
 * opt-in, and no member here carries JsonProperty.
 */
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Probes
{
    
    /// <summary>
    /// Class that makes the measurements of the geological orientation.
    /// </summary>
    [JsonObject( MemberSerialization.OptIn )] 
    public class ProbeOrientation : ProbeBaseBlock
    {
        public Vector3 Normal;
        public Vector3 StrikeVector;
        public Vector3 DipVector;

        public float Azimuth;
        public float Dip;
        public float Modus;
        public Vector3 AzimuthDipVector;

        public Vector3 Pole => Normal;

        [JsonConstructor]
        private ProbeOrientation()
        {
        }

        public ProbeOrientation(BaseBlockArgs baseBlockArgs, MelveNexProbe probe) : base(baseBlockArgs, probe)
        {
            // Registers this block with the OrientationComponent in the probe's hierarchy, then
            // computes initial values.
            Probe.GameObject.GetComponentInChildren<OrientationComponent>().orientation = this;
            UpdateData();
        }

        public void UpdateData()
        {
            // A null VisualElement does not match the pattern, so updating proceeds.
            if (VisualElement is {enabledInHierarchy: false})
            {
                return;
            }
            Normal = Probe.GameObject.transform.up;
            StrikeVector = Vector3.Cross(Normal,
                Probe.ProbedContent
                    .GameObject.transform.up);

            DipVector = Vector3.Cross(Normal, StrikeVector);
            
            float azimuth = 90f - Mathf.Rad2Deg *
                Mathf.Atan2(DipVector.z, DipVector.x);

            // Wraps into 0–360. Example: a dip vector along −x gives 90 − 180 = −90, stored as
            // 270.
            Azimuth = azimuth < 0.0f ? azimuth + 360.0f : azimuth;
            Dip = Vector3.Angle(Probe.ProbedContent.GameObject.transform.up, DipVector) - 90;


            // The order is dip in x and azimuth in y, the reverse of InputPoint.AzimuthDipVector.
            AzimuthDipVector.x = Dip;
            AzimuthDipVector.y = Azimuth;
        }
    }
}
