/*
 * Each frame, shows a label at the primary pointer with that pointer's position mapped back
 * through the selected content's scaling. The method returns early when the pointer position is
 * invalid or nothing is selected.
 */
using MelveNex.Core.MelveNexRoutines.Helpers.Shapes3D;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using Plugins.elleLin.Core;
using UnityEngine;

namespace MelveNex.UI.InputControls.Components
{
    public class GetPointerGeoLocatedCoordsComponent : MonoBehaviour
    {
        private Camera _camera;

        private void Start()
        {
            _camera = Camera.main;
        }

        private void Update()
        {
            var mousePosition = MRTKData.PrimaryPointerPosition;
            // A negative-infinity x marks a pointer that has no valid position this frame.
            if (float.IsNegativeInfinity(mousePosition.x))
            {
                return;
            }
            var selectedPortal = GlobalSelector.SelectedContent;
            if (selectedPortal == null)
            {
                return;
            }

            // Applies the inverse scale-and-shift of the selected space's scaling parameters to
            // turn the pointer position into real coordinates.
            var realCoords = selectedPortal.Space.ScalingParam.ScaleAndShiftInverted(mousePosition);

            PrimitivesDrawer.DrawLabel2D(mousePosition, $"Coordinate: {realCoords}", new Color());
        }
    }
}
