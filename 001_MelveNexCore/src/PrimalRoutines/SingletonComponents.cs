using System;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    /// <summary>
    /// Lookup for components expected to exist exactly once in the loaded scenes.
    /// </summary>
    public static class SingletonComponents
    {
        /// <summary>
        /// Asks for a singleton GameObject instance in the current scene; 
        /// would throw an exception if more than one objects of type mathcing the type are found
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T FindInstance<T>() where T : MonoBehaviour
        {
            // Finds only active objects, and scans the whole scene on every call, so results are
            // best cached by the caller.
            T[] allInstances = MonoBehaviour.FindObjectsOfType<T>();

            // Throws when the count is anything other than one, including zero.
            if (allInstances.Length != 1)
            {
                throw new Exception("More than one instance of SingletonComponent found!");
            }

            return allInstances[0];
        }
    }

}
