// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI (Interactable, ObjectManipulator, Theme,
// ToolTip, ButtonConfigHelper): components keeping their values and events; with no device nothing
// focuses, presses or manipulates them unless the caller raises the events.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class Interactable : MonoBehaviour
    {
        public UnityEvent OnClick = new UnityEvent();

        public List<InteractableProfileItem> Profiles = new List<InteractableProfileItem>();

        public bool HasFocus { get; set; }
        public bool HasPress { get; set; }

        /// <summary>Number of times the themes were set up again.</summary>
        public int SetupCount { get; private set; }

        public void RefreshSetup()
        {
            SetupCount++;
        }
    }

    public class InteractableProfileItem
    {
        public GameObject Target;
        public List<Theme> Themes = new List<Theme>();
    }

    public class Theme : ScriptableObject
    {
    }

    public class ManipulationEventData
    {
        public ObjectManipulator ManipulationSource { get; set; }
    }

    public class ManipulationEvent : UnityEvent<ManipulationEventData>
    {
    }

    public class ObjectManipulator : MonoBehaviour
    {
        public Transform HostTransform { get; set; }

        public ManipulationEvent OnManipulationStarted { get; set; } = new ManipulationEvent();
        public ManipulationEvent OnManipulationEnded { get; set; } = new ManipulationEvent();
    }

    public class ToolTip : MonoBehaviour
    {
    }

    public class ButtonConfigHelper : MonoBehaviour
    {
        /// <summary>Raised when the button is pressed.</summary>
        public UnityEvent OnClick { get; } = new UnityEvent();
    }
}
