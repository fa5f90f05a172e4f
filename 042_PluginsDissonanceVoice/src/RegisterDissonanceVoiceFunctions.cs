using MelveNex.Core.Data.GUI;
using UnityEngine.UIElements;

namespace Plugins.DissonanceVoice
{
    public static class RegisterDissonanceVoiceFunctions
    {
        public static void Register()
        {
            UIToolkitElementsQueries.UIToolkitElements.MuteMicrophone.value = !VoiceInterface.MuteMicrophone;
            UIToolkitElementsQueries.UIToolkitElements.MuteSpeaker.value = !VoiceInterface.MuteSpeaker;
            // Toggles mean "on", so values are inverted both ways: a checked toggle unmutes.
            // Initial values are set before callbacks register, so setting them doesn't write back
            // to VoiceInterface.
            UIToolkitElementsQueries.UIToolkitElements.MuteMicrophone.RegisterValueChangedCallback(evt => { VoiceInterface.MuteMicrophone = !evt.newValue; });
            UIToolkitElementsQueries.UIToolkitElements.MuteSpeaker.RegisterValueChangedCallback(evt => { VoiceInterface.MuteSpeaker = !evt.newValue; });
        }
    }
}
