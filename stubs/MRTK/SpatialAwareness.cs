// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness: the interfaces the program
// calls. No spatial-awareness device exists here, so CoreServices hands out none of them.
namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public interface IMixedRealitySpatialAwarenessSystem
    {
        void SuspendObservers();
        void ResumeObservers();
    }

    public interface IMixedRealitySpatialAwarenessObserver
    {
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
}
