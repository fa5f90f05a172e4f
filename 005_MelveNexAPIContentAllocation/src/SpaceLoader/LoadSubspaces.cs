namespace MelveNex.API.Content.Allocation.SpaceLoader
{
    /// <summary>
    /// Static holder for the subspace loading entry point.
    /// </summary>
    public static class LoadSubspaces
    {
        /// <summary>
        /// API to request subspaces
        /// </summary>
        public static void LoadChildrenSpaces()
        {
        }


    }
}
