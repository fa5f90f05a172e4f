// Stand-in for Unity's Input System TrackedPoseDriver (com.unity.inputsystem): keeps its settings; no device is read.
namespace UnityEngine.InputSystem.XR
{
    public class TrackedPoseDriver : Behaviour
    {
        public enum TrackingType { RotationAndPosition = 0, RotationOnly = 1, PositionOnly = 2 }

        public TrackingType trackingType { get; set; }
    }
}

namespace AOT
{
    /// <summary>Stand-in for Mono's AOT.MonoPInvokeCallbackAttribute (Unity's mscorlib): marks native callbacks.</summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : System.Attribute
    {
        public MonoPInvokeCallbackAttribute(System.Type type) { }
    }
}
