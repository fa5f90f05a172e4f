// Stand-in for Unity's UnityEngine.AnimationClip / Animation (UnityEngine.AnimationModule): clips keep their
// settings; nothing plays.
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public Bounds localBounds { get; set; }
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying { get; private set; }

        public bool Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Only the first clip is kept and the name is ignored; Unity adds every clip as a named
        /// state.
        /// </summary>
        public void AddClip(AnimationClip newClip, string newName) { if (clip == null) clip = newClip; }
    }
}
