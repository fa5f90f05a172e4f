/*
 * Container panels that can be grouped by screen location and closed as a group. A panel registers
 * close actions together with a PanelLocation, which adds it to one of four static lists shared by
 * every container. CloseAllAttachedPanelsIn runs ClosePanel on every panel in one list and then
 * empties that list. ClosePanel runs the panel's stored actions in the order they were added, then
 * closes the element.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
using System.Threading.Tasks;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace WelveNia
{
    /// <summary>
    /// A container for inspector panel WelveNia.  This derives WelveNixVisualElement so it can still animate open and closed, and activate outside nodes.
    /// </summary>
    public class WelveNixVisualElementContainer : WelveNixVisualElement
    {
        [Preserve]
        public new class UxmlFactory : UxmlFactory<WelveNixVisualElementContainer, UxmlTraits> { }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                var element = ve as WelveNixVisualElementContainer;
                GrabWelveNixValuesFromUxml(element, bag, cc);
            }
        }

        /// <summary>
        /// Resets every WelveNixVisualElementInput found under the content container, at any depth,
        /// to its own default.
        /// </summary>
        protected void SetDefaultValue()
        {
            contentContainer.QueryAll<WelveNixVisualElementInput>()
               .ForEach((input) => input.SetDefaultValue());
        }

        /// <summary>
        /// Per-instance and never cleared, so a panel's actions run again on each later ClosePanel
        /// call.
        /// </summary>
        private List<Action> _onClosePanelActions = new List<Action>();

        /// <summary>
        /// Each call adds the panel to its location's list again, so a panel registered twice gets
        /// closed twice by CloseAllAttachedPanelsIn.
        /// </summary>
        public void RegisterOnClosePanelAction(Action action, PanelLocation panelLocation)
        {
            _onClosePanelActions.Add(action);

            switch (panelLocation)
            {
                case PanelLocation.Inspector:
                    _panelsInInspector.Add(this);
                    break;
                case PanelLocation.Background:
                    _panelsInBackground.Add(this);
                    break;
                case PanelLocation.Bottom:
                    _panelsAtBottom.Add(this);
                    break;
                case PanelLocation.Up:
                    _panelsUp.Add(this);
                    break;
                default:
                    // An unknown location throws before anything is stored, though the action is
                    // already added above.
                    throw new ArgumentOutOfRangeException(nameof(panelLocation), panelLocation, null);
            }
        }

        public virtual Task ClosePanel()
        {
            // Null entries are skipped instead of throwing.
            _onClosePanelActions.ForEach(action => action?.Invoke());

            WelveNixVisualElement.Close(this, 0, true, false);

            // The returned task is already completed when it is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Static, so the lists collect panels from all container instances for the life of the
        /// domain.
        /// </summary>
        private static List<WelveNixVisualElementContainer> _panelsInInspector = new List<WelveNixVisualElementContainer>();
        private static List<WelveNixVisualElementContainer> _panelsInBackground = new List<WelveNixVisualElementContainer>();
        private static List<WelveNixVisualElementContainer> _panelsAtBottom = new List<WelveNixVisualElementContainer>();
        private static List<WelveNixVisualElementContainer> _panelsUp = new List<WelveNixVisualElementContainer>();

        public static void CloseAllAttachedPanelsIn(PanelLocation panelLocation)
        {
            List<WelveNixVisualElementContainer> actions;

            switch (panelLocation)
            {
                case PanelLocation.Inspector:
                    actions = _panelsInInspector;
                    break;
                case PanelLocation.Background:
                    actions = _panelsInBackground;
                    break;
                case PanelLocation.Bottom:
                    actions = _panelsAtBottom;
                    break;
                case PanelLocation.Up:
                    actions = _panelsUp;
                    break;
                default:
                    // Any value outside the four named locations throws before any panel is
                    // closed.
                    throw new ArgumentOutOfRangeException(nameof(panelLocation), panelLocation, null);
            }

            var objects = actions;

            // ClosePanel does not remove the panel from this list, so iterating while closing is
            // fine. Clear then drops all registrations for this location, and a later batch close
            // needs the panels to register again.
            actions.ForEach(action => action.ClosePanel());
            objects.Clear();
        }

        public enum PanelLocation
        {
            Inspector,
            Background,
            Bottom,
            Up,
        }
    }
}
