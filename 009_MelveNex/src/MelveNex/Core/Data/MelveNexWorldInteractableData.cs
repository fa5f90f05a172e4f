using System;
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.PrimalRoutines;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace MelveNex.Core.Data
{
    /// <summary>
    /// Links a scene object to the content or block it selects and to the MRTK interactable and
    /// manipulator used for it.
    /// </summary>
    [DisallowMultipleComponent]
    public class MelveNexWorldInteractableData : MonoBehaviour, IMixedRealityFocusHandler
    {
        public WelveNixInteractableMask mask;
        public bool selectionEnabled = true; 

        public UnityEvent OnManipulationStartedEvent { get; } = new();
        public UnityEvent OnManipulationEndedEvent { get; } = new();

        [SerializeField]
        private DefaultSelection defaultBlockSelection = DefaultSelection.None;

        [SerializeField]
        private DefaultSelection defaultContentSelection = DefaultSelection.None;

        public GameObject interactableGameObject;
        public GameObject manipulatorTarget;

        [SerializeField]
        private DefaultManipulatorTarget defaultManipulatorTarget;

        /// <summary>
        /// Use this method instead of contentToSelect now. If a user wants an object to be selected when clicked,
        /// this is where the object is resolved (from Unity inspector, or determined at runtime). 
        /// </summary>
        public MelveNexContentBase ContentToSelect => contentComponentToSelect is not null ? contentComponentToSelect.Content : _contentToSelect;
        /// <summary>
        /// Never assigned here, so ContentToSelect is null unless a content component is set.
        /// </summary>
        private MelveNexContentBase _contentToSelect;
        private bool _selectionTargetResolved;

        [FormerlySerializedAs("contentToSelect")]
        [SerializeField]
        private MelveNexContentComponent contentComponentToSelect;

        [SerializeField]
        private MelveNexBlockComponent blockComponentToSelect;

        public BaseBlock BlockToSelect => blockComponentToSelect is not null ? blockComponentToSelect.Block : _blockToSelect;
        private BaseBlock _blockToSelect;

        public List<Renderer> renderersToHighlight = new();

        [SerializeField]
        public DefaultHighlight defaultHighlight;

        public List<GameObject> zoomTargets = new();

        private Interactable _mrtkInteractable;
        /// <summary>
        /// Throws if used before Awake has set _mrtkInteractable.
        /// </summary>
        public bool InteractionEnabled { get => _mrtkInteractable.enabled;
            set => _mrtkInteractable.enabled = value;
        }

        public UnityEvent OnClickEvent => _mrtkInteractable.OnClick;

        public bool HasPress => _mrtkInteractable?.HasPress is true;
        public bool HasFocus => _mrtkInteractable?.HasFocus is true;

        /// <summary>
        /// Returns true if there is a manipulator, false if not. Adds a manipulator
        /// if there is not one, unless objects come pre-baked with the manipulator
        /// component.
        /// </summary>
        public bool HasMixedRealityManipulator => _mrtkObjectManipulator is not null;
        private ObjectManipulator _mrtkObjectManipulator;

        /// <summary>
        /// Should not call this unless HasManipulator returns true.
        /// </summary>
        public bool MixedRealityManipulatorEnabled
        {
            // Enabling throws when no ObjectManipulator was found in Awake; disabling without one
            // does nothing.
            get => HasMixedRealityManipulator && _mrtkObjectManipulator is { enabled: true };
            set
            {
                if (value && !HasMixedRealityManipulator)
                    throw new Exception("Cannot enable mixed reality manipulator because it was never found.");
                
                if (_mrtkObjectManipulator is not null)
                    _mrtkObjectManipulator.enabled = value;
                else if (value)
                    throw new Exception("There is no object manipulator to enable.");
            }
        }

        /// <summary>
        /// Awake resolves the components so Start, which runs later, can configure them.
        /// </summary>
        private void Awake()
        {
            // sometimes, MelveNexWorldInteractableData is attached as a component to an object that should be
            // interactable (interactable-component is shared). This attempts to allow interactable to be set
            // and the object manipulator would naturally be attached to the same object.
            if (interactableGameObject == null)
                interactableGameObject = gameObject;

            // attempt to reference MRTK components from interactableGameObject
            if (_mrtkInteractable is null)
                _mrtkInteractable = interactableGameObject.GetComponent<Interactable>();

            // An Interactable is always ensured, but an ObjectManipulator is never added, only
            // looked up.
            if (_mrtkInteractable is null)
                _mrtkInteractable = interactableGameObject.AddComponent<Interactable>();

            if (_mrtkObjectManipulator is null)
                _mrtkObjectManipulator = interactableGameObject.GetComponent<ObjectManipulator>();

            if (_mrtkObjectManipulator is not null)
            {
                // Forwards to instance events so listeners need not depend on MRTK event data.
                _mrtkObjectManipulator.OnManipulationStarted.AddListener(_ => OnManipulationStartedEvent.Invoke());
                _mrtkObjectManipulator.OnManipulationEnded.AddListener(_ => OnManipulationEndedEvent.Invoke());
            }
        }

        /// <summary>
        /// Ancestor lookups run in Start, after every Awake, so parent components exist.
        /// </summary>
        private void Start()
        {
            // first ancestor must be set at runtime
            if (blockComponentToSelect is null)
                blockComponentToSelect = defaultBlockSelection switch
                {
                    // Currently doesn't check siblings
                    DefaultSelection.FirstAncestor => gameObject.transform
                        .GetFirstComponentInAncestors<MelveNexBlockComponent>(),
                    DefaultSelection.None => null,
                    _ => null
                };

            // Content is resolved only when no block was set or found.
            if (blockComponentToSelect is null && contentComponentToSelect is null)
                contentComponentToSelect = defaultContentSelection switch
                {
                    // Currently doesn't check siblings
                    DefaultSelection.FirstAncestor => gameObject.transform
                        .GetFirstComponentInAncestors<MelveNexContentComponent>(),
                    DefaultSelection.None => null,
                    _ => null
                };

            // FirstParentContent throws if no MelveNexContentComponent ancestor exists.
            if(manipulatorTarget is null)
                manipulatorTarget = defaultManipulatorTarget switch
                {
                    DefaultManipulatorTarget.ThisGameObject => gameObject,
                    DefaultManipulatorTarget.FirstParentContent => gameObject.transform
                        .GetFirstComponentInAncestors<MelveNexContentComponent>().gameObject,
                    DefaultManipulatorTarget.None => null,
                    _ => null
                };

            // The manipulator starts disabled and moves the target rather than this object, until
            // something enables it.
            if(_mrtkObjectManipulator is not null && manipulatorTarget is not null)
            {
                _mrtkObjectManipulator.enabled = false;
                _mrtkObjectManipulator.HostTransform = manipulatorTarget.transform;
            }
        }

        public void OnFocusEnter(FocusEventData eventData)
        {
            MelveNexWorldInteractableStaticEvents.MrtkFocusEnterEvent.Invoke(this);
        }

        public void OnFocusExit(FocusEventData eventData)
        {
            MelveNexWorldInteractableStaticEvents.MrtkFocusExitEvent.Invoke(this);
        }
    }

    /// <summary>
    /// This is used by legacy gem interaction code to trigger interactions that should occur when a user focuses
    /// or unfocuses an object, regardless of if they use a direct or indirect interaction. Methods such as
    /// OnPointerEnter must be attached to the MelveNexWorldInteractable object aa a separate component.
    /// </summary>
    public class MelveNexWorldInteractableStaticEvents
    {
        public static UnityEvent<MelveNexWorldInteractableData> MrtkFocusEnterEvent { get; } = new();
        public static UnityEvent<MelveNexWorldInteractableData> MrtkFocusExitEvent { get; } = new();
    }
}
