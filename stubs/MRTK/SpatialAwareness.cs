// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness: the spatial-awareness system the
// program reaches through CoreServices, with its one spatial mesh observer. No device scans a room here, so
// the observer finds no surfaces; it keeps whether it runs and how its mesh is shown.
using System.Collections.Generic;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public interface IMixedRealitySpatialAwarenessSystem
    {
        void SuspendObservers();
        void ResumeObservers();
    }

    public interface IMixedRealitySpatialAwarenessObserver
    {
        bool IsRunning { get; }
        void Suspend();
        void Resume();
    }

    public interface IMixedRealitySpatialAwarenessMeshObserver : IMixedRealitySpatialAwarenessObserver
    {
        SpatialAwarenessMeshDisplayOptions DisplayOption { get; set; }
    }

    public enum SpatialAwarenessMeshDisplayOptions
    {
        None = 0,
        Visible,
        Occlusion
    }

    /// <summary>The registered system: suspends and resumes all of its observers together.</summary>
    public sealed class MixedRealitySpatialAwarenessSystem : IMixedRealitySpatialAwarenessSystem
    {
        public List<IMixedRealitySpatialAwarenessObserver> Observers { get; } =
            new List<IMixedRealitySpatialAwarenessObserver> { new SpatialAwarenessMeshObserver() };

        public void SuspendObservers() => Observers.ForEach(o => o.Suspend());

        public void ResumeObservers() => Observers.ForEach(o => o.Resume());
    }

    /// <summary>The spatial mesh observer: starts running and visible, as the default profile has it.</summary>
    public sealed class SpatialAwarenessMeshObserver : IMixedRealitySpatialAwarenessMeshObserver
    {
        public bool IsRunning { get; private set; } = true;
        public SpatialAwarenessMeshDisplayOptions DisplayOption { get; set; } = SpatialAwarenessMeshDisplayOptions.Visible;
        public void Suspend() => IsRunning = false;
        public void Resume() => IsRunning = true;
    }
}
