/*
 * Each frame labels the probe with its geolocated coordinate. While the orientation child object
 * is active, it also draws the strike and dip of the probe's first Orientation-type block on a
 * small plane.
 */
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.MelveNexRoutines.Helpers.Shapes3D;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Routines;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Components
{
    public class ProbeComponent : MonoBehaviour
    {
        public MelveNexProbe MelveNexProbe;

        public ProbesChildrenGameObjects childrenGameObjects;

        public float sphereFactor = 500;

        private GameObject Orientation => childrenGameObjects.orientation;

        private void Update()
        {
            if (MelveNexProbe != null) 
                PrimitivesDrawer.DrawLabel2D(MelveNexProbe.Transform,
                    $"Coordinate: {MelveNexProbe.GetMelveNexContentGeoLocatedPosition()}");

            // This reads childrenGameObjects before the probe null check, so the orientation child
            // must be assigned even when no probe is set.
            if (!Orientation.activeSelf) return;

            var probeTransform = transform;
            // Depends on the hierarchy: the third child of this object, then that child's first
            // child. GetChild throws if either index is missing.
            var orientationPlane = probeTransform.GetChild(2).GetChild(0);

            if (MelveNexProbe == null) return;

            // FirstOrDefault yields null when no block has BlockType.Orientation, and casting null
            // keeps it null for the check below.
            var probeBaseBlock =
                (ProbeOrientation) MelveNexProbe.Blocks.FirstOrDefault(b => b.BlockType == BlockType.Orientation);

            if(probeBaseBlock == null) return;
                
            PrimitivesDrawer.DrawOrientation(Vector3.zero, 1, probeTransform, orientationPlane,
                probeBaseBlock.StrikeVector, probeBaseBlock.DipVector);
        }
    }
}
