using Dissonance;
using Dissonance.Integrations.Unity_NFGO;
using UnityEngine;

namespace Plugins.DissonanceVoice
{
    public static class VoiceInterface
    {
        private static DissonanceComms _comms;
        internal static DissonanceComms comms
        {
            get
            {
                if (_comms == null)
                {
                    // Takes the first object tagged "VoiceManager" and keeps its DissonanceComms
                    // for all later calls.
                    _comms = GameObject.FindGameObjectsWithTag("VoiceManager")[0].GetComponent<DissonanceComms>();
                }
                return _comms;
            }
        }
        /// <summary>
        /// Whether the local microphone is muted; false when there is no comms object.
        /// </summary>
        public static bool MuteMicrophone
        {
            get => comms != null && comms.IsMuted;
            set => SetMicrophoneEnabled(!value);
        }

        /// <summary>
        /// Whether the local client is deafened; false when there is no comms object.
        /// </summary>
        public static bool MuteSpeaker
        {
            get => comms != null && comms.IsDeafened;
            set => SetSpeakerEnabled(!value);
        }

        /// <summary>
        /// true unmutes the local microphone; false mutes it.
        /// </summary>
        public static void SetMicrophoneEnabled(bool value)
        {
            if(comms != null)
                comms.IsMuted = !value;
        }

        /// <summary>
        /// false deafens the local client, so remote voices are not played.
        /// </summary>
        public static void SetSpeakerEnabled(bool value)
        {
            if(comms != null)
                comms.IsDeafened = !value;
        }
    }
}
