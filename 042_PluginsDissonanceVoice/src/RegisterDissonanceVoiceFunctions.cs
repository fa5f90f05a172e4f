/*
 * Binds the microphone and speaker toggles to the voice mute flags: each toggle starts from its
 * current flag, and later toggle changes write the inverted value back.
 */
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using UnityEngine.UIElements;

namespace Plugins.DissonanceVoice
{
    public static class RegisterDissonanceVoiceFunctions
    {
        public static void Register()
        {
            // A checked toggle means not muted, so each flag is inverted. These values are set
            // before the callbacks below exist, so this setup does not write back to the flags.
            UIToolkitElementsQueries.UIToolkitElements.MicrophoneEnabled.Toggle.value = !VoiceInterface.MuteMicrophone;
            UIToolkitElementsQueries.UIToolkitElements.SpeakerEnabled.Toggle.value = !VoiceInterface.MuteSpeaker;
            UIToolkitElementsQueries.UIToolkitElements.MicrophoneEnabled.Toggle.RegisterValueChangedCallback(evt => { VoiceInterface.MuteMicrophone = !evt.newValue; });
            UIToolkitElementsQueries.UIToolkitElements.SpeakerEnabled.Toggle.RegisterValueChangedCallback(evt => { VoiceInterface.MuteSpeaker = !evt.newValue; });
        }
    }
}
