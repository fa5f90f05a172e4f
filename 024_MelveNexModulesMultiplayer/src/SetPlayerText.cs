/*
 * Shows each player's lobby name in a text label. The owner looks up its own name in the connected
 * lobby and sends it to the server. A network variable that only the server writes then carries
 * the name to every client, which updates its label when the value changes. The owner hides the
 * canvas of its own label.
 */
using UnityEngine;
using Unity.Netcode;
using TMPro;
using Unity.Collections;

namespace MelveNex.Modules.Multiplayer
{
    internal class SetPlayerText : NetworkBehaviour
    {
        public TextMeshProUGUI text;

        readonly NetworkVariable<FixedString64Bytes> _playerName = new NetworkVariable<FixedString64Bytes>(new FixedString64Bytes("no name"), NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        
        public override void OnNetworkSpawn()
        {
            // Shows the value already synced at spawn, and later changes arrive through
            // OnNameChanged.
            text.text = _playerName.Value.ToString();
            _playerName.OnValueChanged += OnNameChanged;
            
            if (IsOwner)
            {
                SetPlayerNameServerRpc(GetPlayerNameFromLobby());
                text.canvas.enabled = false;
            }
        }

        void OnNameChanged(FixedString64Bytes previousValue, FixedString64Bytes newValue)
        {
            text.text = newValue.ToString();
        }

        public override void OnNetworkDespawn()
        {
            // Removing the handler on despawn keeps a later spawn from adding a second one.
            _playerName.OnValueChanged -= OnNameChanged;
            base.OnNetworkDespawn();
        }

        [ServerRpc]
        private void SetPlayerNameServerRpc(FixedString64Bytes playerName)
        {
            _playerName.Value = playerName;
        }

        static FixedString64Bytes GetPlayerNameFromLobby()
        {
            string localId = MultiplayerState.LocalAuthId;
            string playerName = "foo";
            // Scans every lobby player and takes the PlayerName entry of the one whose id matches
            // the local auth id. If no player matches, the starting value is sent.
            MultiplayerState.ConnectedLobby.Players.ForEach(player =>
            {
                if (player.Id == localId)
                {
                    playerName = player.Data["PlayerName"].Value;
                }
            });
            return new FixedString64Bytes(playerName);
        }
    }
}
