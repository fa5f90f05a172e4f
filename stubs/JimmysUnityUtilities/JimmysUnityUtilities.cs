// Stand-in for JimmysUnityUtilities (bundled with LogicUI): the program calls its ForEach extension
// on collections (Liquidpedia, over the loaded entries).
using System;
using System.Collections.Generic;

namespace JimmysUnityUtilities
{
    public static class CollectionExtensions
    {
        /// <summary>Runs the action on each item in order.</summary>
        public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
        {
            foreach (T item in collection)
            {
                action(item);
            }
        }
    }
}
