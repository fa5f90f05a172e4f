/*
 * Exposes the WelveNix client's offline cache to the app by measuring its size in bytes and
 * deleting one project's data, both passed straight through.
 */
using MelveNex.Modules.WelveNixClient;

namespace MelveNex.API.App.Routines
{
    public static class Cache
    {
        public static long MeasureOfflineAvailableCacheSizeInBytes()
        {
            return WelveNixClientInterface.MeasureOfflineAvailableCacheSizeInBytes();
        }

        public static void DeleteOfflineAvailableCacheForProject(string projectId)
        {
            WelveNixClientInterface.DeleteOfflineAvailableCacheForProject(projectId);
        }
    }
}
