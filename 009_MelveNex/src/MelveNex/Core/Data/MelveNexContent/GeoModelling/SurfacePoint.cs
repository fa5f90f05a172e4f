/*
 * Surface point input block. It wraps one scene object as the position of its InputPoint. The
 * InputPoint's orientation GameObject stays null, so its gradient, strike, dip and azimuth members
 * throw when read for a surface point. Blocks sort by surface id and can make themselves the
 * model's active block.
 */
using System;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MelveNex.Core.Data.MelveNexContent.GeoModelling
{
    /// <summary>
    /// Surface point input block of the geological model
    /// </summary>
    public class SurfacePoint : BaseBlock, IDisposable, IComparable<SurfacePoint>
    {
        public static Action<SurfacePoint> OnValuesChanged;
        public InputPoint InputPoint;

        public int SurfaceId => InputPoint.StructuralElement.Id;
        /// <summary>
        /// Returns IdInGroup, not the group id that InputPoint.Series uses.
        /// </summary>
        public int Series => InputPoint.StructuralElement.IdInGroup;
        public MelveNexGeoModel LinkedGeoModel => InputPoint.StructuralElement.LinkedGeoModel;


        public int CompareTo(SurfacePoint other)
        {
            return InputPoint.CompareTo(other.InputPoint);
        }

        /// <summary>
        /// Constructor which sets all necessitates
        /// </summary>
        public SurfacePoint(BaseBlockArgs baseBlockArgs, GameObject surfacePointGameObject, StructuralElement structuralElement) : base(baseBlockArgs)
        {
            InputPoint = new InputPoint()
            {
                gempyLocalPositionGameObject = surfacePointGameObject,
                StructuralElement = structuralElement
            };
            Name = $"SurfacePoint_{structuralElement.Id}_{structuralElement.IdInGroup}";
            GameObject = surfacePointGameObject;
        }

        public void SetThisBlockAsActive()
        {
            LinkedGeoModel.ActiveBlock = this;
        }


        public override void Dispose()
        {
            // The same object as GameObject, so this removes the block's scene object.
            Object.Destroy(InputPoint.gempyLocalPositionGameObject);
        }
    }
}
