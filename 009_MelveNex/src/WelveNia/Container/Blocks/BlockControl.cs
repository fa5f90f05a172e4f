/*
 * Base element for block controls that finds and stores its first ExpansionPanel, that panel's
 * header and the header's left function area, so subclasses can reach them after calling
 * QueryBaseBlockElements.
 */
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.ExpansionPanel;
using Microsoft.MixedReality.Toolkit.UI;
using ProjNet.CoordinateSystems;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.UIElements;

namespace WelveNia.Container.Blocks
{
    public class BlockControl : WelveNixVisualElement
    {
        public ExpansionPanel.ExpansionPanel ExpansionPanel;
        public ExpansionPanelTop ExpansionPanelTop;
        public VisualElement QuickButtonsContainer;
        
        /// <summary>
        /// Needs an ExpansionPanel descendant to be present already, because the next two lookups
        /// search inside it; call this after the block's UXML children exist.
        /// </summary>
        protected void QueryBaseBlockElements()
        {
            ExpansionPanel = this.Q<ExpansionPanel.ExpansionPanel>();
            QuickButtonsContainer = ExpansionPanel.Q<VisualElement>("specific-functions-area-left");
          
            ExpansionPanelTop = ExpansionPanel.Q<ExpansionPanelTop>();
        }
    }
}
