/*
 * Returns the row element at a list index by its position among the content container's children,
 * or null when the index falls outside the items source.
 */
using System.Linq;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI.WelveNia
{
    public static class ListViewExtensions
    {
        public static VisualElement GetVisualElementAtIndex(this ListView listView, int index)
        {
            if (index >= 0 && index < listView.itemsSource.Count)
                return listView
                    .Q<VisualElement>("unity-content-container")
                    .Children()
                    .ElementAtOrDefault(index);
            return null;
        }
    }
}
