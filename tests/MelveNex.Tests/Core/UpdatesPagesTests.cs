/*
 * Checks the ring of update pages a space keeps. It covers how an update number maps to a page and
 * a slot, how the newest updates are gathered across pages, and how one page is written to and
 * read from JSON.
 */
using MelveNex.Core.Data.Updates;
using Newtonsoft.Json;
using Xunit;

namespace MelveNex.Tests.Core
{
    public class UpdatesPagesTests
    {
        [Fact]
        public void UpdateNumbersMapOntoTheTenPageRing()
        {
            // The results fit 50 entries per page over 10 pages. Update 523 is entry 523 % 50 = 23
            // on page (523 / 50) % 10 = 0, and update 499 is entry 49 on page 9.
            Assert.Equal((0, 23), SpaceUpdatesManager.GetPageAndEntry(523));
            Assert.Equal((9, 49), SpaceUpdatesManager.GetPageAndEntry(499));
        }

        [Fact]
        public void LastUpdatesComeNewestFirstAcrossPages()
        {
            var manager = new SpaceUpdatesManager("space-1", "owner-1", null);
            // Updates 0 to 49 fill page 0, and updates 50 and 51 go to slots 0 and 1 of page 1.
            for (var n = 0; n < 52; n++)
            {
                var (page, entry) = SpaceUpdatesManager.GetPageAndEntry(n);
                manager.UpdatesPagesArray[page].Add(Update.CreateUpdateForState(UpdatesContentType.State, ActionType.Modify, $"c{n}", "Name", $"v{n}"), entry);
            }
            // With the count set to 51, the backwards read starts at update 51.
            manager.RemoteUpdatesCount = 51;

            // v51 and v50 come from page 1 and v49 from the last slot of page 0, so the read
            // crosses a page boundary.
            var last = manager.GetLastUpdatesFromArrays(takeCount: 3);

            Assert.Equal(new[] { "v51", "v50", "v49" }, last.ConvertAll(u => u.Value));
        }

        [Fact]
        public void NewPageIsCreatedEmptyAndServerPagesAreRead()
        {
            var page = new UpdatesPage("space-1", 4);
            page.Add(Update.CreateUpdateForState(UpdatesContentType.State, ActionType.Modify, "c1", "Name", "v1"), 7);

            var json = JsonConvert.SerializeObject(page);
            var read = JsonConvert.DeserializeObject<UpdatesPage>(
                "{\"id\":\"4\",\"project\":\"space-1\",\"page_number\":4,\"counter\":3,\"updates\":[{},{\"Value\":\"v1\"}]}");

            Assert.Contains("\"id\":\"4\"", json);
            // Even after an Add, the written page carries an empty updates array; the Add shows
            // only through PageIsDirty.
            Assert.Contains("\"updates\":[]", json);
            Assert.True(page.PageIsDirty);
            Assert.Equal(("space-1", 3, 4), (read.SpaceId, read.RemoteCounter, read.PageNumber));
            // Server entries keep their positions, so the empty object at index 0 does not shift
            // v1 off index 1.
            Assert.Equal("v1", read.UpdatesList[1].Value);
        }
    }
}
