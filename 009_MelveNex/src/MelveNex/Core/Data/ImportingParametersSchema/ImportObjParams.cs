/*
 * Holds the options for importing an OBJ file with its texture paths, an optional flip on X, and a
 * Z or Y up axis.
 */
using System.Collections.Generic;

namespace MelveNex.Core.Data.ImportingParametersSchema
{
	public class ImportObjParams
	{
		public bool FlipX;
		public UpDirectionEnum UpDirection;
		public List<string> TexturePath;
		public string ObjPath;

		public string DataName;

		public string ObjectKey;

		public enum UpDirectionEnum
		{
			Z,Y
		}
	}
}
