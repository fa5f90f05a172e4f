/*
 * Polls two dirty flags on the first open root's scheduler, every 150 milliseconds, and refreshes
 * the inspector when either is set. The content version state triggers a content-state refresh,
 * and the annotation blocks trigger a blocks rebuild. Setup needs at least one open root, since
 * First throws on an empty sequence.
 */
using System.Linq;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI;
using UnityEngine.UIElements;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    public static class UIToolkitScheduler
    {
        const int ScheduleTimer = 150;
        
        public static VisualElement MasterVisualElement => UIToolkitElementsQueries.UIToolkitElements.OpenRoots.First();
        
        internal static void Setup()
        {
            MasterVisualElement.schedule.Execute(() =>
            {
                if (BaseState.versionStateGUIIsDirty)
                {
                    UIToolkitInspector.RefreshContentState();
                }
            }).Every(ScheduleTimer);

            MasterVisualElement.schedule.Execute(() =>
            {
                if (MelveNexAnnotation.BlocksGUIIsDirty)
                {
                    UIToolkitInspector.RefreshInspectorBlocks();
                }
            }).Every(ScheduleTimer);
            
        }
    }
}
