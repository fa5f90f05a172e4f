/*
 * Static selection history of content items, with a current position of -1 when there is none and
 * a cap value of 10.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;

namespace MelveNex.Core.Data
{
	public static class SelectionHistoryData
	{
		public static readonly List<MelveNexContentBase> SelectionHistoryList = new();
		public static int CurrentIndex = -1;
		public static readonly int MaxHistorySize = 10;
	}
}
