/*
 * Turns the press and focus state of the sibling MelveNexWorldInteractableData into per-frame edge
 * events, and keeps raycast and interaction availability in step with global masks. Start wires
 * the data's click and manipulation events to shared static action lists and fills default
 * highlight renderers. It also registers local callbacks that raise or lower pressed and focused
 * counters on the selected content's space. Update compares this frame's flags with the previous
 * frame's and fires the matching lists. OnDisable closes any press or focus still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Components
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(MelveNexWorldInteractableData))]
    public class MelveNexWorldInteractable : MonoBehaviour
    {
        /// <summary>
        /// Callbacks fired on focus and press edges, filled in Start and run in insertion order.
        /// </summary>
        private readonly List<Action> _onFocusEnterActions = new List<Action>();
        private readonly List<Action> _onFocusExitActions = new List<Action>();
        private readonly List<Action> _onPressActions = new List<Action>();
        private readonly List<Action> _onReleaseActions = new List<Action>();

        private MelveNexWorldInteractableData _interactableData;
        private bool _focusedLastFrame;
        private bool _focused;

        /// <summary>
        /// HasFlag is true when this object's mask contains every bit of the global mask; a global
        /// mask of 0 matches any object.
        /// </summary>
        private bool GlobalRaycastEnabled => _interactableData.mask.HasFlag(OtherVolatileState.RaycastMask);
        private bool GlobalInteractionEnabled => _interactableData.mask.HasFlag(OtherVolatileState.InteractionMask);

        private bool _raycastEnabled = true;
        private bool RaycastEnabled
        {
            get => _raycastEnabled;
            set
            {
                // The early return skips writing the layer when nothing changed; the Ignore
                // Raycast layer keeps physics raycasts from hitting the object.
                if (value == _raycastEnabled) return;
                _raycastEnabled = value;
                _interactableData.interactableGameObject.layer = value ? LayerMask.NameToLayer("Default") : LayerMask.NameToLayer("Ignore Raycast");
            }
        }

        private bool _pressed;
        private bool _pressedLastFrame;
        
        private bool InteractionEnabled
        {
            get => _interactableData.InteractionEnabled;
            set => _interactableData.InteractionEnabled = value;
        }

        /// <summary>
        /// Runs once for the type, so every instance shares these two handlers and the global count
        /// moves by one for each manipulation start or end event raised through them.
        /// </summary>
        static MelveNexWorldInteractable()
        {
            MelveNexWorldInteractableActions.MixedRealityManipulationStartedActions.Add(_ =>
            {
                UserManipulatingObjects.ManipulatingCount++;
            });
            MelveNexWorldInteractableActions.MixedRealityManipulationEndedActions.Add(_ =>
            {
                UserManipulatingObjects.ManipulatingCount--;
            });
        }

        private void DoClickActions()
        {
            // Clicks are forwarded to the shared static ClickActions, with this object's data as
            // the argument.
            MelveNexWorldInteractableActions.ClickActions.Invoke(_interactableData);
        }

        private void DoManipulationStartedActions()
        {
            foreach (var action in MelveNexWorldInteractableActions.MixedRealityManipulationStartedActions)
            {
                action(_interactableData);
            }
        }

        internal void DoManipulationEndedActions()
        {
            foreach (var action in MelveNexWorldInteractableActions.MixedRealityManipulationEndedActions)
            {
                action(_interactableData);
            }
        }

        private void DoOnPressActions()
        {
            foreach (var action in _onPressActions)
            {
                action();
            }
        }

        private void DoOnReleaseActions()
        {
            foreach (var action in _onReleaseActions)
            {
                action();
            }
        }

        private void DoOnFocusEnterActions()
        {
            foreach (var action in _onFocusEnterActions)
            {
                action();
            }
        }

        private void DoOnFocusExitActions()
        {
            foreach (var action in _onFocusExitActions)
            {
                action();
            }
        }

        private void Start()
        {
            // RequireComponent normally guarantees the data component; the exception covers the
            // case where it is still missing.
            if (_interactableData == null)
                _interactableData = GetComponent<MelveNexWorldInteractableData>();

            if (_interactableData == null)
                throw new Exception("MelveNexWorldInteractable failed to find data component on its game object.");

            // Content in the user's space gets no click, manipulation, highlight or counter
            // wiring. Update still runs, but the local action lists stay empty, so edges fire
            // nothing.
            if (_interactableData.ContentToSelect != null &&
                _interactableData.ContentToSelect.Space.IsUserSpace)
                return;

            RegisterOnClickActions();

            if (_interactableData.HasMixedRealityManipulator)
                RegisterManipulationActions();

            // Default highlighting applies only when no renderers were configured. OnlyThis
            // collects every Renderer on this object and its children. WholeShelf copies the list
            // of the first MelveNexWorldInteractableData found by GetFirstComponentInAncestors
            // with 12.
            if (_interactableData.renderersToHighlight.Count == 0)
            {
                switch (_interactableData.defaultHighlight)
                {
                    case DefaultHighlight.None:
                        break;
                    
                    case DefaultHighlight.OnlyThis:
                        _interactableData.renderersToHighlight.AddRange(gameObject.GetComponentsInChildren<Renderer>().ToList());
                        break;
                    
                    case DefaultHighlight.WholeShelf:
                        var shelfParent = transform.GetFirstComponentInAncestors<MelveNexWorldInteractableData>(12);
                        var renderers = shelfParent.renderersToHighlight;
                        // AddRange copies the ancestor's entries as they are at this moment, so
                        // renderers it adds later are not picked up here.
                        _interactableData.renderersToHighlight.AddRange(renderers);
                        break;
                    default:
                        break;
                }
            }

            // Press and release counters must stay balanced; they only change on edges detected in
            // Update or when the component is disabled.
            _onPressActions.Add(() =>
            {
                // ContentToSelect is read each time the callback runs rather than captured at
                // Start, and a null content skips the count change.
                var content = _interactableData.ContentToSelect;
                if (content == null) return;
                content.Space.PressedInteractableCount++;
            });
            _onReleaseActions.Add(() =>
            {
                var content = _interactableData.ContentToSelect;
                if (content == null) return;
                content.Space.PressedInteractableCount--;
            });
            _onFocusEnterActions.Add(() =>
            {
                var content = _interactableData.ContentToSelect;
                if (content == null) return;
                content.Space.FocusedInteractableCount++;
            });
            _onFocusExitActions.Add(() =>
            {
                var content = _interactableData.ContentToSelect;
                if (content == null) return;
                content.Space.FocusedInteractableCount--;
            });
        }

        private void RegisterOnClickActions()
        {
            if (_interactableData.OnClickEvent == null)
            {
                // Logs the error and returns instead of throwing, so the object still runs its
                // press and focus tracking without click actions.
                Debug.LogError("Can't register to OnClick because the event is null.");
                return;
            }

            _interactableData.OnClickEvent.AddListener(DoClickActions);
        }

        private void RegisterManipulationActions()
        {
            if (!_interactableData.HasMixedRealityManipulator)
                throw new Exception("Cannot register manipulation actions for this object because its manipulator has not been found.");

            _interactableData.OnManipulationStartedEvent.AddListener(DoManipulationStartedActions);
            _interactableData.OnManipulationEndedEvent.AddListener(DoManipulationEndedActions);
        }

        private void OnDisable()
        {
            // Clears the flags before firing, so the next Update after re-enabling starts from not
            // pressed and not focused and sees a fresh edge if input is still active.
            if (_pressed)
            {
                _pressed = false;
                DoOnReleaseActions();
            }

            if (_focused)
            {
                _focused = false;
                DoOnFocusExitActions();
            }
        }

        private void Update()
        {
            // Global masks are re-read every frame, so a mask change takes effect within one frame
            // through the layer and InteractionEnabled setters.
            if (GlobalRaycastEnabled != RaycastEnabled)
            {
                RaycastEnabled = GlobalRaycastEnabled;
            }

            if (GlobalInteractionEnabled != InteractionEnabled)
            {
                InteractionEnabled = GlobalInteractionEnabled;
            }
            
            // Press edges come from comparing two frames. For example, HasPress reading false,
            // true, true, false fires press once on the second frame and release once on the
            // fourth. Press edges are handled before focus edges in the same frame.
            _pressedLastFrame = _pressed;
            _pressed = _interactableData.HasPress;

            if (_pressed && !_pressedLastFrame)
            {
                DoOnPressActions();
            }

            if (!_pressed && _pressedLastFrame)
            {
                DoOnReleaseActions();
            }

            _focusedLastFrame = _focused;
            _focused = _interactableData.HasFocus;

            if (_focused && !_focusedLastFrame)
            {
                DoOnFocusEnterActions();
            }

            if (!_focused && _focusedLastFrame)
            {
                DoOnFocusExitActions();
            }
        }
    }
}
