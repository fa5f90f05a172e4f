/*
 * Holds process-wide device state for offline caching: project ids that are available offline or
 * still downloading, the local cache data, the sizes of the always and auto caches, and a
 * per-project cache mode map that GetProjectCacheControlMode fills lazily.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data;

namespace MelveNex.Core.GlobalAppState
{
    public static class DeviceData
    {
        //* PROPERTIES ========================================================================
        public static readonly float TimeBetweenUpdatesRecords = 5f;
        public static readonly List<string> ProjectsAvailableOffline = new();
        public static readonly List<string> ProjectsDownloadingForOfflineAvailability = new();
        
        //* FIELDS ============================================================================
        public static LocalCacheData Data = new();
        public static readonly Dictionary<string, CacheMode> ProjectCacheControlModes = new();
        private const CacheMode DefaultProjectCacheControlMode = CacheMode.Default;
        public static float AlwaysCacheSizeInBytes;
        public static float AutoCacheSizeInBytes;

        //* METHODS ===========================================================================
        public static CacheMode GetProjectCacheControlMode(string projectId)
        {
            // An id not yet in the map is first stored with CacheMode.Default, so the call always
            // returns a mode and adds one entry for each new id it is asked about.
            if (!ProjectCacheControlModes.Keys.Contains(projectId))
                ProjectCacheControlModes[projectId] = DefaultProjectCacheControlMode;
            return ProjectCacheControlModes[projectId];
        }
    }
}
