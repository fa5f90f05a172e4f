/*
 * Turns JSON text into a dictionary keyed by token path, recursing into values that are objects. A
 * parse or insert error is logged and ends the loop, so the returned dictionary holds whatever was
 * added before the error.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace MelveNex.Core.Helpers
{
    public static class Json
    {
        public static Dictionary<string, object> NestedDictionary(string json)
        {
            var dictionary = new Dictionary<string, object>();

            try
            {
                foreach (var jToken in JToken.Parse(json))
                {
                    if (jToken.First == null) continue;
                    var value = jToken.First.ToString();

                    // Object values are parsed again from their text, so keys in the inner
                    // dictionary are paths relative to that object.
                    if (value.StartsWith("{"))
                    {
                        dictionary.Add(jToken.Path, NestedDictionary(value));
                    }
                    else
                    {
                        dictionary.Add(jToken.Path, jToken.First);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            return dictionary;
        }
    }
}
