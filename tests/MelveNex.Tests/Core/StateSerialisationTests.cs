/*
 * Checks how SpaceState maps to and from JSON: which stored field names it reads, which fields it
 * writes back, and that a state marked as garbage makes deserialization throw.
 */
using MelveNex.Core.Data.State;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelveNex.Tests.Core
{
    public class StateSerialisationTests
    {
        [Fact]
        public void StoredSpaceStateIsReadWithItsIdsAndWrittenWithItsType()
        {
            // id, project and name land in StateId, SpaceId and Name. version_id and isActive come
            // back under the same names when the state is written.
            var state = JsonConvert.DeserializeObject<SpaceState>(
                "{\"id\":\"space-1\",\"project\":\"space-1\",\"name\":\"Basin\",\"version_id\":2,\"isActive\":false}");

            var written = JObject.Parse(JsonConvert.SerializeObject(state));

            Assert.Equal(("space-1", "space-1", "Basin"), (state.StateId, state.SpaceId, state.Name));
            // state_type is written as ProjectState even though the input had no such field.
            Assert.Equal("ProjectState", (string)written["state_type"]);
            Assert.Equal(2, (int)written["version_id"]);
            Assert.False((bool)written["isActive"]);
        }

        [Fact]
        public void GarbageStateAbortsReading()
        {
            // ThrowsAny accepts any exception type, so the test fixes only that reading stops, not
            // how it stops.
            Assert.ThrowsAny<System.Exception>(() =>
                JsonConvert.DeserializeObject<SpaceState>("{\"id\":\"s\",\"is_garbage\":true}"));
        }
    }
}
