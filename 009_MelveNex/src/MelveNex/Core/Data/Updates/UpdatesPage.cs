/*
 * Holds one page of update history as a fixed run of slots, 50 when built locally, addressed by
 * offset within the page. Add overwrites a slot and marks the page dirty, and Remove resets a slot
 * to a blank Update. Pages sort by descending page number and compare equal by page number alone,
 * whatever their space.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace MelveNex.Core.Data.Updates
{
    [Serializable]
#pragma warning disable 659
    [JsonObject(MemberSerialization.OptIn)]
    public class UpdatesPage : IComparable<UpdatesPage>, IEquatable<UpdatesPage>
#pragma warning restore 659
    {
        public const int EntriesPage = 50;

        [JsonProperty("page_number")]
        public int PageNumber;
        public int RemoteCounter;
        [JsonProperty("updates")]
        private List<Update> InitializeUpdatesList => new List<Update>();
        [FormerlySerializedAs("UpdatesListFixed")]
        public Update[] UpdatesList = new Update[EntriesPage];

        public bool IsInServer;
        public bool PageIsDirty;

        [JsonProperty("id")]
        public string UpdatesPageId;
        [JsonProperty("project")]
        public string SpaceId;

        [JsonConstructor]
        private UpdatesPage(List<Update> updates, int counter, string project, string id, int page_number)
        {
            UpdatesList = updates.ToArray();
            RemoteCounter = counter;
            SpaceId = project;
            UpdatesPageId = id;
            PageNumber = page_number;
        }

        public UpdatesPage(string spaceId, int pageNumber)
        {
            SpaceId = spaceId;
            UpdatesPageId = $"{pageNumber}";
            PageNumber = pageNumber;
            // Fills every slot with a blank Update so that no slot starts out null. The id is the
            // page number as text, so page 7 gets id "7".
            for (var i = 0; i < EntriesPage; i++)
            {
                UpdatesList[i] = new Update();
            }
        }

        /// <summary>
        /// pageOffset must lie between 0 and the array length minus 1, or indexing throws; any
        /// entry already in that slot is overwritten.
        /// </summary>
        public void Add(Update update, int pageOffset)
        {
            if (update == null)
            {
                throw new ArgumentNullException($"Update is null. Probably we forgot to create a new Update for the action{update}");
            }
            PageIsDirty = true;
            UpdatesList[pageOffset] = update;
        }

        public void Remove(int pageOffset)
        {
            // Puts a blank Update in the slot rather than null; unlike Add, this leaves
            // PageIsDirty as it was.
            UpdatesList[pageOffset] = new Update();
        }

        public int CompareTo(UpdatesPage other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;
            // The operands are swapped so that higher page numbers sort first, and page 5 orders
            // before page 3.
            return other.PageNumber.CompareTo(PageNumber);
        }

        public bool Equals(UpdatesPage x)
        {
            if (x is null)
            {
                return false;
            }
            return x.PageNumber == PageNumber;
        }
    }
}
