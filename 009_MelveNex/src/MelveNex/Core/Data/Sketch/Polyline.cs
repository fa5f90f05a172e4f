/*
 * Pairs a sketch polyline's serializable control-point data with its scene objects and an id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.Core.Data.Sketch
{
    public class Polyline
    {
        public GameObject GameObject;
        public PolylineComponent Component;
        public LineRenderer LineRenderer;


        /// <summary>
        /// The data stored in the polyline json.
        /// </summary>
        readonly public PolylineData PolylineData;

        private string _id;

        public string Id
        {
            get => _id;
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Returns the data's own list, so edits through it change PolylineData. Vertex copies that
        /// list into a new array on every read.
        /// </summary>
        public List<Vector3> ControlPoints => PolylineData.controlPoints;
        public Vector3[] Vertex => ControlPoints.ToArray();
        public Polyline(string id)
        {
            PolylineData = new PolylineData() { controlPoints = new List<Vector3>() };

            Id = id;
        }

        public Polyline(PolylineData polylineData, string id)
        {
            // Keeps the given data object as it is, shared with the caller.
            PolylineData = polylineData;
            Id = id;
        }
    }
    [Serializable]
    public class PolylineData
    {
        public List<Vector3> controlPoints = new List<Vector3>();
    }
}
