using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Probes
{
    /// <summary>
    /// Serializable so these references can be assigned in the Unity inspector.
    /// </summary>
    [System.Serializable]
    public class ProbesChildrenGameObjects
    {
        /// <summary>
        /// Sensor GameObject.
        /// </summary>
        public GameObject sensor;
        /// <summary>
        /// This is the GameObject to which the orientation script will be attached.
        /// </summary>
        public GameObject orientation;
        /// <summary>
        /// Visualizing Spheres.
        /// </summary>
        public GameObject outerSphere;
        /// <summary>
        /// Visualizing Spheres.
        /// </summary>
        public GameObject innerSphere;
        /// <summary>
        /// The rig mobile avatar that serves as a visual representation of user which is associated with this app instance.
        /// </summary>
        public GameObject mobileAvatar;
    }
}
