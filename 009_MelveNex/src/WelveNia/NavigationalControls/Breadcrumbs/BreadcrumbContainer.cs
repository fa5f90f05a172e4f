/*
 * A breadcrumb container that lays its children out in a horizontal row; it can be placed from
 * UXML through its factory and traits.
 */
using MelveNex.Core.GUI;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.UIElements;

namespace WelveNia.NavigationalControls.Breadcrumbs
{
    public class BreadcrumbContainer : WelveNixVisualElementContainer
    {
        public BreadcrumbContainer()
        {
            style.flexDirection = FlexDirection.Row;
        }
        
        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<BreadcrumbContainer, UxmlTraits>
        {

        }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            /// <summary>
            /// Only the base traits are applied; this container reads no attributes of its own.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                BreadcrumbContainer itemIcon = ve as BreadcrumbContainer;
            }
        
        }
    }
}
