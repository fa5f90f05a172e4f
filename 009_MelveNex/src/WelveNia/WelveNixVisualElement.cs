/*
 * Extends a UI Toolkit element with open and close state, tracking of running style transitions,
 * license-based hiding, tab selection, tooltip handling and placement next to another element. The
 * static Open, Close and their no-transition variants switch CurrentVisualElementTree and call
 * GUIOptimization. For elements linked through a TransitionsElementsSet, they also switch the
 * opposite element and flip the trigger's toggle. Transition state comes from the constructor's
 * TransitionRun, End and Cancel callbacks, which maintain the static TransitioningElements list
 * and its age counters. Close then polls that state before it marks an element Inactive. Elements
 * named in UXML attributes are recorded in static lists, so ResetAllElementsToInitialState can
 * replay their starting open or closed state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Dropdowns;
using WelveNia.InputControls.Buttons;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.Serialization;
using UnityEngine.UIElements;
using MelveNex.Core.GUI.WelveNia;
using MelveNexContent = MelveNex.Core.Data.MelveNexContent;

namespace WelveNia
{
    [Serializable]
    public partial class WelveNixVisualElement : VisualElement
    {
        /// <summary>
        /// Flag value tested against AppConfig.AppliedMods in ShowControl to decide whether this
        /// control may be shown.
        /// </summary>
        public WelveNixMods WelveNixMods;

        /// <summary>
        /// FormerlySerializedAs lets data saved under the field name "ReverseMod" still load into
        /// this field. When true, ShowControl inverts the mod check so the control shows only when
        /// the mod is absent.
        /// </summary>
        [FormerlySerializedAs("ReverseMod")] public bool ApplyNegativeMod;
        /// <summary>
        /// Chooses how HideControl and ShowControl hide and restore the control: visibility,
        /// display, or disabling with a replacement tooltip.
        /// </summary>
        public UIControlsHideType ControlHideMode;

        /// <summary>
        /// Upper bound in milliseconds for the polling loop in WaitForTransitionToEnd, so a
        /// transition that never reports its end cannot block Close forever.
        /// </summary>
        private const int TransitionTimeOut = 10000;

        /// <summary>
        /// Open and close state of this element. It starts Active in the constructor and is only
        /// switched by the static Open and Close family.
        /// </summary>
        public VisualElementTree CurrentVisualElementTree;
        /// <summary>
        /// Links this element to its trigger and to its paired element; built by
        /// RegisterTransitionSet, where OppositeElement is what Open and Close switch alongside
        /// this one.
        /// </summary>
        internal TransitionsElementsSet TransitionsElementsSet;
        /// <summary>
        /// Query strings taken from UXML. RegisterTransitionPointersFromUxml resolves them to the
        /// element that must start closed and the one that must start open.
        /// </summary>
        protected internal string _transitionElementStartsClosed;
        protected internal string _transitionElementStartsOpened;
        /// <summary>
        /// Backing field of Transitioning. Open and Close read it directly, which bypasses the
        /// property.
        /// </summary>
        private protected bool _isTransitioning;
        /// <summary>
        /// One-shot cancellation flag. It is written through the IsCancellationRequested setter and
        /// cleared by its getter.
        /// </summary>
        private bool _isCancellationRequested;
        public VisualElement AuxVisualElement;
        public int AuxInt;
        public TooltipPro TooltipPro;
        /// <summary>
        /// Counts CheckForStaleTransitioningElements calls per element while it is transitioning.
        /// Entries are added and removed together with TransitioningElements in the Transitioning
        /// setter.
        /// </summary>
        private static readonly Dictionary<WelveNixVisualElement, int> ElementTransitionDuration = new();

        /// <summary>
        /// Last tooltip given through SetTooltip. ShowControl puts it back after the Deactivate
        /// mode replaced it in HideControl.
        /// </summary>
        private string _ogTooltip;
        public LiquidpediaEntry LiquidpediaEntryInstance;

        /// <summary>
        /// Clears the transitioning flag of any element that stays in TransitioningElements for
        /// more than 180 calls of this method. For example, an element added with count 0 is
        /// released on the 181st call, when its count reaches 181.
        /// </summary>
        public static void CheckForStaleTransitioningElements()
        {
            // Iterates over a copy because setting Transitioning to false removes the element from
            // the list during the loop.
            foreach (var element in TransitioningElements.ToList())
            {
                ElementTransitionDuration[element] += 1;
                if (ElementTransitionDuration[element] > 180)
                {
                    element.Transitioning = false;
                }
            }
        }

        public bool IsPickable => UIToolkitUtilities.IsPickable(this);

        /// <summary>
        /// Kept current by the PointerEnter and PointerLeave callbacks registered in the
        /// constructor.
        /// </summary>
        public bool IsHovered { get; private set; }

        /// <summary>
        /// True only once a close has finished. While Close waits for its transition, the state is
        /// still Active, so this stays false.
        /// </summary>
        public bool IsClosed => CurrentVisualElementTree == VisualElementTree.Inactive;

        /// <summary>
        /// Setting true registers the element once in TransitioningElements with a zero age. A
        /// repeated true leaves the existing age untouched. Setting false removes both entries and
        /// also works when the element was not registered.
        /// </summary>
        protected internal bool Transitioning
        {
            get => _isTransitioning;
            internal set
            {
                _isTransitioning = value;
                if (value)
                {
                    if (!TransitioningElements.Contains(this))
                    {
                        TransitioningElements.Add(this);
                        ElementTransitionDuration.Add(this, 0);
                    }
                }
                else
                {
                    TransitioningElements.Remove(this);
                    ElementTransitionDuration.Remove(this);
                }
            }
        }

        /// <summary>
        /// Static view shared by all instances: true while any element is registered as
        /// transitioning.
        /// </summary>
        public static bool AnyElementIsTransitioning => TransitioningElements.Any();

        /// <summary>
        /// The setter does nothing unless a transition is running. Setting it true also ends
        /// Transitioning, which lets Open pass its transition check and lets a waiting Close stop
        /// polling.
        /// </summary>
        public bool IsCancellationRequested
        {
            private set
            {
                if (!Transitioning) return;
                _isCancellationRequested = value;
                if (value)
                {
                    Transitioning = false;
                }
            }
            // Reading returns the flag and resets it to false, so only the first reader after a
            // request sees true. Close relies on this single read after its wait.
            get
            {
                var ret = _isCancellationRequested;
                _isCancellationRequested = false;
                return ret;
            }
        }


        /// <summary>
        /// Hides rather than overrides VisualElement.tooltip, so the logging setter runs only when
        /// the element is accessed through this type. The value is still applied after the error is
        /// logged.
        /// </summary>
        public new string tooltip
        {
            get => base.tooltip;
            set
            {
                Debug.LogError("Setting tooltip directly is not allowed. Use SetTooltip instead or base.tooltip");
                base.tooltip = value;
            }
        }

        /// <summary>
        /// Stores the value in _ogTooltip so a later Deactivate hide and show cycle can restore it.
        /// </summary>
        public void SetTooltip(string value)
        {
            _ogTooltip = value;
            base.tooltip = value;
        }

        /// <summary>
        /// Static lists and map shared by every instance. TreeIsDirty is keyed by panel and set
        /// true whenever an element attaches to or detaches from one.
        /// </summary>
        public static readonly List<WelveNixVisualElement> TransitioningElements = new();
        public static readonly Dictionary<IPanel, bool> TreeIsDirty = new();
        public static readonly List<WelveNixVisualElement> ElementsStartingClosed = new();
        /// <summary>
        /// Filled by RegisterTransitionPointersFromUxml and replayed by
        /// ResetAllElementsToInitialState.
        /// </summary>
        private static readonly List<WelveNixVisualElement> ElementsStartingOpen = new();

        public WelveNixVisualElement()
        {
            // Every element starts Active. Closed starting states are applied later, through
            // RegisterTransitionPointersFromUxml.
            CurrentVisualElementTree = VisualElementTree.Active;
            RegisterCallback<PointerEnterEvent>(_ => IsHovered = true);
            RegisterCallback<PointerLeaveEvent>(_ => IsHovered = false);

            // The element is passed as the callback argument instead of being captured. Stopping
            // propagation keeps an ancestor WelveNixVisualElement from marking itself as
            // transitioning because a child's transition started.
            RegisterCallback<TransitionRunEvent, WelveNixVisualElement>((evt, leVisualElement) =>
            {
                leVisualElement.Transitioning = true;
                evt.StopPropagation();
            }, this);
            // End and cancel events are not stopped, so an ancestor WelveNixVisualElement that
            // receives them clears its own flag as well.
            RegisterCallback<TransitionEndEvent, WelveNixVisualElement>((_, leVisualElement) =>
                leVisualElement.Transitioning = false, this);
            RegisterCallback<TransitionCancelEvent, WelveNixVisualElement>((_, leVisualElement) =>
                leVisualElement.Transitioning = false, this);

            // The handlers read this.panel at the moment each event is delivered.
            RegisterCallback<AttachToPanelEvent>(_ => TreeIsDirty[this.panel] = true);
            RegisterCallback<DetachFromPanelEvent>(_ => TreeIsDirty[this.panel] = true);
        }

        /// <summary>
        /// Does nothing for a ControlHideMode value outside the three listed cases.
        /// </summary>
        public void HideControl()
        {
            switch (ControlHideMode)
            {
                case UIControlsHideType.Hide:
                    style.visibility = Visibility.Hidden;
                    break;
                case UIControlsHideType.FlexHide:
                    style.display = DisplayStyle.None;
                    break;
                case UIControlsHideType.Deactivate:
                    // Writes through base.tooltip to avoid the logging setter, leaving _ogTooltip
                    // intact for ShowControl.
                    base.tooltip =
                        $"<color={WelveNixColors.YellowHex}>Feature disabled for your current license</color>";
                    SetEnabledAndChildren(false);
                    break;
            }
        }

        /// <summary>
        /// Passing ignoreError turns the refusal into a silent return.
        /// </summary>
        public void ShowControl(bool ignoreError = false)
        {
            // Enum.HasFlag returns true when WelveNixMods is zero, so a control with no mod set
            // counts as having it.
            var hasMod = AppConfig.AppliedMods.HasFlag(WelveNixMods);
            var reverseMod = ApplyNegativeMod;
            // Showing is allowed only when exactly one of hasMod and ApplyNegativeMod is true. For
            // example, the mod applied with ApplyNegativeMod false shows the control, while the
            // mod applied with ApplyNegativeMod true refuses.
            if ((hasMod && reverseMod) || (!hasMod && !reverseMod))
            {
                if (ignoreError) return;
                Debug.LogError("Trying to show a control that is not allowed by the mod");
                return;
            }

            switch (ControlHideMode)
            {
                case UIControlsHideType.Hide:
                    // StyleKeyword.Null drops the inline value, so USS rules take effect again.
                    style.visibility = StyleKeyword.Null;
                    break;
                case UIControlsHideType.FlexHide:
                    style.display = StyleKeyword.Null;
                    break;
                case UIControlsHideType.Deactivate:
                    base.tooltip = _ogTooltip;
                    SetEnabledAndChildren(true);
                    break;
            }
        }

        /// <summary>
        /// Returns early when enabledSelf already matches, so the picking modes are only rewritten
        /// on a real change. SetEnabled affects the whole subtree, and the loop extends the picking
        /// change to the inner button and event handler of each IconButtonWithLabel.
        /// </summary>
        public void SetEnabledAndChildren(bool value)
        {
            if (value == enabledSelf) return;

            SetEnabled(value);
            if (value)
            {
                // Position makes the element pickable again; Ignore, in the other branch, lets
                // pointer events pass through to whatever lies underneath.
                pickingMode = PickingMode.Position;
                // The element itself is handled here because QueryAll, below, is only used for the
                // IconButtonWithLabel elements it returns.
                if (this is IconButtonWithLabel v)
                    SetIconButtonPickingMode(v, pickingMode);

                this.QueryAll<IconButtonWithLabel>()
                    .ForEach(button => SetIconButtonPickingMode(button, pickingMode));
            }
            else
            {
                pickingMode = PickingMode.Ignore;
                if (this is IconButtonWithLabel v)
                    SetIconButtonPickingMode(v, pickingMode);

                this.QueryAll<IconButtonWithLabel>()
                    .ForEach(button => SetIconButtonPickingMode(button, pickingMode));
            }
        }

        /// <summary>
        /// Both inner parts of an IconButtonWithLabel are picked separately from the container, so
        /// each part is set explicitly.
        /// </summary>
        internal static void SetIconButtonPickingMode(IconButtonWithLabel button, PickingMode pickingMode)
        {
            button.Button.pickingMode = pickingMode;
            button.EventHandler.pickingMode = pickingMode;
        }

        /// <summary>
        /// The class name is resolved first, so an unknown direction throws even when deactivating.
        /// With isTab, every WelveNixVisualElement under the parent, this one included, is
        /// cleared before this one is marked.
        /// </summary>
        public void SetActive(bool isActive, bool isTab = false, TabDirection tabDirection = TabDirection.Bottom)
        {
            string className = tabDirection switch
            {
                TabDirection.Right => "tab-v-right-selected",
                TabDirection.Bottom => "tab-h-bottom-selected",
                TabDirection.Left => "tab-v-left-selected",
                TabDirection.Forward => "tab-forward-selected",
                _ => throw new ArgumentOutOfRangeException(nameof(tabDirection), tabDirection, null)
            };

            if (isActive)
            {
                if (isTab)
                {
                    // Each sibling, including this element, gets SetActive(false), which clears
                    // IsActiveTab and removes the class for this same direction. Classes for other
                    // directions are left on them.
                    this.parent.Query<WelveNixVisualElement>().ForEach(iconButton =>
                        {
                            iconButton.SetActive(false, false, tabDirection);
                        }
                    );
                    IsActiveTab = true;
                    this.AddToClassList(className);
                }
                else
                {
                    // A non-tab activation only adds the class and leaves IsActiveTab unchanged.
                    this.AddToClassList(className);
                }
            }
            else
            {
                IsActiveTab = false;
                this.RemoveFromClassList(className);
            }
        }

        /// <summary>
        /// Adds the transition class first and yields before adding the highlight class, so the two
        /// class changes land in separate continuations. The delays in this method add up to 600
        /// milliseconds, plus the yields.
        /// </summary>
        public async Task HighlightFor2Seconds()
        {
            this.AddToClassList("highlightTransition");
            await Task.Yield();
            this.AddToClassList("highlightElementFor2Seconds");

            await Task.Delay(300);

            await Task.Yield();
            this.RemoveFromClassList("highlightElementFor2Seconds");
            await Task.Delay(300);

            await Task.Yield();
            this.RemoveFromClassList("highlightTransition");
        }

        /// <summary>
        /// Waits first for the first resolved transition delay value plus 99, in milliseconds; with
        /// no delay defined, FirstOrDefault gives 0, so this is 99 milliseconds. It then yields
        /// until Transitioning turns false or the 10000-millisecond timer completes.
        /// </summary>
        public async Task WaitForTransitionToEnd()
        {
            await Task.Delay((int)(this.resolvedStyle.transitionDelay.FirstOrDefault().value + 99));
            var timeoutTask = Task.Delay(TransitionTimeOut);
            while (Transitioning && !timeoutTask.IsCompleted)
            {
                await Task.Yield();
            }
        }

        /// <summary>
        /// Gives each non-null member its own set with the same three elements. The trigger's
        /// opposite is null, the closed element's opposite is the opened one, and the opened
        /// element's opposite is the closed one, so Open and Close on either half switch the other
        /// half.
        /// </summary>
        private void RegisterTransitionSet(WelveNixVisualElementInput triggerElement,
                                           WelveNixVisualElement closedElement,
                                           WelveNixVisualElement openedElement)
        {
            if (triggerElement != null)
                triggerElement.TransitionsElementsSet = new(triggerElement, closedElement, openedElement, null);

            if (closedElement != null)
                closedElement.TransitionsElementsSet = new(triggerElement, closedElement, openedElement,
                    openedElement);

            if (openedElement != null)
                openedElement.TransitionsElementsSet = new(triggerElement, closedElement, openedElement,
                    closedElement);
        }

        /// <summary>
        /// Toggles by the current state. Close is started without being awaited, so this method
        /// returns before the close finishes.
        /// </summary>
        public static void OpenOrClose(WelveNixVisualElement welveNixVisualElement)
        {
            switch (welveNixVisualElement.CurrentVisualElementTree)
            {
                case VisualElementTree.Active:
                    Close(welveNixVisualElement);
                    if (PrimalDevState.DebugGUIAppliedValue)
                        Debug.Log(" " + welveNixVisualElement.name + " is triggering closing");
                    break;
                case VisualElementTree.Inactive:
                    Open(welveNixVisualElement);
                    if (PrimalDevState.DebugGUIAppliedValue)
                        Debug.Log(" " + welveNixVisualElement.name + " is triggering opening");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs Open with withoutTransition set, which only changes how the opposite element is
        /// closed. The trigger removal at the end of Open still runs.
        /// </summary>
        public static void OpenWithoutTransition(WelveNixVisualElement linkedElement, int triggerNumber = 0,
            bool forceAction = true, bool triggerRelatedActions = true)
            => Open(linkedElement, triggerNumber, forceAction, triggerRelatedActions, true);

        /// <summary>
        /// Async void, so callers cannot await it and exceptions are not returned to them. With
        /// forceAction true, a close already in progress on this element is cancelled before the
        /// state checks, which lets the open proceed.
        /// </summary>
        public static async void Open(WelveNixVisualElement linkedElement, int triggerNumber = 0,
                                      bool forceAction = true, bool triggerRelatedActions = true,
                                      bool withoutTransition = false)
        {
            if (linkedElement == null) return;

            //Open dropdown handling
            if (linkedElement is DropdownPanel dropdownPanel)
                DropdownPanel.DropdownPanelOpenedEvent.Invoke(dropdownPanel);

            if (PrimalDevState.DebugGUIAppliedValue)
                Debug.Log("Opening WITH transition" + linkedElement.name);

            // Must run before the _isTransitioning check. For example, if Close is polling on this
            // element, setting this true clears Transitioning, so the check passes and the waiting
            // Close later reads true and returns, leaving the element Active.
            linkedElement.IsCancellationRequested = forceAction;

            if (linkedElement.CurrentVisualElementTree == VisualElementTree.Active) return;
            if (linkedElement._isTransitioning) return;

            // Closes the paired element with triggerRelatedActions false, so that close does not
            // reopen this element through its own opposite link.
            if (triggerRelatedActions)
            {
                //This should only run in toggle connected transitions
                var oppositeVisualElement = linkedElement.TransitionsElementsSet?.OppositeElement;
                if (oppositeVisualElement != null)
                {
                    if (withoutTransition)
                        CloseWithoutTransition(oppositeVisualElement, false);
                    else
                        Close(oppositeVisualElement, triggerNumber, false);
                }

                linkedElement.TransitionsElementsSet?.TriggerElement?.FlipToggleState(VisualElementTree.Active);
            }

            // The state is switched before the yield, so IsClosed is already false while
            // RemoveTransitionTrigger waits for the next continuation.
            linkedElement.CurrentVisualElementTree = VisualElementTree.Active;
            GUIOptimization.Open(linkedElement);
            await Task.Yield();
            linkedElement.RemoveTransitionTrigger(triggerNumber);
        }

        /// <summary>
        /// The state stays Active for the whole wait and becomes Inactive only after the transition
        /// ends or times out and no cancellation was requested. ignoreTransitionCheck lets a caller
        /// start a close while a transition is still running.
        /// </summary>
        protected static async Task Close(WelveNixVisualElement linkedElement, int triggerNumber = 0,
            bool triggerRelatedActions = true, bool ignoreTransitionCheck = false)
        {
            // Waits until the UI initialisation phase ends before any state is touched.
            while (PrimalState.InitPhase == InitPhase.WaitingForUIToBeInitialized)
            {
                await Task.Yield();
            }

            if (PrimalDevState.DebugGUIAppliedValue)
                Debug.Log("Closing WITH transition" + linkedElement.name);

            if (linkedElement.CurrentVisualElementTree == VisualElementTree.Inactive) return;
            if (linkedElement._isTransitioning && !ignoreTransitionCheck) return;

            if (triggerRelatedActions)
            {
                //This should only run in toggle connected transitions
                var oppositeVisualElement = linkedElement.TransitionsElementsSet?.OppositeElement;
                if (oppositeVisualElement != null)
                {
                    // Opens the paired element with forceAction true and triggerRelatedActions
                    // false, which cancels a close running on it and does not call back into this
                    // element.
                    Open(oppositeVisualElement, triggerNumber, true, false);
                }

                linkedElement.TransitionsElementsSet?.TriggerElement?.FlipToggleState(VisualElementTree.Inactive);
            }

            // The trigger is added before the waits, so the transition can run while Close polls.
            linkedElement.AddTransitionTrigger(triggerNumber);

            await Task.Delay(300);
            await linkedElement.WaitForTransitionToEnd();

            // This single read consumes the one-shot flag set by a forced Open during the wait.
            if (linkedElement.IsCancellationRequested)
            {
                Debug.Log("Transition cancelled");
                return;
            }

            GUIOptimization.Close(linkedElement);
            linkedElement.CurrentVisualElementTree = VisualElementTree.Inactive;
        }

        /// <summary>
        /// Unlike Close, this ignores any running transition and performs no wait. It still adds
        /// the trigger for triggerNumber, then switches the state at once.
        /// </summary>
        public static async void CloseWithoutTransition(WelveNixVisualElement? linkedElement,
            bool triggerRelatedActions = true, int triggerNumber = 0)
        {
            if (linkedElement == null) return;
            while (PrimalState.InitPhase == InitPhase.WaitingForUIToBeInitialized)
            {
                await Task.Yield();
            }

            if (PrimalDevState.DebugGUIAppliedValue)
                Debug.Log("Closing without transition" + linkedElement.name);

            if (linkedElement.CurrentVisualElementTree == VisualElementTree.Inactive) return;

            if (triggerRelatedActions)
            {
                //This should only run in toggle connected transitions
                var oppositeVisualElement = linkedElement.TransitionsElementsSet?.OppositeElement;
                if (oppositeVisualElement != null)
                {
                    // The opposite element is always opened with trigger number 0, whatever
                    // triggerNumber was passed here.
                    Open(oppositeVisualElement, 0, true, false);
                }

                linkedElement.TransitionsElementsSet?.TriggerElement?.FlipToggleState(VisualElementTree.Inactive);
            }

            linkedElement.AddTransitionTrigger(triggerNumber);
            GUIOptimization.Close(linkedElement);
            linkedElement.CurrentVisualElementTree = VisualElementTree.Inactive;
        }

        /// <summary>
        /// Opens without calling RemoveTransitionTrigger and without touching the cancellation flag
        /// or checking for a running transition. Only the state, the GUIOptimization call and the
        /// optional pair and toggle handling are applied.
        /// </summary>
        protected static async void OpenWithoutTransitionTrigger(WelveNixVisualElement linkedElement,
            bool triggerRelatedActions = true)
        {
            if (linkedElement == null) return;
            while (PrimalState.InitPhase == InitPhase.WaitingForUIToBeInitialized)
            {
                await Task.Yield();
            }

            if (PrimalDevState.DebugGUIAppliedValue)
                Debug.Log("Opening without transition" + linkedElement.name);

            if (linkedElement.CurrentVisualElementTree == VisualElementTree.Active) return;

            if (triggerRelatedActions)
            {
                //This should only run in toggle connected transitions
                var oppositeVisualElement = linkedElement.TransitionsElementsSet?.OppositeElement;
                if (oppositeVisualElement != null) CloseWithoutTransition(oppositeVisualElement, false);

                linkedElement.TransitionsElementsSet?.TriggerElement?.FlipToggleState(VisualElementTree.Active);
            }

            linkedElement.CurrentVisualElementTree = VisualElementTree.Active;
            GUIOptimization.Open(linkedElement);
        }

        /// <summary>
        /// Does nothing unless at least one of the UXML query strings is non-empty. A query that
        /// finds nothing leaves its slot null, which RegisterTransitionSet and the checks below
        /// skip.
        /// </summary>
        public void RegisterTransitionPointersFromUxml()
        {
            bool startsClosedIsAssigned = !string.IsNullOrEmpty(_transitionElementStartsClosed);
            bool startsOpenedIsAssigned = !string.IsNullOrEmpty(_transitionElementStartsOpened);
            if (startsClosedIsAssigned || startsOpenedIsAssigned)
            {
                WelveNixVisualElement? elementStartsClosed = null;
                WelveNixVisualElement? elementStartsOpen = null;
                if (startsClosedIsAssigned)
                    elementStartsClosed = UIToolkitQueries.QueryFirst<WelveNixVisualElement>(_transitionElementStartsClosed);
                if (startsOpenedIsAssigned)
                    elementStartsOpen = UIToolkitQueries.QueryFirst<WelveNixVisualElement>(_transitionElementStartsOpened);

                WelveNixVisualElementInput? triggerElement = null;
                // Only an input element becomes the trigger of the set; other elements register
                // the pair with a null trigger.
                if (this is WelveNixVisualElementInput input)
                {
                    triggerElement = input;
                }

                RegisterTransitionSet(triggerElement, elementStartsClosed, elementStartsOpen);

                if (elementStartsClosed != null)
                {
                    // Returning here ends the whole method, so the open element of this set is not
                    // processed when the closed element was already recorded.
                    if (ElementsStartingClosed.Contains(elementStartsClosed)) return;

                    ElementsStartingClosed.Add(elementStartsClosed);
                    // Recording before closing lets ResetAllElementsToInitialState replay the same
                    // starting state later.
                    CloseWithoutTransition(elementStartsClosed);
                }

                if (elementStartsOpen != null)
                {
                    if (ElementsStartingClosed.Contains(elementStartsOpen)) return;

                    ElementsStartingOpen.Add(elementStartsOpen);
                    Open(elementStartsOpen);
                }
            }
        }

        /// <summary>
        /// Replays the starting states recorded by RegisterTransitionPointersFromUxml, closing
        /// without a transition and opening through Open with its default arguments.
        /// </summary>
        public static void ResetAllElementsToInitialState()
        {
            foreach (var element in ElementsStartingClosed)
                CloseWithoutTransition(element);
            foreach (var element in ElementsStartingOpen)
                Open(element);
        }

        /// <summary>
        /// Hides the element with opacity 0 and disables picking on it and its new parent while
        /// re-parenting, then restores both picking modes. Left and top receive the anchor point,
        /// and translate carries the offset to the final position. For example, anchor (150, 80)
        /// and target (205, 60) give a translate of (55, -20).
        /// </summary>
        public async Task MoveElementToPosition(VisualElement? parentVisualElement, VisualElement panelAttachedTo,
                                                RelativePosition relativePosition = RelativePosition.Bottom)
        {
            if (parentVisualElement == null)
            {
                Debug.LogWarning("Cannot move element " + name + " to null parent");
                return;
            }

            style.opacity = 0;

            //Pass-through pickingMode
            var originalPickingMode = this.pickingMode;
            var parentOriginalPickingMode = parentVisualElement.pickingMode;
            pickingMode = PickingMode.Ignore;
            parentVisualElement.pickingMode = PickingMode.Ignore;

            // The yields before and after Add are only taken when the element actually changes
            // parent, so layout can run before worldBound is read.
            if (parentVisualElement != parent)
            {
                await Task.Yield();
                parentVisualElement.Add(this);
                await Task.Yield();
            }

            style.opacity = StyleKeyword.Null;

            var (targetX, targetY, x, y) = GetTargetPosition(this, panelAttachedTo, relativePosition);

            this.style.left = x;
            this.style.top = y;

            style.translate = new Translate(targetX - x, targetY - y, 0);
            pickingMode = originalPickingMode;
            parentVisualElement.pickingMode = parentOriginalPickingMode;
        }


        /// <summary>
        /// This function retrieves the top left and bottom right position of the target for USS positioning and the xy position for Translate positioning
        /// </summary>
        /// <param name="thisPanel"></param>
        /// <param name="targetForLocation"></param>
        /// <param name="relativePosition"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        internal static (float, float, float, float) GetTargetPosition(WelveNixVisualElement thisPanel,
            VisualElement targetForLocation, RelativePosition relativePosition)
        {
            // Anchors x and y on an edge or the center of the target's world bounds, offsets the
            // panel by 5 units or by half its size, then keeps the result inside this panel's
            // parent bounds, flipping to the target's left or right side when needed.
            float targetX, targetY, x, y;

            var thisPanelWorldBoundWidth = thisPanel.worldBound.width;
            var thisPanelWorldBoundHeight = thisPanel.worldBound.height;

            // When layout has not produced a width yet, both sizes are taken from the inline style
            // values.
            if (thisPanelWorldBoundWidth == 0) //element not ready, try with USS defined width and height
            {
                thisPanelWorldBoundHeight = thisPanel.style.height.value.value;
                thisPanelWorldBoundWidth = thisPanel.style.width.value.value;
            }

            // NaN is only logged; the calculation continues with it.
            if (float.IsNaN(thisPanelWorldBoundWidth) || float.IsNaN(thisPanelWorldBoundHeight))
            {
                Debug.LogError("WorldBoundWidth or WorldBoundHeight is NaN for " + thisPanel.name);
            }

            switch (relativePosition)
            {
                case RelativePosition.Left:
                    x = targetForLocation.worldBound.xMin;
                    y = targetForLocation.worldBound.center.y;
                    targetX = x - thisPanelWorldBoundWidth - 5;
                    targetY = y - thisPanelWorldBoundHeight * .5f;
                    break;
                case RelativePosition.Right:
                    x = targetForLocation.worldBound.xMax;
                    y = targetForLocation.worldBound.center.y;
                    targetX = x + 5;
                    targetY = y - thisPanelWorldBoundHeight * .5f;
                    break;
                case RelativePosition.Top:
                    x = targetForLocation.worldBound.center.x;
                    y = targetForLocation.worldBound.yMin;
                    targetX = x - thisPanelWorldBoundWidth * .5f;
                    targetY = y - thisPanelWorldBoundHeight - 5;
                    break;
                // Worked example: target x 100 to 200, y 50 to 80, and a panel 120 wide and 40
                // high. This gives x 150, y 80, targetX 150 - 60 = 90 and targetY 80 + 5 = 85.
                case RelativePosition.Bottom:
                    x = targetForLocation.worldBound.center.x;
                    y = targetForLocation.worldBound.yMax;
                    targetX = x - thisPanelWorldBoundWidth * .5f;
                    targetY = y + 5;
                    break;
                case RelativePosition.None:
                    x = targetForLocation.worldBound.center.x;
                    y = targetForLocation.worldBound.center.y;
                    targetX = x - thisPanelWorldBoundWidth * .5f;
                    targetY = y - thisPanelWorldBoundHeight * .5f;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(relativePosition), relativePosition, null);
            }

            // The clamping uses this panel's parent bounds, and later checks can override the x
            // chosen by earlier ones.
            var targetForLocationParentWorldBound = thisPanel.parent.worldBound;
            if (targetY < targetForLocationParentWorldBound.yMin)
            {
                targetY = targetForLocationParentWorldBound.yMin;
                targetX = targetForLocation.worldBound.xMin - thisPanelWorldBoundWidth - 5;
            }

            // In the example, a parent yMax of 100 gives 85 + 40 > 100, so targetY becomes 60 and
            // targetX becomes 100 - 120 - 5 = -25.
            if (targetY + thisPanelWorldBoundHeight > targetForLocationParentWorldBound.yMax)
            {
                targetY = targetForLocationParentWorldBound.yMax - thisPanelWorldBoundHeight;
                targetX = targetForLocation.worldBound.xMin - thisPanelWorldBoundWidth - 5;
            }

            // In the example, a parent xMin of 0 moves targetX from -25 to 200 + 5 = 205, on the
            // target's right side.
            if (targetX < targetForLocationParentWorldBound.xMin)
            {
                targetX = targetForLocation.worldBound.xMax + 5;
            }

            // This check runs last, so with an overflow on both sides the panel ends up left of
            // the target even if it crosses the parent's left edge.
            if (targetX + thisPanelWorldBoundWidth > targetForLocationParentWorldBound.xMax)
            {
                targetX = targetForLocation.worldBound.xMin - thisPanelWorldBoundWidth - 5;
            }

            return (targetX, targetY, x, y);
        }

        /// <summary>
        /// Several content types share an icon: Space and GeoModel use SpaceIcon, both volume types
        /// use VolumeIcon, and both well types use WellsIcon. An unlisted type throws.
        /// </summary>
        public void SetIcon(MelveNexContent.MelveNexContentType contentType)
        {
            switch (contentType)
            {
                case MelveNexContent.MelveNexContentType.Space:
                    style.backgroundImage = new StyleBackground(MelveNexLoader.SpaceIcon);
                    break;
                case MelveNexContent.MelveNexContentType.StaticMesh:
                    style.backgroundImage = new StyleBackground(MelveNexLoader.MeshIcon);
                    break;
                case MelveNexContent.MelveNexContentType.Volume:
                    style.backgroundImage = new StyleBackground(MelveNexLoader.VolumeIcon);
                    break;
                case MelveNexContent.MelveNexContentType.ParticleVolume:
                    style.backgroundImage = new StyleBackground(MelveNexLoader.VolumeIcon);
                    break;
                case MelveNexContent.MelveNexContentType.Well:
                    style.backgroundImage = new StyleBackground(MelveNexLoader.WellsIcon);
                    break;
                case MelveNexContent.MelveNexContentType.WellTubes:
                    style.backgroundImage = new StyleBackground(MelveNexLoader.WellsIcon);
                    break;
                case MelveNexContent.MelveNexContentType.Object3D:
                    style.backgroundImage = new StyleBackground(MelveNexLoader.AnnotationIcon);
                    break;
                case MelveNexContent.MelveNexContentType.GeoModel:
                    style.backgroundImage = new StyleBackground(MelveNexLoader.SpaceIcon);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(contentType), contentType, null);
            }
        }
        /// <summary>
        /// Placement used by GetTargetPosition. None centers the panel on the target, and Before is
        /// another name for Left.
        /// </summary>
        public enum RelativePosition
        {
            Left,
            Right,
            Top,
            Bottom,
            None,
            Before = Left
        }

        /// <summary>
        /// Selects which selected-tab class SetActive applies. DownAndUp shares its value with
        /// Bottom.
        /// </summary>
        public enum TabDirection
        {
            Left,
            Right,
            Bottom,
            DownAndUp = Bottom,
            Forward
        }

        /// <summary>
        /// Set true only by SetActive with isTab, and cleared by any SetActive(false).
        /// </summary>
        public bool IsActiveTab;

        /// <summary>
        /// Preserve keeps Unity's code stripping from removing the factory and traits, which UXML
        /// loading reaches only through reflection.
        /// </summary>
        [Preserve]
        public class UxmlFactory : UxmlFactory<WelveNixVisualElement, UxmlTraits>
        {
        }

        [Preserve]
        public class UxmlTraits : WelveNixUxmlTraits
        {
            /// <summary>
            /// GrabWelveNixValuesFromUxml receives null when the element is not a
            /// WelveNixVisualElement.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                // The base call applies the shared WelveNix traits before the element-specific
                // values are read from the bag.
                base.Init(ve, bag, cc);

                var thisElement = ve as WelveNixVisualElement;
                GrabWelveNixValuesFromUxml(thisElement, bag, cc);
            }
        }
    }
}
