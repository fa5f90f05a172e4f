/*
 * Points serialized list fields at the lists returned by the loading state, the visual-element
 * transition tracker and the tooltip watcher, so their contents show in the Unity Inspector. Each
 * frame it also asks WelveNixVisualElement to check for stale transitioning elements.
 */
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using WelveNia;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Components
{
    public class LoadingViewer : MonoBehaviour
    {
        [SerializeField]
        private List<LoadingToken> loadingTokens2;

        [SerializeField]
        private List<WelveNixVisualElement> transitioningElements2;

        [SerializeField] private List<WelveNixVisualElement> pointerEnteringEventQueueForTooltips;
        [SerializeField] private List<WelveNixVisualElement> openedTooltips;
        [SerializeField] private List<WelveNixVisualElement> startOpeningTooltips;
        [SerializeField] private List<WelveNixVisualElement> startClosingTooltips;

        private void Awake()
        {
            // Setting enabled to false stops Update in player builds, but the rest of Awake still
            // runs, so the list fields are filled either way.
            if (!Application.isEditor) enabled = false;

            loadingTokens2 = OtherVolatileState.CurrentLoadingTokens;
            transitioningElements2 = WelveNixVisualElement.TransitioningElements;

            pointerEnteringEventQueueForTooltips = TooltipWatcher.PointerEnterEventQueue;
            openedTooltips = TooltipWatcher.OpenedTooltips;
            startOpeningTooltips = TooltipWatcher.StartOpeningTooltip;
            startClosingTooltips = TooltipWatcher.StartClosingTooltip;
        }

        private void Update()
        {
            // This check runs only while the component is enabled, which means only in the editor.
            WelveNixVisualElement.CheckForStaleTransitioningElements();
        }
    }
}
