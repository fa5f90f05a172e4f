using System;
using System.Collections.Generic;
using MelveNex.Core.Helpers;

namespace Plugins.leDeepLinking.Module
{
    /// <summary>
    /// Parsing logic for Branch.io API responses (for attribution and deep link creation).
    /// </summary>
    internal static class BranchAPIParsing
    {
        public static Dictionary<string, string> LinkData(string responseContentJson)
        {
            // Note: the attribution response includes WelveNix deep-link stuff in a
            // preprocessed data dictionary.
            var nested = Json.NestedDictionary(responseContentJson);
            // Expects a "data" object at the top level of the response. If it is absent, the
            // lookup throws.
            var nestedDataRaw = (Dictionary<string, object>) nested["data"];
            var linkData = new Dictionary<string, string>();
            foreach (var item in nestedDataRaw)
            {
                // Every value is flattened to its ToString form. A null value throws here.
                linkData.Add(item.Key, item.Value.ToString());
            }
            return linkData;
        }

        /// <summary>
        /// Extracts a list of strings representing WelveNix actions from the raw
        /// Branch.io attribution API response (sorted alphabetically). 
        /// </summary>
        public static List<string> Actions(string responseContentJson)
        {
            // Same result as parsing the response and then passing its link data to the overload
            // below.
            return Actions(LinkData(responseContentJson));
        }
        
        /// <summary>
        /// Extracts a list of strings representing WelveNix actions from a
        /// preprocessed Branch.io API response - the `link_data` dictionary  (sorted alphabetically). 
        /// </summary>
        public static List<string> Actions(Dictionary<string, string> linkData)
        {
            var actionNames = new List<string>();
            foreach (var item in linkData)
            {
                // Keeps only keys that start with the action prefix. The keys themselves are
                // dropped, so only the values decide order.
                if (item.Key.StartsWith(DeepLinkingCore.LeActionPrefix))
                {
                    var actionValue = item.Value;
                    actionNames.Add(actionValue);
                }
            }

            // Make sure actions happen in alphabetical order.
            actionNames.Sort();
            return actionNames;
        }
    }
}
