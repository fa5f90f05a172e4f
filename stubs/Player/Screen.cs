// Stand-in for the user's eyes on the Unity player's screen: finds UI Toolkit elements by name across the
// program's UIDocuments and writes out the text of what is displayed.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MelveNex.Core.Data.GUI;
using UnityEngine.UIElements;

namespace MelveNex.Player
{
    public static class Screen
    {
        /// <summary>The roots of the program's UIDocuments (once its start has registered them).</summary>
        public static IEnumerable<VisualElement> Roots => UIToolkitQueries.UIDocuments.Values.Select(d => d.rootVisualElement);

        /// <summary>
        /// The element with this name, else the text element showing this text (with or without its rich-text tags: a list
        /// row's label, a dropdown's choice, a link), else for "&lt;row&gt; &lt;name&gt;" the element of that name in that row; of
        /// several, a displayed one that nothing covers first (of panels laid over each other, the copy on top; the choice of
        /// an open dropdown, not the text under it), then a displayed one; null where it is only on hidden elements (the
        /// user's pointer does not reach them).
        /// </summary>
        public static VisualElement Find(string name)
        {
            var all = Roots.SelectMany(r => r.Query<VisualElement>(name).ToList()).ToList();
            if (all.Count == 0) all = Roots.SelectMany(r => r.Query<TextElement>().ToList()).Where(t => t.text == name || Regex.Replace(t.text, "<[^>]+>", "") == name).Cast<VisualElement>().ToList();
            int cut = name.LastIndexOf(' ');
            if (all.Count == 0 && cut > 0)
            {
                // "<row> <name>": the element of that name in the nearest element that holds the row (a list row's eye).
                for (var holder = Find(name.Substring(0, cut)); holder != null; holder = holder.hierarchy.parent)
                {
                    if (holder.Q(name.Substring(cut + 1)) is { } inner) return IsDisplayed(inner) ? inner : null;
                }
            }
            return all.FirstOrDefault(e => IsDisplayed(e) && OnTop(e)) ?? all.FirstOrDefault(IsDisplayed);
        }

        /// <summary>Whether a pointer at the element's centre reaches it or an element inside it.</summary>
        private static bool OnTop(VisualElement element)
        {
            var picked = element.panel?.Pick(element.worldBound.center);
            return picked != null && element.Contains(picked);
        }

        /// <summary>Whether the element is displayed and visible (a hidden visibility hides what it holds, as in Unity).</summary>
        public static bool IsDisplayed(VisualElement element)
        {
            for (var e = element; e != null; e = e.hierarchy.parent)
            {
                if (e.resolvedStyle.display == DisplayStyle.None) return false;
            }
            return element.resolvedStyle.visibility == Visibility.Visible;
        }

        /// <summary>The displayed text of the element and its displayed descendants, one named or texted element a line.</summary>
        public static string Show(VisualElement element)
        {
            var text = new StringBuilder();
            if (!IsDisplayed(element)) text.AppendLine($"({element.name} is not displayed)");
            Write(element, 0, text);
            return text.ToString();
        }

        /// <summary>Writes the element if it shows text, holds elements that do, or sits right under the shown one.</summary>
        private static bool Write(VisualElement element, int depth, StringBuilder text, bool always = true)
        {
            string value = element switch
            {
                TextField f => f.isPasswordField ? new string('*', f.value?.Length ?? 0) : f.value,
                BaseField<bool> b => b.value ? "[x]" : "[ ]",
                BaseField<float> s => s.value.ToString("0.##"),
                TextElement t => t.text,
                _ => null
            };
            string label = !string.IsNullOrEmpty(element.name) ? element.name : element.GetType().Name;
            var line = new string(' ', depth * 2) + label + (string.IsNullOrEmpty(value) ? "" : ": " + value);
            var inner = new StringBuilder();
            bool any = false;
            if (!(element is TextField))
            {
                for (int i = 0; i < element.hierarchy.childCount; i++)
                {
                    var child = element.hierarchy[i];
                    if (child.resolvedStyle.display != DisplayStyle.None) any |= Write(child, depth + 1, inner, depth == 0 && always);
                }
            }
            bool shown = always || any || !string.IsNullOrEmpty(value);
            if (shown) text.AppendLine(line).Append(inner);
            return shown;
        }
    }
}
