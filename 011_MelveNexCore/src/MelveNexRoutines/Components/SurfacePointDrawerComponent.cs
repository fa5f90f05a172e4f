/*
 * Each frame, draws a sphere outline around the surface point taken from the serialized
 * interactable data. The sphere is sized from the point's vertical scale and coloured by its
 * structural element.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.MelveNexRoutines.Helpers.Shapes3D;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Components
{
    public class SurfacePointDrawerComponent : MonoBehaviour
    {
        [SerializeField] private MelveNexWorldInteractableData _melveNexWorldInteractableData;
        private SurfacePoint _surfacePoint;
        
        // Update is called once per frame
        void Update()
        {
            // The point is read on the first Update and then cached, so a later change to
            // BlockToSelect is not seen; the cast throws if the block is not a SurfacePoint.
            if (_surfacePoint == null)
            {
                _surfacePoint = (SurfacePoint)_melveNexWorldInteractableData.BlockToSelect;
            }
            
            // Draw handles from each surface point.
            PrimitivesDrawer.DrawSphereOutline(
                _surfacePoint.GameObject.transform.position, // meterDipPosition - Vector3 - World space.
                _surfacePoint.GameObject.transform.lossyScale.y / 2,  // radius - float.
                _surfacePoint.GameObject.transform, // parent - Transform.
                _surfacePoint.InputPoint.StructuralElement.Color,  // color - Color.
                2
                );
        
        }
    }
}
