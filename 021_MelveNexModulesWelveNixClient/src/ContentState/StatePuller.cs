using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.State;
using MelveNex.Core.GlobalAppState;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.ContentState
{
    /// <summary>
    /// These methods have empty bodies and do nothing.
    /// </summary>
    [System.Obsolete("Use MelveNexContentBase.SetState method")]
    public static class StatePuller
    {
        /*-------------------STATE PULLER---------------------*/

        public static async Task PullAndSetMelveNexData(List<MelveNexWell> melveNexDataCollection)
        {
        }

        public static async Task PullAndSetMelveNexData(MelveNexVolume melveNexData)
        {
        }


        [System.Obsolete]
        public static async Task PullAndSetMelveNexData(MelveNexProbe melveNexData)
        {
        }
    }

    /// <summary>
    /// Has an empty body and does nothing.
    /// </summary>
    public static class StatePullerPro
    {
        public static async Task PullAndSetMelveNexData(List<MelveNexStaticMeshData> melveNexDataCollection)
        {
        }
    }
}
