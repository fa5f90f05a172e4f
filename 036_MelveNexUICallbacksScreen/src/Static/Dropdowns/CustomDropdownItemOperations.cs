using MelveNex.Core.Data.GUI.Dropdown;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Dropdowns {
    /// <summary>
    /// Defines how to make and set one Custom Item, i.e. one level + name plot + icon.
    /// Used by the Help dropdown.
    /// </summary>
    internal static class CustomDropdownItemOperations {
        /// <summary>
        /// The children are named "icon" and "text" because SetCustomItem looks them up by those
        /// names.
        /// </summary>
        internal static VisualElement MakeCustomItem() {
            var ve = new VisualElement();

            VisualElement icon = new VisualElement()
                .WithClass(Core.Data.GUI.Dropdown.Dropdown.itemIconClassname)
                .WithName("icon");

            var label = new Label()
                .WithClass(Core.Data.GUI.Dropdown.Dropdown.itemTextClassname)
                .WithName("text");

            ve.Add(icon);
            ve.Add(label);

            return ve;
        }

        /// <summary>
        /// Level indexes path from the root; icons are indexed from the leaf.
        /// </summary>
        internal static void SetCustomItem(VisualElement ve, DropdownMenuItem item, string[] path, int level) {
            // do text
            ve.Q<Label>("text").text = path[level];
            // do icons
            level = path.Length - level - 1;
            if (item is DropdownMenuAction e) {
                if (e.userData is CustomDropdownItemData cd) {
                    // Levels with no matching icon keep whatever background the element already
                    // had.
                    if (cd.Icons.Count > level) {
                        ve.Q("icon").style.backgroundImage = cd.Icons[level];
                    }
                }
            }
        }
    }
}
