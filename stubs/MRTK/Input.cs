// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input (pointers, controllers, input events,
// InputActionHandler, MixedRealityInputModule, PointerUtils): the types the program reads; no device
// ever produces one, so only the shapes and kept values are here.
using Microsoft.MixedReality.Toolkit.Physics;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityPointer
    {
        string PointerName { get; }
        bool IsActive { get; }
        Vector3 Position { get; }
        Quaternion Rotation { get; }
        IMixedRealityCursor BaseCursor { get; }
        IPointerResult Result { get; }
        IMixedRealityController Controller { get; }
    }

    public interface IMixedRealityCursor
    {
        Vector3 Position { get; }
        GameObject GameObjectReference { get; }
    }

    public interface IPointerResult
    {
        Vector3 StartPoint { get; }
        GameObject CurrentPointerTarget { get; }
        FocusDetails Details { get; }
    }

    public struct FocusDetails
    {
        public MixedRealityRaycastHit LastRaycastHit { get; set; }
    }

    public interface IMixedRealityController
    {
        Handedness ControllerHandedness { get; }
        IMixedRealityInputSource InputSource { get; }
    }

    /// <summary>A tracked articulated hand, as opposed to a motion controller.</summary>
    public interface IMixedRealityHand : IMixedRealityController
    {
    }

    public interface IMixedRealityInputSource
    {
        IMixedRealityPointer[] Pointers { get; }
    }

    public class BaseInputEventData
    {
        public IMixedRealityInputSource InputSource { get; set; }
    }

    public class FocusEventData : BaseInputEventData
    {
    }

    public interface IMixedRealityFocusHandler
    {
        void OnFocusEnter(FocusEventData eventData);
        void OnFocusExit(FocusEventData eventData);
    }

    /// <summary>Component that turns input actions into events; no device raises any here.</summary>
    public class InputActionHandler : MonoBehaviour
    {
    }

    /// <summary>MRTK's event-system input module on the main camera.</summary>
    public class MixedRealityInputModule : MonoBehaviour
    {
    }

    public enum PointerBehavior
    {
        Default,
        AlwaysOn,
        AlwaysOff
    }

    public static class PointerUtils
    {
        /// <summary>The behaviour last set for the gaze pointer.</summary>
        public static PointerBehavior GazePointerBehavior { get; private set; } = PointerBehavior.Default;

        public static void SetGazePointerBehavior(PointerBehavior pointerBehavior)
        {
            GazePointerBehavior = pointerBehavior;
        }
    }
}

namespace Microsoft.MixedReality.Toolkit.Physics
{
    public struct MixedRealityRaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Vector2 textureCoord;
        public Transform transform;
    }
}

namespace Microsoft.MixedReality.Toolkit.DataProviders.Controllers
{
    /// <summary>Holds the namespace the program names in a using; none of its types are called.</summary>
    internal static class ControllersNamespace
    {
    }
}
