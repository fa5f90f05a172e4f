/*
 * Registration hook for the CSV importer, called during wizard setup alongside the OBJ and glTF
 * importers.
 */
using MelveNex.Core.Data.MelveNexContent;
using MTAssets.DragAndDropAssets;
using ProtoBuf;
using UnityEngine;

namespace MelveNex.UI.Callbacks.Screen.Static.Windows.Importers
{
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
