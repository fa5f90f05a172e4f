namespace MelveNex.Core.Data.WelveNix
{
    /// <summary>
    /// A WelveNix resource read from or written to a space's storage, known by its data id.
    /// </summary>
    public abstract class WelveNixBase
    {
        /// <summary>
        /// The resource's id, the file name of its .json header and .le body in the space's bucket.
        /// </summary>
        public readonly string DataId;

        public abstract WelveNixDataType DataType { get; }

        protected WelveNixBase(string dataId)
        {
            DataId = dataId;
        }
    }
}
