#if MULTIPLAYER_ENABLED
using Unity.Netcode.Components;
using UnityEngine;
using Unity.Netcode;

namespace MelveNex.Modules.Multiplayer
{
    [DisallowMultipleComponent]
    public class ClientNetworkTransform : NetworkTransform {
        [Tooltip("If the GO does not have Its own NetworkObject, specify which one to use here. (e.g. Parent)")]
        private NetworkObject _networkedObjectOverride; //added this because for some reason NetworkTransform breaks if If we don't put this here??

        protected override bool OnIsServerAuthoritative() {
            return false;
        }
    }
}
#endif
