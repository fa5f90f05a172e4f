/*
 * Keeps a static list of the ToolTip components found under the MRTK playspace, and shows or hides
 * all of them together.
 */
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace Plugins.elleLin.Modules.MixedReality.XRTips {
    internal static class MixedRealityControllerTooltips {
        static readonly List<ToolTip> XRControllerToolTips = new List<ToolTip>();

        static bool _show;

        internal static bool Show {
            get => _show;
            set {
                // Assigning the current value does nothing, so tooltips found since the last
                // change keep their own active state.
                if (value == _show) return;
                _show = value;

                foreach (ToolTip xrControllerToolTip in XRControllerToolTips)
                    xrControllerToolTip.gameObject.SetActive(_show);
            }
        }

        internal static void FindXRControllerTooltips() {
            // The list is appended to, so calling this twice lists each tooltip twice.
            XRControllerToolTips.AddRange(MixedRealityPlayspace.Transform.GetComponentsInChildren<ToolTip>(true));
            if (XRControllerToolTips.Count == 0)
                Debug.LogWarning("No XRTooltip components found. This is fine if no supported VR controllers are being used.");
        }
    }
}
