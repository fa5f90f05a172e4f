namespace MelveNex.Modules.WelveNixClient.Rest
{
    internal static class EndPoints
    {
        //for basic open requests
        internal const string DataFlow = "data-flows-le/v3";
        internal const string Subsurface = "subsurface-le/v2";

        //technical endpoints
        //auth endpoint append to the BaseURI
        internal const string AuthCodeEndPoint = "/user/v2/AuthCode2Token";
        internal const string LoginEndPoint = "/user/v5/login_b2c_license";
    }

    /// <summary>
    /// HTTP status codes used by the gateway calls.
    /// </summary>
    internal enum StatusCode : long
    {
        Ok = 200,
        AcceptedForProcessing = 202
    }

    public enum CacheStatus
    {
        /// <summary>
        /// Cache states, from nothing stored up to data matching the remote hash. Only the last
        /// state lets a cached read skip the download.
        /// </summary>
        Missing,             // no cache/data for the file
        DataCached,               // we have cache for the file, but not the hash
        DataAndHashCached,        // we have all the cache, but it doesn't match the file size, date, or hash
        DataAndHashCachedAndCurrent
    }
}
