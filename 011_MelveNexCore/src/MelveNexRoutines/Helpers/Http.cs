/*
 * Parses the query string of a URI into a dictionary from parameter name to value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Helpers
{
    public static class Http
    {
        public static Dictionary<string, string> QueryParameters(string uriString)
        {
            // The Uri constructor throws on a null or malformed string, so only the Uri overload
            // reports problems by logging.
            return QueryParameters(new Uri(uriString));
        }

        public static Dictionary<string, string> QueryParameters(Uri uri)
        {
            if (uri == null)
            {
                Debug.LogError("uri is null");
                return null;
            }

            // An empty query gives an empty dictionary with a warning, while a null uri gives
            // null.
            if (uri.Query.Length == 0)
            {
                Debug.LogWarning("uri has no parameters");
                return new Dictionary<string, string>();
            }

            // For example, "?a=1&b=x=y;a=2&c" splits into a=1, b=x=y, a=2 and c, giving a to
            // "1,2", b to "x=y" and c to "". Empty pieces are dropped, so "a==b" gives "b". Values
            // stay URL-escaped as Uri.Query returns them.
            return uri.Query
                .TrimStart('?')
                .Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(parameter => parameter.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
                .GroupBy(
                    parts => parts[0],
                    parts => parts.Length > 2 ? string.Join("=", parts, 1, parts.Length - 1) : parts.Length > 1 ? parts[1] : ""
                )
                .ToDictionary(
                    grouping => grouping.Key,
                    grouping => string.Join(",", grouping)
                );
        }
    }
}
