/*
 * JSON body for an upload. The space id is set at construction, and the file id and owner are left
 * for the caller to fill in.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.UploadingSchemas
{
	public class UploadLEParams
	{
		[JsonProperty("id")]
		public string FileName;
		[JsonProperty("space_id")]
		public string SpaceId;
		[JsonProperty("owner_id")]
		public string OwnerId;

		public UploadLEParams(string spaceId)
		{
			SpaceId = spaceId;
		}
	}
}
