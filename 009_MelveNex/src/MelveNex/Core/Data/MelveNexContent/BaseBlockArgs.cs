// ReSharper disable once CheckNamespace
namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Carries the constructor input for blocks. By default there is no data container id and the
    /// block counts as new; only BlockName can change after construction.
    /// </summary>
    public class BaseBlockArgs
    {
        public readonly BlockType BlockType;
        public readonly string DataContainerId;
        public string BlockName;
        public readonly bool IsNew;

        public BaseBlockArgs(BlockType blockType, string dataContainerId = null, bool isNew = true)
        {
            DataContainerId = dataContainerId;
            IsNew = isNew;
            BlockType = blockType;
        }
    }
}
