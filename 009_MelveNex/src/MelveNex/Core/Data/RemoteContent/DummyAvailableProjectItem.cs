/*
 * Builds an item whose SpaceId comes from the caller and whose other four constructor fields read
 * "Mocked".
 */
namespace MelveNex.Core.Data.RemoteContent
{
    public class DummyAvailableProjectItem : AvailableProjectItem
    {
        public DummyAvailableProjectItem(string spaceId) : base("Mocked", spaceId, "Mocked", "Mocked", "Mocked")
        {
        }
    }
}
