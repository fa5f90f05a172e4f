using System;
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;
using Formatting = Newtonsoft.Json.Formatting;

namespace MelveNex.Core.Data.Updates
{
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class SpaceUpdatesManager
	{
		public bool SyncedAtLeastOnce;

		public bool IsNew = true;

		/// WARNING
		/// a cambios en esta clase (en las anotaciones de json).
		/// Para evitar conflicto del programa con la clase modificada:
		///     1. debe eliminar los jsons guardados localmente o
		///     2. en el gestor de configuracion desmarca el build que quiere que use los json viejos.
		/// WARNING
		[JsonProperty("id")] public string SpaceId;

		[JsonProperty("project")] public string OwnerId;

		/// <summary>
		/// -1 means never synced; the setter rejects negatives, so only the initializer can hold
		/// -1.
		/// </summary>
		[SerializeField] private int _remoteUpdatesCount = -1;

		public int RemoteUpdatesCount
		{
			get => _remoteUpdatesCount;
			set
			{
				if (value < 0)
				{
					Debug.LogError("RemoteUpdatesCount cannot be negative");
					return;
				}

				// Any accepted value, including 0, marks the space as synced.
				SyncedAtLeastOnce = true;

				_remoteUpdatesCount = value;
				(CurrentPageIdx, CurrentPageOffset) = GetPageAndEntry(value);
			}
		}

		public bool SpaceUpdatesAreDirty;

		#region Paging purpose members

		public int CurrentPageIdx;

		public int CurrentPageOffset;

		/// <summary>
		/// Changing this changes the page ring size and therefore where every stored update lands.
		/// </summary>
		public static int NPages = 10;

		[FormerlySerializedAs("UpdatesPagesFixed")]
		public UpdatesPage[] UpdatesPagesArray;

		#endregion

		public readonly MelveNexSpace Space;

		[JsonConstructor]
		private SpaceUpdatesManager(string id, string project, int counter)
		{
			SpaceId = id;
			OwnerId = project;
			RemoteUpdatesCount = counter;
		}

		public SpaceUpdatesManager(string spaceId, string userId, MelveNexSpace space)
		{
			SpaceId = spaceId;
			OwnerId = userId;
			Space = space;
			UpdatesPagesArray = new UpdatesPage[NPages];
			for (int i = 0; i < NPages; i++)
			{
				UpdatesPagesArray[i] =
					new UpdatesPage(spaceId, i); //For Case When You Press Save the First and then Update
			}
		}

		/// <summary>
		/// Pages hold 50 entries in a ring of NPages, e.g. update 523 gives page 0, entry 23 with
		/// 10 pages.
		/// </summary>
		public static (int page, int entry) GetPageAndEntry(int updateNumber)
		{
			int i = updateNumber / 50 % NPages;
			int j = updateNumber % 50;
			return (i, j);
		}

		/// <summary>
		/// Offset 0 means the counter has just wrapped into a page that may still hold 500-old
		/// entries.
		/// </summary>
		public bool PageNeedsToBeCleaned => CurrentPageOffset == 0;

		/// <summary>
		/// Returns newest first, walking back from the cursor entry across earlier pages.
		/// </summary>
		public List<Update> GetLastUpdatesFromArrays(int takeCount)
		{
			List<Update> updatesList = new();
			//The process must start from the current page and end in the oldest and process that page backwards as well

			var fixedArray = UpdatesPagesArray;

			int currentPage = CurrentPageIdx;
			int currentEntry = CurrentPageOffset;

			for (int i = 0; i < takeCount; ++i)
			{
				//check first if we need to access another page
				if (currentEntry < 0)
				{
					// Stops at page 0 and does not wrap to the last page, so it reads at most back
					// to the first page's start.
					--currentPage;
					currentEntry = 49;
				}

				//if the page is negative there is no more update and the loop must stop
				if (currentPage < 0)
					break;

				updatesList.Add(fixedArray[currentPage].UpdatesList[currentEntry]);
				--currentEntry;
			}

			return updatesList;
		}
	}
}
