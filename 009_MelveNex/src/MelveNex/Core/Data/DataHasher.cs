#nullable enable
using System.Linq;
using MelveNex.Core.Data.Settings;

namespace MelveNex.Core.Data
{
    /// <summary>
    /// This object takes strings of the id's and creates a unique int-hash-id (unique within reasonable range).
    /// If no spaceId is specified, we hash the melveNexContent id, with any string we want appended to the hash.
    /// </summary>
    public class DataHasher
    {
        public string DataContainerId;
        public string MelveNexContentId;
        public string VersionId;

        /// <summary>
        /// The characters are hashed as 23, then each step is current * 31 + char, with unchecked
        /// int overflow wrapping around. For example, "a" gives 23*31+97 = 810. A null SpaceId, or
        /// NewHashAlgorithm, leaves SpaceId out of the hash.
        /// </summary>
        internal int IdNumeric
        {
            get
            {
                var numbersToHash = SpaceId == null
                    ? DataContainerId+MelveNexContentId+VersionId
                    : NetworkSettings.NewHashAlgorithm?DataContainerId+MelveNexContentId+VersionId:SpaceId+DataContainerId+MelveNexContentId+VersionId;
                return numbersToHash.Aggregate(23, (current, c) => current * 31 + c);
            }
        }

        public virtual string Id => IdNumeric.ToString();

        public virtual string? SpaceId { get; set; }

        public DataHasher(string spaceId, string dataContainerId, string melveNexContentId, string versionId = "0")
        {
            SpaceId = spaceId;
            DataContainerId = dataContainerId;
            MelveNexContentId = melveNexContentId;
            VersionId = versionId;
        }

        public DataHasher()
        {
        }

        /// <summary>
        /// Equality is not overridden, so this only affects hash-based lookups.
        /// </summary>
        public override int GetHashCode()
        {
            return IdNumeric;
        }
    }

    /// <summary>
    /// This version of DataHasher should be used when performing a fire-and-forget CreateDataForContent, where `id` is the destination data id and `spaceId` is the space it belongs to.
    /// </summary>
    public class FireAndForgetDataHasher : DataHasher
    {
        /// <summary>
        /// A fixed id overrides the computed hash, so the id fields are ignored here.
        /// </summary>
        public override string Id { get; }
        public sealed override string? SpaceId { get; set; }

        public FireAndForgetDataHasher(string id, string spaceId)
        {
            Id = id;
            SpaceId = spaceId;
        }
    }
}
