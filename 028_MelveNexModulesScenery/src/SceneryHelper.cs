using UnityEngine;
using UnityEngine.Rendering;

namespace MelveNex.Modules.Scenery
{
    /// <summary>
    /// Holds scene references and paired dark/light materials only; it swaps nothing itself, so
    /// whatever changes the scenery's look must read these fields and apply them.
    /// </summary>
    public class SceneryHelper : MonoBehaviour
    {
        // Reference to the horizon mountains in the scene
        public GameObject horizonMountains;
        public Material mountainsDark;
        public Material mountainsLight;

        // Skybox materials
        public Material skyboxDark;
        public Material skyboxLight;

        // Reference to the floor in the scene
        public GameObject floor;
        /// <summary>
        /// Floor grid styles come in dark/light pairs; keep each pair assigned together.
        /// </summary>
        public Material floorGridCheckersDark;
        public Material floorGridCheckersLight;
        public Material floorGridLinesDark;
        public Material floorGridLinesLight;
        public Material floorGridLinesTransparentDark;
        public Material floorGridLinesTransparentLight;
    }
}
