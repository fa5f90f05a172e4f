using System;
using MelveNex.Core.Data.State;
using MelveNex.Modules.WelveNixClient;
using Newtonsoft.Json;
using Xunit;

namespace MelveNex.Tests.Client
{
    /// <summary>
    /// The write path's last step and the space loading's reads: a content state upserted into the
    /// database's State container, read back by id in its space's partition and found by query.
    /// </summary>
    public class CosmosStateTests
    {
        private readonly string _spaceId = "space-" + Guid.NewGuid().ToString("N");

        public CosmosStateTests()
        {
            Session.Start();
        }

        /// <summary>A root state of content id in the test's space (a root state's id is its content's id).</summary>
        private SpaceState State(string id, long version, string name) => JsonConvert.DeserializeObject<SpaceState>(
            $"{{\"content_id\":\"{id}\",\"project\":\"{_spaceId}\",\"name\":\"{name}\",\"version_id\":{version}}}");

        [Fact]
        public void AContentStateIsWrittenReadAndQueriedInItsSpace()
        {
            Session.Await(() => WelveNixClientInterface.Push(State(_spaceId, 0, "Basin")));
            Session.Await(() => WelveNixClientInterface.Push(State("fault-1", 2, "Fault")));

            var read = Session.Await(() => WelveNixClientInterface.ReadContentState<SpaceState>(_spaceId, _spaceId));
            var versionTwo = Session.Await(() => WelveNixClientInterface.GeneralQuery<SpaceState>(
                "SELECT * FROM c WHERE c.version_id = 2 AND c.state_type = \"ProjectState\"", _spaceId));

            Assert.Equal(("Basin", _spaceId), (read.Name, read.SpaceId));
            Assert.Equal("Fault", Assert.Single(versionTwo).Name);
        }

        [Fact]
        public void AStateNotStoredReadsAsNullAndAnotherSpacesStatesStayOutOfTheQuery()
        {
            Session.Await(() => WelveNixClientInterface.Push(State(_spaceId, 0, "Basin")));

            var missing = Session.Await(() => WelveNixClientInterface.ReadContentState<SpaceState>("no-such-state", _spaceId));
            var otherSpace = Session.Await(() => WelveNixClientInterface.GeneralQuery<SpaceState>("SELECT * FROM c", "space-other-" + _spaceId));

            Assert.Null(missing);
            Assert.Empty(otherSpace);
        }
    }
}
