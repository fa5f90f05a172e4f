// Stand-in for Placeholder Software's Dissonance voice chat (Dissonance.DissonanceComms,
// VoicePlayerState, Dissonance.Integrations.Unity_NFGO.NfgoPlayer): no network and no microphone,
// local only. The comms object knows the local player and the NfgoPlayers that registered with it;
// mute and deafen keep their values; nobody is heard speaking.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dissonance
{
    public class VoicePlayerState
    {
        public string Name { get; }
        public bool IsLocalPlayer { get; }
        public bool IsSpeaking { get; internal set; }
        public float Amplitude { get; internal set; }

        internal VoicePlayerState(string name, bool isLocalPlayer)
        {
            Name = name;
            IsLocalPlayer = isLocalPlayer;
        }
    }

    public class DissonanceComms : MonoBehaviour
    {
        readonly Dictionary<string, VoicePlayerState> _players = new Dictionary<string, VoicePlayerState>();

        public bool IsMuted { get; set; }
        public bool IsDeafened { get; set; }

        public string LocalPlayerName { get; private set; }

        void Awake()
        {
            if (LocalPlayerName == null)
                SetLocalPlayerName(Guid.NewGuid().ToString("N"));
        }

        public void SetLocalPlayerName(string name)
        {
            if (LocalPlayerName != null)
                _players.Remove(LocalPlayerName);
            LocalPlayerName = name;
            _players[name] = new VoicePlayerState(name, true);
        }

        /// <summary>Makes a player known to this comms object, as the network integration does.</summary>
        public VoicePlayerState AddPlayer(string playerId)
        {
            if (!_players.TryGetValue(playerId, out VoicePlayerState state))
            {
                state = new VoicePlayerState(playerId, playerId == LocalPlayerName);
                _players[playerId] = state;
            }
            return state;
        }

        public VoicePlayerState FindPlayer(string playerId)
        {
            if (playerId == null)
                return null;
            return _players.TryGetValue(playerId, out VoicePlayerState state) ? state : null;
        }
    }
}

namespace Dissonance.Integrations.Unity_NFGO
{
    /// <summary>Links a networked player object to its Dissonance player id.</summary>
    public class NfgoPlayer : MonoBehaviour
    {
        public string PlayerId { get; set; }
    }
}
