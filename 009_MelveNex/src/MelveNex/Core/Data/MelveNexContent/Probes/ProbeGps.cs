/*
 * GPS probe block. It instantiates the GPS prefab under the probe's space and caches the Torus and
 * Line used to show accuracy. ModelMeter converts the space scale into model units per projected
 * meter using a CoordinateConverter that other code must assign first.
 */
using System;
using MelveNex.Core.Data.GeoReferencing;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.GeoLocation;
using Shapes;
using UnityEngine;

namespace  MelveNex.Core.Data.MelveNexContent.Probes
{
    public class ProbeGps : ProbeBaseBlock
    {
        private static GameObject GpsPrefab => MelveNexLoader.GpsPrefab; 
        
        public GameObject GPSPrefab;
        
        public CoordinateConverter CoordinateConverter;
        

        public string UserID;
        public Guid DeviceID;
        public bool IsActiveAndLocating;
        

        /// <summary>
        /// Throws until CoordinateConverter is set, because the constructor never assigns it.
        /// </summary>
        public double ModelMeter => Probe.Space.ScalingParam.Scale /
                                        CoordinateConverter.ProjectedMetersPerUnit;
        
        public  Torus AccuracyTorus;
        public  Line AccuracyLine;
        
        public Location LatestConvertedLocation;

        public ProbeGps(BaseBlockArgs baseBlockArgs, MelveNexProbe probe) : base(baseBlockArgs, probe)
        {
            // Without a space the constructor returns early, leaving the prefab, the shapes and
            // UserID unset.
            if (probe.Space == null)
            {
                Debug.LogError($"No space selected");
                IsActiveAndLocating = false;
                return;
            }
            UserID = User;
            // With worldPositionStays true, the instance keeps the prefab's world pose under its
            // new parent.
            GPSPrefab = GameObject.Instantiate(GpsPrefab, probe.Space.GameObject.transform, true);
            GPSPrefab.name = "GpsProbe";

            AccuracyTorus = GPSPrefab.GetComponentInChildren<Torus>();
            AccuracyLine = GPSPrefab.GetComponentInChildren<Line>();
        }
    }
}
