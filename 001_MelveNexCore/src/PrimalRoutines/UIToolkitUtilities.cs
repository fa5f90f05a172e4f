/*
 * Wraps UI Toolkit's Q and Query lookups so they tolerate null, and adds helpers for picking and
 * ancestry. A query given a null parent, or a parent list with any null entry, logs an error and
 * returns null instead of throwing. List overloads merge their results in list order. IsPickable
 * and PickableBounds share one test: picking mode Position and a world width above one pixel.
 * HasAncestor climbs parent links up to a level cap.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.PrimalRoutines
{
    public static partial class UIToolkitUtilities
    {
        /// <summary>
        /// The width test excludes elements with Position picking whose world width is one pixel or
        /// less.
        /// </summary>
        public static bool IsPickable(VisualElement element) =>
            element.pickingMode == PickingMode.Position &&
            System.Math.Abs(element.worldBound.xMax - element.worldBound.xMin) > 1;
        
        /// <summary>
        /// Returns the union of the world rectangles of all pickable elements; for example, spans x
        /// 0–10 and 20–40 give XMin 0 and XMax 40. With no pickable element it returns an all-zero
        /// rect. A null parent makes QueryAll return null, and the Where call then throws
        /// ArgumentNullException.
        /// </summary>
        public static RectBoundsFloat PickableBounds(VisualElement parent)
        {
            var pickableElements = QueryAll<VisualElement>(parent)
                .Where(e => System.Math.Abs(e.worldBound.xMax - e.worldBound.xMin) > 1)
                .Where(element => element.pickingMode == PickingMode.Position)
                .ToList();

            if (!pickableElements.Any())
                return new RectBoundsFloat { XMin = 0, XMax = 0, YMin = 0, YMax = 0 };

            return new RectBoundsFloat
            {
                XMin = pickableElements.Min(element => element.worldBound.xMin),
                XMax = pickableElements.Max(element => element.worldBound.xMax),
                YMin = pickableElements.Min(element => element.worldBound.yMin),
                YMax = pickableElements.Max(element => element.worldBound.yMax)
            };
        }

        public static T QueryFirst<T>(VisualElement parent, string name) where T : VisualElement
        {
            if (parent == null)
            {
                Debug.LogError("Null VisualElement cannot be queried");
                return null;
            }

            return parent.Q<T>(name);
        }

        public static T QueryFirst<T>(VisualElement parent) where T : VisualElement
        {
            if (parent == null)
            {
                Debug.LogError("Null VisualElement cannot be queried");
                return null;
            }

            return parent.Q<T>();
        }

        /// <summary>
        /// One null entry voids the whole lookup. Select is lazy, so FirstOrDefault stops querying
        /// after the first parent in list order that has a match.
        /// </summary>
        public static T QueryFirst<T>(List<VisualElement> parents, string name) where T : VisualElement
        {
            foreach (var parent in parents)
            {
                if (parent == null)
                {
                    Debug.LogError("Null VisualElement cannot be queried");
                    return null;
                }
            }

            var allElements = parents.Select(parent => parent.Q<T>(name));

            return allElements.FirstOrDefault(element => element != null);
        }

        public static List<T> QueryAll<T>(VisualElement parent, string name) where T : VisualElement
        {
            if (parent == null)
            {
                Debug.LogError("Null VisualElement cannot be queried");
                return null;
            }

            return parent.Query<T>(name).ToList();
        }

        public static List<T> QueryAll<T>(VisualElement parent) where T : VisualElement
        {
            if (parent == null)
            {
                Debug.LogError("Null VisualElement cannot be queried");
                return null;
            }

            return parent.Query<T>().ToList();
        }

        /// <summary>
        /// Results are appended parent by parent, so elements under two listed parents, one nested
        /// in the other, appear twice.
        /// </summary>
        public static List<T> QueryAll<T>(List<VisualElement> parents, string name) where T : VisualElement
        {
            foreach (var parent in parents)
            {
                if (parent == null)
                {
                    Debug.LogError("Null VisualElement cannot be queried");
                    return null;
                }
            }

            var allElements = new List<T>();
            foreach (var queryAll in parents.Select(parent => parent.Query<T>(name)))
            {
                allElements.AddRange(queryAll.ToList());
            }

            return allElements;
        }

        public static List<T> QueryAll<T>(List<VisualElement> parents) where T : VisualElement
        {
            foreach (var parent in parents)
            {
                if (parent == null)
                {
                    Debug.LogError("Null VisualElement cannot be queried");
                    return null;
                }
            }

            var allElements = new List<T>();
            foreach (var queryAll in parents.Select(parent => parent.Query<T>()))
            {
                allElements.AddRange(queryAll.ToList());
            }

            return allElements;
        }

        /// <summary>
        /// A null result from FirstAncestorOfType means no match within maxLevels.
        /// </summary>
        public static bool HasAncestorOfType<T>(VisualElement element, out T firstAncestorOfType, int maxLevels = 16)
            where T : VisualElement
        {
            firstAncestorOfType = FirstAncestorOfType<T>(element, maxLevels);
            return firstAncestorOfType != null;
        }

        /// <summary>
        /// The element itself never counts: the loop checks parents only, starting with the direct
        /// parent at level 1. With the ancestor as grandparent, maxLevels 1 gives false and
        /// maxLevels 2 finds it. A maxLevels of zero or less returns false at once, and a null
        /// element throws on the first parent access.
        /// </summary>
        public static bool HasAncestor(VisualElement element, VisualElement ancestor, int maxLevels = 16)
        {
            var currentElement = element;
            var level = 0;

            while (level < maxLevels)
            {
                level++;
                if (currentElement.parent == null)
                {
                    return false; // Reached the root element, didn't find the ancestor
                }

                if (currentElement.parent == ancestor)
                {
                    return true; // Found the ancestor
                }

                currentElement = currentElement.parent;
            }

            return false; // Reached the maximum levels without finding the ancestor
        }
    }
}
