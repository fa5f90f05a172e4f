/*
 * Draws a fixed 10-pixel-high divider whose only visible part is a 1-pixel dark grey bottom
 * border. It takes no UXML attributes of its own.
 */
using MelveNex.Core.GUI.WelveNia;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Style
{
    public class Separator : WelveNixVisualElement
    {
        [Preserve]
        public new class UxmlFactory : UxmlFactory<Separator, UxmlTraits> { }

        [Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }

        /// <summary>
        /// Returns null, so the separator exposes no content container for children.
        /// </summary>
        public override VisualElement contentContainer => null;

        public Separator()
        {
            style.height = 10f;

            // Color takes 0 to 1 components, so 55 is scaled down from the 0 to 255 range for each channel.
            style.borderLeftColor = new Color(55f / 255f, 55f / 255f, 55f / 255f);
            style.borderRightColor = new Color(55f / 255f, 55f / 255f, 55f / 255f);
            style.borderTopColor = new Color(55f / 255f, 55f / 255f, 55f / 255f);
            style.borderBottomColor = new Color(55f / 255f, 55f / 255f, 55f / 255f);

            // Only the bottom width is set, so the bottom border is the only edge that draws.
            style.borderBottomWidth = 1;
        }
    }
}
