/*
 * Holds what one gempy input point needs: its structural element, and GameObjects whose transforms
 * give its local position and, for orientations, its attitude. Ids come through the structural
 * element and position is read live from localPosition. AzimuthDipVector, GradientVector,
 * StrikeVector and DipVector all read the orientation GameObject, so it must be set before they
 * are used. Points sort by surface id only.
 */
using System;
using MelveNex.Core.Data.GeoModeling;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.GeoModelling
{
    /// <summary>
    /// Data directly relevant for gemPy
    /// </summary>
    public struct InputPoint : IComparable<InputPoint>
    {
        /// <summary>
        /// Every id and the geomodel link are read through this field, so leaving it unset makes
        /// those members throw.
        /// </summary>
        public StructuralElement StructuralElement;


        public int SurfaceId => StructuralElement.Id;
        public int Series => StructuralElement.StructuralGroup.Id;

        /// <summary>
        /// Position local to the gempy model
        /// </summary>
        public Vector3 Position => gempyLocalPositionGameObject.transform.localPosition;

        /// <summary>
        /// GameObject associated with this SurfacePointRock that holds location and orientation (if it's an orientation)
        /// </summary>
        public GameObject gempyLocalPositionGameObject;

        /// <summary>
        /// GameObject associated with this SurfacePointRock that holds location and orientation (if it's an orientation)
        /// </summary>
        public GameObject gempyLocalOrientationGameObject;
        
        /// <summary>
        /// Returns the orientation object's up direction in the model space pivot's local frame,
        /// with y and z swapped. It writes debug logs on every read.
        /// </summary>
        public Vector3 GradientVector
        {
            get
            {
                // Calculate the vector components using sine and cosine functions
                float x = Mathf.Sin(Mathf.Deg2Rad * Dip) * Mathf.Sin(Mathf.Deg2Rad * Azimuth) * Polarity;
                float y = Mathf.Sin(Mathf.Deg2Rad * Dip) * Mathf.Cos(Mathf.Deg2Rad * Azimuth) * Polarity;
                float z = Mathf.Cos(Mathf.Deg2Rad * Dip) * Polarity;

                var gradientVector = new Vector3(x, y, z );
                
                Debug.Log("Gradient vector" + gradientVector);

                Debug.Log("Gradient1: up" + gempyLocalOrientationGameObject.transform.up);
                var up = StructuralElement.LinkedGeoModel.Space.PivotTransform.InverseTransformDirection(gempyLocalOrientationGameObject.transform.up);
                
                gradientVector = new Vector3(up.x, up.z, up.y);
                Debug.Log("Gradient: Local up" + up);

                var transformRight = gempyLocalOrientationGameObject.transform.right;
                transformRight.x = -transformRight.x;
                return gradientVector;
            }
        }
        public Vector3 StrikeVector =>
            Vector3.Cross(-gempyLocalOrientationGameObject.transform.up, StructuralElement.LinkedGeoModel.Space.GameObject.transform.up);

        public Vector3 DipVector                 
            => Vector3.Cross(StrikeVector,
                GradientVector);
        
        
        
       

        private float Azimuth => AzimuthDipVector.x;
        private float Dip => AzimuthDipVector.y;
        
        private float Polarity => AzimuthDipVector.z;

        /// <summary>
        /// With normal n = up, strike = n × world up and dip = n × strike. For a unit normal the
        /// dip vector's y is n.y² − 1, which is never positive. Its angle to up is therefore at
        /// least 90°, so dip falls in 0–90.
        /// </summary>
        public Vector3 AzimuthDipVector
        {
            get
            {
                var normal = gempyLocalOrientationGameObject.transform.up;
                var strikeVector = Vector3.Cross(normal, Vector3.up);
                var dipVector =  Vector3.Cross(normal, strikeVector);
            
                // Get the azimuth. 
                var azimuth = 90f -  Mathf.Rad2Deg *
                    Mathf.Atan2(dipVector.z,
                        dipVector.x);

                // Atan2 yields (−180°, 180°], so 90 minus it lies in [−90°, 270°), and wrapping
                // the negatives gives 0–360. Example: a dip vector along −x gives atan2 = 180°, so
                // the azimuth is −90°, stored as 270°.
                azimuth = azimuth < 0.0f ? azimuth + 360.0f : azimuth;
                var dip = Vector3.Angle(Vector3.up, dipVector) - 90;

                // A horizontal normal (y = 0) counts as −1.
                var polarity = normal.y > 0 ? 1 : -1;

                // A vertical normal makes both cross products zero, and Unity's Vector3.Angle
                // returns 0 for a zero vector. Dip then comes out as −90, which is reset to 0.
                if (dip == -90f)
                {
                    dip = 0;
                }
                Vector3 azimuthDip = new Vector3(azimuth, dip, polarity);
                return  azimuthDip;
            }
        }

        /// <summary>
        /// Points with equal surface ids compare as 0, so their relative order is left to the sort.
        /// </summary>
        public int CompareTo(InputPoint other)
        {
            return SurfaceId.CompareTo(other.SurfaceId);
        }
        
    }
}
