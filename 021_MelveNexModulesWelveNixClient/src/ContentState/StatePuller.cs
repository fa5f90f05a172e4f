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
    /// The PullAndSetMelveNexData methods have empty bodies and do nothing.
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

        [System.Obsolete]
        public static async Task PullAndSetMelveNexData(MelveNexAnnotation melveNexData)
        {
        }

        /// <summary>
        /// Makes the state read from the server the mesh's state, and its root (stored under the
        /// mesh's id, where its changes are written). A null state (none saved yet) leaves the
        /// mesh's own state in place.
        /// </summary>
        public static void ProcessIncomingStates(MelveNexStaticMeshData melveNexData, StaticMeshState state)
        {
            if (state == null) return;
            melveNexData.SetState(state, true);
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
