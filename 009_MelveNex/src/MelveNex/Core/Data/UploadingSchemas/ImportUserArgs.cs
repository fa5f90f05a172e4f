/*
 * JSON body that names a user import by file id, project and owner.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.UploadingSchemas
{
	public class ImportUserArgs
	{
		[JsonProperty("id")]
		public string FileName;
		[JsonProperty("project")]
		public string SpaceId;
		[JsonProperty("owner_id")]
		public string OwnerId;
	}
}
