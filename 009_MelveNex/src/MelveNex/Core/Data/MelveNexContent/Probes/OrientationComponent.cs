/*
 * Unity component that refreshes its assigned probe orientation's data every frame, when one is
 * set.
 */
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Probes
{
    public class OrientationComponent : MonoBehaviour
    {
        public ProbeOrientation orientation;

        private void Update()
        {
            orientation?.UpdateData();
        }
    }
}
