/*
 * Holds the options for importing a glTF file as named data under an object key.
 */
namespace MelveNex.Core.Data.ImportingParametersSchema
{
	public class ImportGltfParams
	{
		public bool ApplyTransformToMesh;
		public string GltfPath;
		public string DataName;

		public string ObjectKey;
	}
}
