/*
 * Stores the build number as an asset and loads it lazily from Resources, where AppConfig reads it
 * to build the application version.
 */
using UnityEngine;

namespace MelveNex.Core.Data
{
    /// <summary>
    /// Store at runtime the APK version.
    /// </summary>
    [CreateAssetMenu(fileName = "BuildInfo", menuName = "ScriptableObjects/MelveNex/BuildInfo", order = 1)]
    public class BuildInfo : ScriptableObject
    {
        private static BuildInfo _instance;

        public string number;

        public static BuildInfo Instance
        {
            get
            {
                // A failed load leaves the field null, so the next access tries again.
                if (_instance is null)
                    _instance = Resources.Load<BuildInfo>("MelveNex/ScriptableObjects/BuildInfo");
                return _instance;
            }
        }
    }
}
