using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.UI.Callbacks.Screen.Static.Dropdowns {
    /// <summary>
    /// Custom data that can be embedded in a DropdownMenuItem to store and persist icon Textures across all highlight levels.
    /// </summary>
    public class CustomDropdownItemData {
        /// <summary>
        /// One icon per level of the menu path, counted from the leaf item upward.
        /// </summary>
        public List<Texture2D> Icons;

        internal CustomDropdownItemData(List<Texture2D> icons) {
            Icons = icons;
        }

        internal CustomDropdownItemData() : this(new List<Texture2D>()) {
        }

        /// <summary>
        /// The leaf item's icon, the first of Icons; null when there is none.
        /// </summary>
        public Texture2D Icon {
            get => Icons.Count > 0 ? Icons[0] : null;
            set {
                if (Icons.Count > 0) {
                    Icons[0] = value;
                }
                else {
                    Icons.Add(value);
                }
            }
        }
    }
}
