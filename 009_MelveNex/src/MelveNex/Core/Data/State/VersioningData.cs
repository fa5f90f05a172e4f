/*
 * Plain mutable holder of version, backup version and previous-commit numbers.
 */
namespace MelveNex.Core.Data.State
{
    public class VersioningData
    {
        public long VersionId;
        public long BackupVersionId;
        public long PreviousCommit = -2L;
    }
}
