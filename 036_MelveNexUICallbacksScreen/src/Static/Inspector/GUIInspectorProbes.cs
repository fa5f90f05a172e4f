/*
 * Marked obsolete. Its registration method is empty, so the call from GUIInspector registers no
 * probe callbacks and touches no UI elements.
 */
using System;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;


using static MelveNex.Core.Data.GUI.UIToolkitElementsQueries.UIToolkitElements;
using UnityEngine.UIElements;
using WelveNia.InputControls.Buttons;
using MelveNex.API.Content.Allocation;
using MelveNex.Core.Data.GUI;
using MelveNex.API.Selection;
using MelveNex.Core.Data.MelveNexContent;


namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    [Obsolete]
    static class GUIInspectorProbes
    {
        public static void RegisterProbeCallbacks()
        {
        }



    }
}
