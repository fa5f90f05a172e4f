/*
 * Defines plain data records for point input: surface points that carry a position, id, stack,
 * formation and colour, and orientation points that add azimuth, inclination and polarity.
 * UserInputSchema gathers both kinds into two lists whose JSON keys are set by the Newtonsoft
 * attributes. Its two Add overloads send each item to the matching list, chosen by the item's
 * static type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvaRix.Core
{
    public class Interface
    {
        [SerializeField] public float X;
        [SerializeField] public float Y;
        [SerializeField] public float Z;
        /// <summary>
        /// The constructor does not assign this field, so it stays null until it is set directly.
        /// </summary>
        public string Name;
        [SerializeField] public int Id;
        [SerializeField] public int Stack;
        [SerializeField] public string Formation;
        [SerializeField] public float[] Color;

        public Interface(float x, float y, float z, int id, int stack, string formation, float[] color)
        {
            X = x;
            Y = y;
            Z = z;
            Id = id;
            Stack = stack;
            Formation = formation;
            Color = color;
        }
    }

    public class OrientationPoint
    {
        public float X;
        public float Y;
        public float Z;
        public float Azimuth;
        public float Inclination;
        public float Polarity;
        public string Formation;
        public int Id;
        /// <summary>
        /// Because this field is readonly, Stack can be set only in the constructor, unlike the
        /// other public fields.
        /// </summary>
        public readonly int Stack;
        public float[] Color;

        public OrientationPoint(
            float x,
            float y,
            float z,
            float az,
            float inc,
            float polarity,
            int id,
            int stack,
            string formation,
            float[] color
        )
        {
            X = x;
            Y = y;
            Z = z;
            Azimuth = az;
            Inclination = inc;
            Polarity = polarity;
            Id = id;
            Stack = stack;
            Formation = formation;
            Color = color;
        }
    }

    public class UserInputSchema
    {
        /// <summary>
        /// JsonProperty fixes the serialized key to Interface_points, whatever the C# field is
        /// called.
        /// </summary>
        [SerializeField, JsonProperty("Interface_points")]
        public List<Interface> SurfacePoints;

        [SerializeField, JsonProperty("Orientation_points")]
        public List<OrientationPoint> Orientations;

        public UserInputSchema()
        {
            SurfacePoints = new List<Interface>();
            Orientations = new List<OrientationPoint>();
        }

        /// <summary>
        /// Keeps the given list references as they are. If either argument is null, the matching
        /// Add overload later throws NullReferenceException.
        /// </summary>
        public UserInputSchema(List<Interface> surfacePoints, List<OrientationPoint> orientations)
        {
            SurfacePoints = surfacePoints;
            Orientations = orientations;
        }

        public void Add(Interface item)
        {
            this.SurfacePoints.Add(item);
        }

        public void Add(OrientationPoint item)
        {
            this.Orientations.Add(item);
        }
    }
}
