#if MULTIPLAYER_ENABLED
using MelveNex.Core;
using MelveNex.Core.GlobalAppState;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

namespace MelveNex.Modules.Multiplayer
{
    public class NetworkedMuteIcons : NetworkBehaviour
    {
        public SpriteRenderer SpeakerMute;
        public SpriteRenderer MicrophoneMute;
        public GameObject VoiceIconsParent;

        private readonly NetworkVariable<bool> _speakerMute = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<bool> _microphoneMute = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        public void Start()
        {
            if (IsOwner)
            {
                VoiceIconsParent.SetActive(false);
            }
        }

        // Update is called once per frame
        private void Update()
        {
            if (IsOwner)
            {
                OwnerUpdateNetworkVariables();
                return;
            }

            UpdateMuteIcons();
        }

        private void OwnerUpdateNetworkVariables()
        {
            if (GlobalSettingsState.AppliedInstance.Collab.SpeakerEnabled.Value == _speakerMute.Value)
            {
                SetMuteSpeakerServerRPC(!GlobalSettingsState.AppliedInstance.Collab.SpeakerEnabled.Value);
            }

            if (GlobalSettingsState.AppliedInstance.Collab.MicrophoneEnabled.Value == _microphoneMute.Value)
            {
                SetMuteMicrophoneServerRPC(!GlobalSettingsState.AppliedInstance.Collab.MicrophoneEnabled.Value);
            }
        }

        [ServerRpc]
        private void SetMuteMicrophoneServerRPC(bool mute)
        {
            _microphoneMute.Value = mute;
        }

        [ServerRpc]
        private void SetMuteSpeakerServerRPC(bool mute)
        {
            _speakerMute.Value = mute;
        }

        private void UpdateMuteIcons()
        {
            SpeakerMute.enabled = _speakerMute.Value;
            MicrophoneMute.enabled = _microphoneMute.Value;
        }
    }
}
#endif
