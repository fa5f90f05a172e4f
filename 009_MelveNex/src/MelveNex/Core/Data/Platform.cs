namespace MelveNex.Core.Data
{
    /// <summary>
    /// Coarse device class; None is the default.
    /// </summary>
    public enum Platform
    {
        None,
        Desktop,
        Mobile,
        XR,
        StandaloneServer
    }
}
