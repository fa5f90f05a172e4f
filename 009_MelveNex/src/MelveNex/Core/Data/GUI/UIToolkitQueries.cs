/*
 * Finds UI Toolkit elements by type and name, either under a given parent or across every
 * registered root. Root-wide searches use AllRoots, which UIToolkitElementsInitializer.Setup fills
 * and which starts with the closed tree root, so they also reach elements moved out of the visible
 * tree. Most methods only log a warning when nothing is found and still return the result, so
 * callers must handle null or empty results themselves.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI
{
    public static class UIToolkitQueries
    {
        public static Dictionary<string, UIDocument> UIDocuments => UIToolkitElementsInitializer.UIDocuments;
        internal static List<VisualElement> AllRoots => UIToolkitElementsInitializer.AllRoots;

        #region Single

        /// <summary>
        /// A null parent logs an error and returns null; a miss logs a warning unless
        /// warnIfNotFound is false, for lookups where absence is expected.
        /// </summary>
        public static T QueryFirst<T>(VisualElement parent, string name, bool warnIfNotFound = true)
            where T : VisualElement
        {
            if (parent == null)
            {
                Debug.LogError("Null VisualElement cannot be queried");
                return default;
            }

            var element = parent.Q<T>(name);
            if (element == null && warnIfNotFound)
            {
                Debug.LogWarning($"Found no visual element of type {typeof(T)} named {name}");
            }

            return element;
        }

        public static T QueryFirst<T>(VisualElement parent) where T : VisualElement
        {
            // This resolves to a QueryFirst extension on VisualElement, not to an overload in this
            // class, since those take the parent as a plain argument.
            var element = parent.QueryFirst<T>();
            if (element == null)
            {
                Debug.LogWarning($"Found no visual element of type {typeof(T)} in parent {parent}");
            }

            return element;
        }

        public static T QueryFirst<T>(string name) where T : VisualElement
        {
            // Searches all registered roots, the closed tree root first, through a list extension.
            var element = AllRoots.QueryFirst<T>(name);
            if (element == null)
            {
                Debug.LogWarning($"Found no visual element of type {typeof(T)} named {name}");
            }

            return element;
        }

        #endregion

        #region List

        public static List<T> QueryAll<T>(VisualElement parent, string name) where T : VisualElement
        {
            var list = parent.QueryAll<T>(name);
            if (list == null)
            {
                Debug.LogWarning($"Found no visual elements of type {typeof(T)} named {name}");
            }

            return list;
        }

        public static List<T> QueryAll<T>(VisualElement parent) where T : VisualElement
        {
            var list = parent.QueryAll<T>();
            if (list == null)
            {
                Debug.LogWarning($"Found no visual elements of type {typeof(T)}");
            }

            return list;
        }

        public static List<T> QueryAll<T>(string name) where T : VisualElement
        {
            // AllRoots is a list, so this picks the IEnumerable overload below rather than the
            // single-parent one.
            var list = QueryAll<T>(AllRoots, name);
            if (!list.Any())
            {
                Debug.LogWarning($"Found no elements of type {typeof(T)} named {name}");
            }

            return list;
        }

        public static List<T> QueryAll<T>(IEnumerable<VisualElement> parents, string name) where T : VisualElement
        {
            // ToList copies the parents so the list extension can be called on any IEnumerable.
            var list = parents.ToList().QueryAll<T>(name);
            if (list == null)
            {
                Debug.LogWarning($"Found no visual elements of type {typeof(T)}");
            }

            return list;
        }

        public static List<T> QueryAll<T>(IEnumerable<VisualElement> parents) where T : VisualElement
        {
            var list = parents.ToList().QueryAll<T>();
            if (list == null)
            {
                Debug.LogWarning($"Found no visual elements of type {typeof(T)}");
            }

            return list;
        }

        public static List<T> QueryAll<T>() where T : VisualElement
        {
            // Same root-wide search as the named version but with no name filter; an empty result
            // logs one warning here.
            var list = QueryAll<T>(AllRoots);
            if (!list.Any())
            {
                Debug.LogWarning($"Found no elements of type {typeof(T)}");
            }

            return list;
        }
        /// <summary>
        /// This gets the first elements of T type within its direct children
        /// </summary>
        public static List<T> QueryFirstGeneration<T>(VisualElement parent) where T : VisualElement
        {
            // Only direct children are checked, never deeper descendants; every child of type T is
            // returned in child order, and a parent with no such child gives an empty list.
            var list = new List<T>();
            foreach (var child in parent.Children())
            {
                if (child is T t)
                {
                    list.Add(t);
                }
            }
            return list;
        }

        #endregion

        public static T FirstFocused<T>() where T : VisualElement
        {
            // Roots are checked in list order, the closed tree root first, and the first focused
            // element of type T wins.
            foreach (var root in AllRoots)
            {
                // A root with no focus gives null, so the search moves on to the next root.
                var focused = root.focusController.focusedElement;
                if (focused == null)
                {
                    continue;
                }

                try
                {
                    // A focused element of another type makes the cast throw; the catch swallows
                    // that and the loop moves on to the next root.
                    return (T)focused;
                }
                catch
                {
                    // ignored
                }
            }


            // Null means no root had a focused element of type T.
            return null;
        }
    }
}
