using System;
using MelveNex.AppState;
using MelveNex.AppState.LateBinding;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNexExtensions.UIToolkit;


using static MelveNex.Core.Data.GUI.UIToolkitElementsQueries.UIToolkitElements;
using UnityEngine.UIElements;
using MelveNex.Core.Data.GUI.NameFetching;
using WelveNia.InputControls.Buttons;
using MelveNex.API.Content.Allocation;
using MelveNex.Core.Data.GUI;
using MelveNex.API.Selection;
using MelveNex.Core.Data.MelveNexContent;
using WelveNia.InputControls.TextInputs;
using MelveNex.Core.Data.GPSTrackerLogic;


namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    /// <summary>
    /// Registration is kept so the inspector setup can call it, but it subscribes nothing.
    /// </summary>
    [Obsolete]
    static class GUIInspectorProbes
    {
        public static void RegisterProbeCallbacks()
        {
        }



    }
}
