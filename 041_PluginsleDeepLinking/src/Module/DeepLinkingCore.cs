using UnityEngine;
using System.Collections.Generic;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.GlobalAppState;
using Newtonsoft.Json;

namespace Plugins.leDeepLinking.Module
{
    /// <summary>
    /// Opt-in serialization: only fields marked JsonProperty are written, including the private
    /// key.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal class ContentForPostCreateDeepLink
    {
        [JsonProperty("data")] public Dictionary<string, string> Data;
        [JsonProperty("branch_key")] private string _branchKey = DeepLinkingCore.BranchKey;
  
        public ContentForPostCreateDeepLink(Dictionary<string, string> data)
        {
            Data = data;
        }
    }

    // https://developer.branch.io/deep-linking/deep-link-attribution-api/get-link-data/
    [JsonObject(MemberSerialization.OptIn)]
    internal class ContentForPostAttribution
    {
        /// <summary>
        /// Fixed request fields for the attribution call. Only the link identifier varies per
        /// request.
        /// </summary>
        [JsonProperty("is_hardware_id_real")] private bool _isHardwareIdReal = false;
        [JsonProperty("link_identifier")] public string LinkId;
        [JsonProperty("branch_key")] private string _branchKey = DeepLinkingCore.BranchKey;
        [JsonProperty("branch_secret")] private string _branchSecret = DeepLinkingCore.BranchSecret;
        [JsonProperty("os")] private string _os = "iOS";

        public ContentForPostAttribution(string linkId)
        {
            LinkId = linkId;
        }
    }

    internal static class DeepLinkingCore
    {
        /// <summary>
        /// Link data keys carrying app actions must start with this text to be picked up by the
        /// parser.
        /// </summary>
        public const string LeActionPrefix = "LEAction";
        public const string UriScheme = "welvenix";

        /// <summary>
        /// Branch.io API key. Used in some API calls done with Unity logic, to
        /// authenticate us for API usage and possibly track totals.
        /// Not to be confused with the Info.plist value that is used
        /// by iOS natively to initialize Branch for deep linking.
        /// </summary> 
        public static string BranchKey = "YOUR_BRANCH_KEY";
        /// <summary>
        /// Used together with BranchKey in attribution requests.
        /// </summary>
        public static string BranchSecret = "YOUR_BRANCH_SECRET";
    }
}
