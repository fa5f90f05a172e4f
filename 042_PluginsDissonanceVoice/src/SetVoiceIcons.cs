/*
 * Shows one of three volume sprites on a networked player while Dissonance reports that player
 * speaking, picking the sprite by amplitude. Start caches the player component, and the
 * PlayerState getter finds and caches the matching voice state once the player has an ID. Update
 * does nothing until that lookup succeeds.
 */
using Dissonance;
using Dissonance.Integrations.Unity_NFGO;
using UnityEngine;

namespace Plugins.DissonanceVoice
{
    public class SetVoiceIcons : MonoBehaviour
    {
        public SpriteRenderer volume0, volume1, volume2;
        public SpriteRenderer microphoneMute;
        private NfgoPlayer _player;
        private VoicePlayerState _playerState;
        private VoicePlayerState PlayerState
        {
            get
            {
                if (_playerState == null)
                {
                    // Until the player has an ID, the lookup is skipped and retried on a later
                    // frame.
                    if(_player == null || _player.PlayerId == null)
                        return null;
                    _playerState = VoiceInterface.comms.FindPlayer(_player.PlayerId);
                }
                return _playerState;
            }
        }

        void Start()
        {
            _player = GetComponent<NfgoPlayer>();
        }

        void Update()
        {
            if(PlayerState == null)
                return;
                
            UpdateVolumeIcons();
        }

        void UpdateVolumeIcons()
        {
            // While the mute sprite is shown, all volume sprites stay hidden whatever the
            // amplitude.
            if (!PlayerState.IsSpeaking || microphoneMute.enabled)
            {
                volume0.enabled = false;
                volume1.enabled = false;
                volume2.enabled = false;
            }
            else if (PlayerState.Amplitude >= 0.03f)
            {
                volume0.enabled = false;
                volume1.enabled = false;
                volume2.enabled = true;
            }
            else if (PlayerState.Amplitude >= 0.01f)
            {
                // For example, an amplitude of 0.02 lands here and shows only volume1.
                volume0.enabled = false;
                volume1.enabled = true;
                volume2.enabled = false;
            }
            else if (PlayerState.Amplitude == 0f)
            {
                volume0.enabled = true;
                volume1.enabled = false;
                volume2.enabled = false;
            }
            else
            {
                // Amplitudes between 0 and 0.01, such as 0.005, show volume0, the same as silence.
                volume0.enabled = true;
                volume1.enabled = false;
                volume2.enabled = false;
            }
        }
    }
}
