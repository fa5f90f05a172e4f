/*
 * Shortcuts to the MRTK primary pointer; the position reads as negative infinity on every axis
 * when there is no primary pointer.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Plugins.elleLin.Core {
    public static class MRTKData {
        public static IMixedRealityPointer PrimaryPointer => CoreServices.InputSystem.FocusProvider.PrimaryPointer;
        public static Vector3 PrimaryPointerPosition => PrimaryPointer?.Position ?? Vector3.negativeInfinity;
    }
}
