/*
 * Orientation input block. It wraps a scene object whose interactable's manipulator target is the
 * actual point. The constructor moves that target under the geomodel's GameObject and uses it as
 * both the position and the orientation object of its InputPoint. Blocks sort by surface id, can
 * make themselves the model's active block, and destroy their GameObjects on Dispose.
 */
using System;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MelveNex.Core.Data.MelveNexContent.GeoModelling
{
    /// <summary>
    /// Orientation input block of the geological model
    /// </summary>
    public class Orientation : BaseBlock, IDisposable, IComparable<Orientation>
    {
        /// <summary>
        /// Static, so handlers are shared by every orientation instance.
        /// </summary>
        public static Action<Orientation> OnValuesChanged;
        public InputPoint InputPoint;

        public GameObject TargetGameObject;
        public int SurfaceId => InputPoint.StructuralElement.Id;
        /// <summary>
        /// Unlike InputPoint.Series, this returns the element's IdInGroup rather than the group's
        /// id.
        /// </summary>
        public int Series => InputPoint.StructuralElement.IdInGroup;
        public MelveNexGeoModel LinkedGeoModel => InputPoint.StructuralElement.LinkedGeoModel;


        public int CompareTo(Orientation other)
        {
            return InputPoint.CompareTo(other.InputPoint);
        }

        /// <summary>
        /// Constructor which sets all necessitates
        /// </summary>
        public Orientation(BaseBlockArgs baseBlockArgs, GameObject orientationGameObject, StructuralElement structuralElement) : base(baseBlockArgs)
        {
            // The orientation object needs a MelveNexWorldInteractableData in its children; its
            // manipulator target becomes the point.
            WorldInteractable = orientationGameObject.GetComponentInChildren<MelveNexWorldInteractableData>();
            GameObject = orientationGameObject; 
            // Throws if no MelveNexWorldInteractableData exists in the object or its children,
            // because GetComponentInChildren then returns null.
            TargetGameObject = WorldInteractable.manipulatorTarget;
            // SetParent keeps the world position, and the scale set next is relative to the new
            // parent.
            TargetGameObject.transform.SetParent(structuralElement.LinkedGeoModel.GameObject.transform);
            TargetGameObject.transform.localScale = Vector3.one * 0.1f; 

            InputPoint = new InputPoint()
            {
                gempyLocalPositionGameObject = TargetGameObject,
                gempyLocalOrientationGameObject = TargetGameObject,
                StructuralElement = structuralElement
            };

            Name = $"Orientation_{structuralElement.Id}_{structuralElement.IdInGroup}";
        }

        public void SetThisBlockAsActive()
        {
            LinkedGeoModel.ActiveBlock = this;
        }


        public override void Dispose()
        {
            Object.Destroy(GameObject);
            Object.Destroy(TargetGameObject);
            // This is the same object as TargetGameObject unless the InputPoint has been replaced.
            Object.Destroy(InputPoint.gempyLocalPositionGameObject);
        }
    }
}
