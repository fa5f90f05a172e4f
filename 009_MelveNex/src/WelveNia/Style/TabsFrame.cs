/*
 * Provides a frame element tagged with the "tabs-frame" USS class, so its look comes from
 * stylesheets. The element reads the shared WelveNix UXML attributes during Init.
 */
using MelveNex.Core.GUI.WelveNia;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Style
{
    public class TabsFrame : WelveNixVisualElementInput
    {
        [Preserve]
        public new class UxmlFactory : UxmlFactory<TabsFrame, UxmlTraits> { }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                var element = ve as TabsFrame;

                // Copies the shared WelveNix attributes from UXML onto the frame after the base
                // Init.
                GrabWelveNixValuesFromUxml(element, bag, cc);
            }
        }

        public TabsFrame()
        {
            AddToClassList("tabs-frame");
        }
    }
}
