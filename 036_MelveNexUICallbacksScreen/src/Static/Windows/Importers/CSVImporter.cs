using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.LocalPaths;
using MelveNex.Core.Data.Serialization;
using MelveNex.Core.Data.Services;
using MelveNex.Core.Data.Services.Interfaces;
using MelveNex.Core.Data.Web.ErrorHandling;
using MTAssets.DragAndDropAssets;
using ProtoBuf;
using UnityEngine;

namespace MelveNex.UI.Callbacks.Screen.Static.Windows.Importers
{
	/// <summary>
	/// Both methods have empty bodies, so registering them has no effect.
	/// </summary>
	internal static class CSVImporter
	{
		public static void RegisterUploadStaticMeshRawData()
		{
		}

		private static void CallbackUploadStaticMeshRawData()
		{
			
		}
	}
}
