/*
 * Each frame draws debug gizmos for the Orientation selected through a sibling interactable data:
 * its plane with a strike line, a plain plane at an undistorted target object, and optionally a
 * sphere outline in the structural element's color.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.MelveNexRoutines.Helpers.Shapes3D;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Components
{
    public class OrientationDrawerComponent : MonoBehaviour
    {
        [SerializeField]
        private MelveNexWorldInteractableData _melveNexWorldInteractableData;

        [SerializeField]
        private GameObject _undistortedTargetGameObject;

        private Orientation _orientation;

        public bool drawSphereOutline = true;

        private void Update()
        {
            // The orientation is cached once found. The cast throws if BlockToSelect is another
            // block type, and a null result is retried on later frames.
            if (_orientation == null)
                _orientation = (Orientation) _melveNexWorldInteractableData.BlockToSelect;

            if (_orientation == null) return;

            PrimitivesDrawer.DrawOrientation(Vector3.zero, _orientation.GameObject.transform, 
                _orientation.InputPoint.StrikeVector);

            PrimitivesDrawer.DrawOrientation(Vector3.zero, _undistortedTargetGameObject.transform); 

            #region Sphere

            // The radius is half the object's world y scale; for example, a lossy y of 0.4 gives
            // 0.2, drawn with line width 2.
            if(drawSphereOutline)
                PrimitivesDrawer.DrawSphereOutline(_orientation.GameObject.transform.position,
                    _orientation.GameObject.transform.lossyScale.y/ 2,
                    _orientation.GameObject.transform,
                    _orientation.InputPoint.StructuralElement.Color,
                    2);

            #endregion
        }
    }
}
