/*
 * Holds the mesh renderer and tube renderer that the spawner copies onto each well.
 */
using UnityEngine;

namespace MelveNex.Modules.WellSpawner.Components
{
    public class WellHelper : MonoBehaviour
    {
        public MeshRenderer meshRenderer;
        public TubeRenderer tubeRenderer;
    }
}
