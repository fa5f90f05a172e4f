using MelveNex.Core.GUI.WelveNia;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Lists
{
    /// <summary>
    /// Wraps a UI Toolkit ListView with the welvenix-list-view class so it can be placed from
    /// UXML like the other containers.
    /// </summary>
    public class WelveNixListView:WelveNixVisualElementContainer
    {
        public ListView ListView;

        public WelveNixListView()
        {
            ListView = new ListView();
            ListView.AddToClassList("welvenix-list-view");
            Add(ListView);
        }
        
        [Preserve]
        public new class UxmlFactory : UxmlFactory<WelveNixListView, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var parent = ve as WelveNixListView;
                GrabWelveNixValuesFromUxml(parent, bag, cc);
            }
        }
    }
}
