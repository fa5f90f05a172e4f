using MelveNex.Core.Data.Settings;
using UnityEngine;

namespace MelveNex.Core.GlobalAppState
{
    public static class GlobalSettingsState
    {
        //* PROPERTIES ===================================================================
        /// <summary>
        /// If sure that Settings.json has been applied, get the "confirmed" AppliedInstance object.
        /// </summary>
        public static AllSettings AppliedInstance
        {
            get
            {
                // Reading before EverApplied only logs an error; it still returns the same
                // instance holding default values.
                if (!EverApplied)
                    Debug.LogError("Settings have not been applied yet! " + 
                    "Do not use settings for initialization parameters.");
                return _appliedInstance;
            }
        }
        
        //* FIELDS =======================================================================
        private static readonly AllSettings _appliedInstance = new();
        /// <summary>
        /// Used only for accessing AppliedInstance the first time before it exists.
        /// </summary>
        public static bool EverApplied;
    }
}
