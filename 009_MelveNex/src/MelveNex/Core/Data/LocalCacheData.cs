/*
 * Serializable local cache of the user's session, the cache mode of each project and the list of
 * projects kept offline.
 */
using System.Collections.Generic;

namespace MelveNex.Core.Data
{
	[System.Serializable]
	public class LocalCacheData
	{
		public string userName = "";
		public string refreshToken = "";

		public Dictionary<string, CacheMode> ProjectCacheControlModes = new Dictionary<string, CacheMode>();
		public List<string> projectsAvailableOffline = new List<string>();
	}
}
