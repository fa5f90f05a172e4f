using Dissonance;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Tests.Start;
using Plugins.DissonanceVoice;
using UnityEngine;
using Xunit;

namespace MelveNex.Tests.Collaboration
{
    /// <summary>
    /// Job 47: the quick-action switches "mute-microphone" and "mute-speaker" mute the local microphone and
    /// deafen the speaker on the scene's VoiceManager (Dissonance), once the start registered their callbacks.
    /// </summary>
    public sealed class VoiceTests
    {
        [Fact]
        public void TheMicrophoneAndSpeakerSwitchesMuteAndUnmuteTheVoiceComms()
        {
            _ = StartedProgram.MelveNexObject;
            var comms = GameObject.FindWithTag("VoiceManager").GetComponent<DissonanceComms>();
            RegisterDissonanceVoiceFunctions.Register();
            var microphone = UIToolkitElements.MicrophoneEnabled.Toggle;
            var speaker = UIToolkitElements.SpeakerEnabled.Toggle;

            microphone.value = false;
            speaker.value = false;
            Assert.True(comms.IsMuted);
            Assert.True(comms.IsDeafened);

            microphone.value = true;
            Assert.False(comms.IsMuted);
            Assert.True(VoiceInterface.MuteSpeaker);
            speaker.value = true;
            Assert.False(comms.IsDeafened);
        }
    }
}
