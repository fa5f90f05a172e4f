// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.CoreServices and MixedRealityPlayspace
// (Microsoft.MixedReality.Toolkit): no devices. The input system is a plain object with no detected
// controllers and a focus provider with no primary pointer; the spatial-awareness system is registered with its
// mesh observer (see SpatialAwareness.cs).
using System.Collections.Generic;
using System.Linq;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    public static class CoreServices
    {
        static readonly MixedRealityInputSystem Input = new MixedRealityInputSystem();

        public static IMixedRealityInputSystem InputSystem => Input;

        public static IMixedRealityFocusProvider FocusProvider => Input.FocusProvider;

        static readonly MixedRealitySpatialAwarenessSystem SpatialAwarenessService = new MixedRealitySpatialAwarenessSystem();

        public static IMixedRealitySpatialAwarenessSystem SpatialAwarenessSystem => SpatialAwarenessService;

        /// <summary>The system's first observer of the given kind; default when it has none.</summary>
        public static T GetSpatialAwarenessSystemDataProvider<T>() where T : IMixedRealitySpatialAwarenessObserver
        {
            return SpatialAwarenessService.Observers.OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>The playspace is the "MixedRealityPlayspace" scene object, made on first use if absent.</summary>
    public static class MixedRealityPlayspace
    {
        public static Transform Transform
        {
            get
            {
                GameObject playspace = GameObject.Find("MixedRealityPlayspace");
                if (playspace == null)
                    playspace = new GameObject("MixedRealityPlayspace");
                return playspace.transform;
            }
        }
    }
}

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityInputSystem
    {
        IMixedRealityFocusProvider FocusProvider { get; }
        HashSet<IMixedRealityController> DetectedControllers { get; }
    }

    public interface IMixedRealityFocusProvider
    {
        IMixedRealityPointer PrimaryPointer { get; }
    }

    internal sealed class MixedRealityInputSystem : IMixedRealityInputSystem, IMixedRealityFocusProvider
    {
        public IMixedRealityFocusProvider FocusProvider => this;
        public HashSet<IMixedRealityController> DetectedControllers { get; } = new HashSet<IMixedRealityController>();
        public IMixedRealityPointer PrimaryPointer => null;
    }
}
