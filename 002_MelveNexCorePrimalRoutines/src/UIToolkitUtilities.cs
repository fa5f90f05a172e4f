/*
 * Provides null-guarded query helpers over UI Toolkit element trees, measures the combined world
 * bounds of pointer-pickable elements and walks parent chains. It also turns rich-text link tags
 * in a Label into styled, clickable links. All link styling works by rewriting label.text:
 * registration bolds and colors the links, and hover callbacks swap the color and underline
 * markup. A click runs a link's action only when pointer-down and pointer-up land on the same link
 * of the same label. That press is held in two static fields shared by every registered label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.UIElements.Experimental;

namespace MelveNex.Core.PrimalRoutines
{
    public static partial class UIToolkitUtilities
    {
        /// <summary>
        /// Pickable means the element takes pointer events by position and its world bounds are
        /// wider than one unit; height is not checked.
        /// </summary>
        public static bool IsPickable(VisualElement element)
        {
            var isVisibleByPointer = element.pickingMode == PickingMode.Position;
            var hasNonZeroDimensions = Math.Abs(element.worldBound.xMax - element.worldBound.xMin) > 1f;
            var isPickable = isVisibleByPointer && hasNonZeroDimensions;

            return isPickable;
        }

        /// <summary>
        /// Combines the world bounds of every element QueryAll returns under parent that passes the
        /// same two tests as IsPickable, and returns an all-zero rect when none do. Example:
        /// elements spanning x 10 to 50 and x 30 to 80 give XMin 10 and XMax 80.
        /// </summary>
        public static RectBoundsFloat PickableBounds(VisualElement parent)
        {
            var pickableElements = QueryAll<VisualElement>(parent)
                .Where(e => Math.Abs(e.worldBound.xMax - e.worldBound.xMin) > 1f)
                .Where(element => element.pickingMode == PickingMode.Position)
                .ToList();

            if (pickableElements.Count == 0)
            {
                return new RectBoundsFloat
                {
                    XMin = 0,
                    XMax = 0,
                    YMin = 0,
                    YMax = 0
                };
            }

            return new RectBoundsFloat
            {
                XMin = pickableElements.Min(element => element.worldBound.xMin),
                XMax = pickableElements.Max(element => element.worldBound.xMax),
                YMin = pickableElements.Min(element => element.worldBound.yMin),
                YMax = pickableElements.Max(element => element.worldBound.yMax)
            };
        }

        /// <summary>
        /// A null parent is logged and yields null instead of throwing; otherwise the first match
        /// by name, or null.
        /// </summary>
        public static T QueryFirst<T>(this VisualElement parent, string name) where T : VisualElement
        {
            if (parent == null)
            {
                Debug.LogError("Null VisualElement cannot be queried");
                return null;
            }

            return parent.Q<T>(name);
        }

        public static T QueryFirst<T>(this VisualElement parent) where T : VisualElement
        {
            if (parent == null)
            {
                Debug.LogError("Null VisualElement cannot be queried");
                return null;
            }

            return parent.Q<T>();
        }

        /// <summary>
        /// One null entry aborts the whole query with null even if other parents would match;
        /// otherwise returns the first match found in list order.
        /// </summary>
        public static T QueryFirst<T>(this List<VisualElement> parents, string name) where T : VisualElement
        {
            foreach (var parent in parents)
            {
                if (parent == null)
                {
                    Debug.LogError("Null VisualElement cannot be queried");
                    return null;
                }
            }

            return parents.Select(parent => parent.Q<T>(name)).FirstOrDefault(element => element != null);
        }

        /// <summary>
        /// A null parent returns null rather than an empty list, so callers that iterate the result
        /// must check it.
        /// </summary>
        public static List<T> QueryAll<T>(this VisualElement parent, string name) where T : VisualElement
        {
            if (parent == null)
            {
                Debug.LogError("Null VisualElement cannot be queried");
                return null;
            }

            return parent.Query<T>(name).ToList();
        }

        public static List<T> QueryAll<T>(this VisualElement parent) where T : VisualElement
        {
            if (parent == null)
            {
                Debug.LogError("Null VisualElement cannot be queried");
                return null;
            }

            return parent.Query<T>().ToList();
        }

        /// <summary>
        /// Concatenates matches per parent in list order; if one parent contains another, shared
        /// elements appear twice.
        /// </summary>
        public static List<T> QueryAll<T>(this List<VisualElement> parents, string name) where T : VisualElement
        {
            foreach (var parent in parents)
            {
                if (parent == null)
                {
                    Debug.LogError("Null VisualElement cannot be queried");
                    return null;
                }
            }

            var list = new List<T>();
            foreach (var parent in parents.Select(parent => parent.Query<T>(name)))
                list.AddRange(parent.ToList());

            return list;
        }

        public static List<T> QueryAll<T>(this List<VisualElement> parents) where T : VisualElement
        {
            foreach (var parent in parents)
            {
                if (parent == null)
                {
                    Debug.LogError("Null VisualElement cannot be queried");
                    return null;
                }
            }

            var list = new List<T>();
            foreach (var parent in parents.Select(parent => parent.Query<T>()))
                list.AddRange(parent.ToList());

            return list;
        }

        #region History

        /// <summary>
        /// The out value comes from FirstAncestorOfType with the same level limit and is null when
        /// nothing matched.
        /// </summary>
        public static bool HasAncestorOfType<T>(this VisualElement element, out T firstAncestorOfType, int maxLevels = 16)
            where T : VisualElement
        {
            firstAncestorOfType = FirstAncestorOfType<T>(element, maxLevels);
            return firstAncestorOfType != null;
        }

        public static bool HasAncestorOfType<T>(this VisualElement element, int maxLevels = 16) where T : VisualElement
        {
            var firstAncestorOfType = FirstAncestorOfType<T>(element, maxLevels);
            return firstAncestorOfType != null;
        }

        /// <summary>
        /// Compares at most maxLevels parents, starting with the direct parent and never the
        /// element itself. With the default 16, an ancestor 17 levels up is not found, and
        /// maxLevels 0 always returns false.
        /// </summary>
        public static bool HasAncestor(this VisualElement element, VisualElement ancestor, int maxLevels = 16)
        {
            var currentElement = element;
            var levels = 0;
            while (levels < maxLevels)
            {
                levels++;
                if (currentElement.parent == null) return false;
                if (currentElement.parent == ancestor) return true;
                currentElement = currentElement.parent;
            }

            return false;
        }

        private const string LinkColor = "#649D9F";
        private const string HoverLinkColor = "#086168";

        /// <summary>
        /// Example: &lt;link=ab12&gt;Docs&lt;/link&gt; becomes
        /// &lt;link=ab12&gt;&lt;b&gt;Docs&lt;/b&gt;&lt;/link&gt;.
        /// </summary>
        private static string BoldLinks(string text)
        {
            // Surround links with <b> tags, NOT <color> tags. The color tag will break if it contains a link tag.

            var regex = @"(<link=[\w\d]+>)(.*?)(<\/link>)";

            string nextString = Regex.Replace(text, regex, @"$1<b>$2</b>$3");

            return nextString;
        }

        /// <summary>
        /// Wraps each whole link, tags included, in a color tag. Text that is already colored gets
        /// another layer, so the pointer-out handler strips the old color with UncolorLinks first.
        /// </summary>
        private static string ColorLinks(string text, string color)
        {
            var regex = @"(<link=[\w\d]+>)(.*?)(<\/link>)";

            string nextString = Regex.Replace(text, regex, $"<color={color}>$1$2$3</color>");

            return nextString;
        }

        /// <summary>
        /// Same as ColorLinks, but only for the link whose id is linkId.
        /// </summary>
        private static string ColorLink(string text, string linkId, string color)
        {
            var regex = @$"(<link={linkId}>)(.*?)(<\/link>)";

            string nextString = Regex.Replace(text, regex, $"<color={color}>$1$2$3</color>");

            return nextString;
        }

        /// <summary>
        /// The underline goes around the existing bold markup:
        /// &lt;link=ab12&gt;&lt;b&gt;Docs&lt;/b&gt;&lt;/link&gt; becomes
        /// &lt;link=ab12&gt;&lt;u&gt;&lt;b&gt;Docs&lt;/b&gt;&lt;/u&gt;&lt;/link&gt;.
        /// </summary>
        private static string UnderlineLink(string text, string linkId)
        {
            var regex = @$"(<link={linkId}>)(.*?)(<\/link>)";

            string nextString = Regex.Replace(text, regex, "$1<u>$2</u>$3");

            return nextString;
        }

        /// <summary>
        /// Strips every underline tag in the text, including ones that were not added by link
        /// hover.
        /// </summary>
        private static string RemoveUnderlineFromAnyLinks(string text)
        {
            return text.Replace("<u>", "").Replace("</u>", "");
        }

        /// <summary>
        /// The label's whole current text becomes the visible text of a single new link bound to
        /// action.
        /// </summary>
        public static void ConvertLabelToHyperLinkWithAction(Label label, Action action)
        {
            label.text = new HyperLink(label, label.text, action).ToString();
        }

        /// <summary>
        /// Bold goes inside the link tag and color outside it, which is the shape UncolorLinks
        /// expects to strip.
        /// </summary>
        public static void ApplyInitialLinkStyle(Label label)
        {
            label.text = BoldLinks(label.text);
            label.text = ColorLinks(label.text, LinkColor);
        }

        /// <summary>
        /// Any failure is logged and then rethrown, so the caller still receives the exception.
        /// </summary>
        public static void RegisterHyperlinks(Label label, IReadOnlyDictionary<string, Action> linkActionsById)
        {
            try
            {
                _RegisterHyperlinks(label, linkActionsById);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Each call attaches a fresh set of callbacks. Several registrations on one label stack
        /// handlers, each of which looks up ids only in its own dictionary.
        /// </summary>
        private static void _RegisterHyperlinks(Label label, IReadOnlyDictionary<string, Action> linkActionsById)
        {
            ApplyInitialLinkStyle(label);
            HandleLinkStyles(label);
            HandleLinkActions(label, linkActionsById);
        }

        /// <summary>
        /// The default pattern matches any id, so pointer-out uncolors every link. Only a color tag
        /// with a # value that wraps a whole link is removed.
        /// </summary>
        private static string UncolorLinks(string text, string linkId = @"[\w\d]+")
        {
            return Regex.Replace(text, @$"<color=#[0-9A-Fa-f]+>(<link={linkId}>.*?<\/link>)<\/color>", "$1");
        }

        /// <summary>
        /// Hovering recolors and underlines only the hovered link; leaving any link restores the
        /// default color on all links and removes every underline in the label.
        /// </summary>
        private static void HandleLinkStyles(Label label)
        {
            label.RegisterCallback<PointerOverLinkTagEvent>(evt =>
            {
                label.text = UncolorLinks(label.text, evt.linkID);
                label.text = ColorLink(label.text, evt.linkID, HoverLinkColor);
                label.text = UnderlineLink(label.text, evt.linkID);
            });

            label.RegisterCallback<PointerOutLinkTagEvent>(_ =>
            {
                label.text = UncolorLinks(label.text);
                label.text = ColorLinks(label.text, LinkColor);
                label.text = RemoveUnderlineFromAnyLinks(label.text);
            });
        }

        /// <summary>
        /// Shared by all labels, so only one pressed link is remembered, and a press anywhere
        /// replaces it.
        /// </summary>
        private static Label _labelWithPointerDown;
        private static string _linkIdWithPointerDown;

        private static bool HasPointerDown(Label label, string linkId)
        {
            return label == _labelWithPointerDown && linkId == _linkIdWithPointerDown;
        }

        /// <summary>
        /// Pointer-out clears the press, and ids missing from linkActionsById are ignored. Example:
        /// press link A, drag onto link B and release, and no action runs.
        /// </summary>
        private static void HandleLinkActions(Label label, IReadOnlyDictionary<string, Action> linkActionsById)
        {
            label.RegisterCallback<PointerDownLinkTagEvent>(evt =>
            {
                _labelWithPointerDown = label;
                _linkIdWithPointerDown = evt.linkID;
            });

            label.RegisterCallback<PointerUpLinkTagEvent>(evt =>
            {
                if (!HasPointerDown(label, evt.linkID))
                    return;

                if (!linkActionsById.ContainsKey(evt.linkID))
                    return;

                linkActionsById[evt.linkID].Invoke();
            });

            label.RegisterCallback<PointerOutLinkTagEvent>(_ =>
            {
                _labelWithPointerDown = null;
                _linkIdWithPointerDown = null;
            });
        }

        #endregion
    }
}
