/*
 * Keeps the mixed-reality UI panels found under this object in sync and ties each one to a camera,
 * hand or world anchor transform. Awake fills the shared anchor map and the panel list. Start then
 * sets each panel's anchor from its current parent and wires its anchor buttons, along with guide
 * and dropdown events, or disables the whole object on non-XR platforms. The static rendering-mode
 * and kept-hidden setters push changes to every panel through Instance, so they need Awake to have
 * run first. Each Update recomputes whether any panel is pointed at and, when settings allow it,
 * switches pointed panels to overlay rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.UI.MixedReality.Panel;
using WelveNia;
using WelveNia.Container.Dropdowns;
using Plugins.elleLin.Modules.MixedReality;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.MixedReality
{
    public class MixedRealityGUI : MonoBehaviour
    {
        /// <summary>
        /// Start reparents these to cameraFarAnchor before it detects panel anchors, so any panel
        /// in this list ends up with Anchor.CameraFar.
        /// </summary>
        public List<Transform> anchorToCameraAtStart;
        public Transform cameraNearAnchor;
        public Transform cameraFarAnchor;
        public Transform leftHandAnchor;
        public Transform rightHandAnchor;
        public Transform worldAnchor;
        public MixedRealityGUIPanel dropdownPanel;
        
        public MixedRealityGUIPanel guideFloatingPanel;
        public MixedRealityGUIPanel tooltipsPanel;
        [SerializeField]
        private bool pointingAtAPanel;
        [SerializeField]
        private bool primaryPointerPointingAtAPanel;
        /// <summary>
        /// Only takes effect while the applied mixed-reality settings allow overlay mode; Update
        /// then renders pointed panels as overlays.
        /// </summary>
        public bool autoOverlayPointedPanels;

        /// <summary>
        /// Static and shared across instances; it starts as Uninitialized, so the first
        /// SwitchRenderingMode moves it to ShowIfHasContent.
        /// </summary>
        private static RenderingMode _activeRenderingMode = RenderingMode.Uninitialized;
        public List<MixedRealityGUIPanel> Panels { get; private set; }

        /// <summary>
        /// Cached on first access to Instance; the lookup is not repeated while the cache is
        /// non-null.
        /// </summary>
        private static MixedRealityGUI _instance = null;

        private static float _nearClipDistanceBeforeOverride;
        
        /// <summary>
        /// Static and filled by key in Awake, so a second Awake in the same session overwrites the
        /// entries.
        /// </summary>
        static readonly Dictionary<Anchor, Transform> Anchors = new Dictionary<Anchor, Transform>();

        /// <summary>
        /// Start parents every panel's UserAnchorLocal to the transform registered for this anchor.
        /// </summary>
        public Anchor userAnchor = Anchor.CameraFar;

        public static MixedRealityGUI Instance
        {
            get
            {
                if (_instance is null)
                {
                    _instance = SingletonComponents.FindInstance<MixedRealityGUI>();
                }
                return _instance;
            }
        }

        private static MixedRealitySettings MixedRealitySettings
        {
            get => SettingsAppState.AppliedSettings.MixedReality;
        }

        private static RenderingMode ActiveRenderingMode
        {
            get => _activeRenderingMode;
            // A change goes to every panel through Instance, so Instance must resolve and its
            // Panels must already be filled by Awake.
            set
            {
                if (value == _activeRenderingMode)
                {
                    return;
                }

                _activeRenderingMode = value;
                foreach (var panel in Instance.Panels)
                {
                    panel.ActiveRenderingMode = value;
                }
            }
        }

        /// <summary>
        /// Helper function to get the Mixed Reality GUI panel that contains a given element.
        /// </summary>
        /// <returns>
        /// null if the element doesn't belong to a Mixed Reality GUI panel.
        /// </returns>
        private MixedRealityGUIPanel Panel(VisualElement element) => Panels.FirstOrDefault(panel =>
            panel.uiDocument.rootVisualElement.Contains(element));

        public void ToggleXRTips() {
            MixedRealityInterface.ShowControllerToolTips = !MixedRealityInterface.ShowControllerToolTips;
        }

        /// <summary>
        /// Cycles Uninitialized to ShowIfHasContent, then alternates between ShowIfHasContent and
        /// AlwaysHide; any other stored value throws.
        /// </summary>
        public void SwitchRenderingMode()
        {

            ActiveRenderingMode = ActiveRenderingMode switch
            {
                RenderingMode.Uninitialized => RenderingMode.ShowIfHasContent,
                RenderingMode.AlwaysHide => RenderingMode.ShowIfHasContent,
                RenderingMode.ShowIfHasContent => RenderingMode.AlwaysHide,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private static bool _panelsKeptHidden;

        private static bool PanelsKeptHidden
        {
            get => _panelsKeptHidden;
            // Panels are updated only when the value changes, but the field is stored either way.
            set
            {
                if (value != _panelsKeptHidden)
                {
                    foreach (var panel in Instance.Panels)
                    {
                        panel.KeepHidden = value;
                    }
                }

                _panelsKeptHidden = value;
            }
        }

        public bool AnchoredToUser
        {
            // True only when every panel is user-anchored, and also true when Panels is empty;
            // with mixed panels it reads false, so ToggleUserAnchoring anchors them all.
            get => Panels.TrueForAll(panel => panel.AnchoredToUser);
            set
            {
                foreach (var panel in Panels)
                {
                    panel.AnchoredToUser = value;
                }
            }
        }

        public void ToggleUserAnchoring()
        {
            AnchoredToUser = !AnchoredToUser;
        }

        /// <summary>
        /// Resets every panel first, then clears the kept-hidden state, which pushes KeepHidden =
        /// false to each panel.
        /// </summary>
        public void ResetPanelAnchorsAndTransforms()
        {
            foreach (var panel in Panels)
            {
                panel.ResetAnchorAndTransform();
            }

            if (PanelsKeptHidden)
            {
                PanelsKeptHidden = false;
            }
        }

        public void FocusSelection()
        {
            API.App.Routines.CameraActions.FocusSelection(false);
        }

        public void SelectUp() {
            UIActions.UIActionsSelection.SelectUp();
        }

        public void SwitchTransformGizmo()
        {
            API.App.Routines.TransformGizmoAPI.SwitchGizmo();
        }

        /// <summary>
        /// Anchors is filled by key, so a later Awake replaces the entries. GetComponentsInChildren
        /// is called without includeInactive, so inactive child panels are left out of Panels.
        /// </summary>
        private void Awake()
        {
            Anchors[Anchor.CameraFar] = cameraFarAnchor;
            Anchors[Anchor.CameraNear] = cameraNearAnchor;
            Anchors[Anchor.LeftHand] = leftHandAnchor;
            Anchors[Anchor.RightHand] = rightHandAnchor;
            Anchors[Anchor.World] = worldAnchor;

            Panels = gameObject.GetComponentsInChildren<MixedRealityGUIPanel>().ToList();
        }

        private void Start()
        {
            // Returns before any anchoring or event wiring, so none of the later setup happens off
            // XR.
            if (AppConfig.Platform != Platform.XR)
            {
                gameObject.SetActive(false);
                Debug.LogWarning("Disabled MixedRealityGUI game object because platform is not XR.");
                return;
            }

            // Set the anchors to the camera 
            foreach (var panelTransform in anchorToCameraAtStart)
            {
                panelTransform.SetParent(cameraFarAnchor);
            }

            // Associate each panel to its anchor based on the initial parent.
            foreach (var panel in Panels)
            {
                // Compares the panel's parent against every anchor; if several entries match, the
                // last one wins, and if none match, PanelAnchor keeps its previous value.
                foreach (KeyValuePair<Anchor, Transform> anchor in Anchors)
                {
                    if (panel.transform.parent == anchor.Value)
                    {
                        panel.PanelAnchor = anchor.Key;
                    }
                }

                if (panel.anchorToCameraButton != null)
                {
                    // Each lambda captures that iteration's panel, so a button re-anchors only its
                    // own panel.
                    panel.anchorToCameraButton.OnClick.AddListener(() => panel.PanelAnchor = Anchor.CameraFar);
                }

                if (panel.anchorToHandButton != null)
                {
                    panel.anchorToHandButton.OnClick.AddListener(() => panel.PanelAnchor = Anchor.LeftHand);
                }

                if (panel.anchorToWorldButton != null)
                {
                    panel.anchorToWorldButton.OnClick.AddListener(() => panel.PanelAnchor = Anchor.World);
                }

                if (panel.anchorToggle != null)
                {
                    panel.anchorToggle.OnClick.AddListener(() => panel.ToggleAnchor());
                }

                // UserAnchorLocal follows the user anchor; a panel already on that anchor copies
                // its local transform there so its placement is kept, and any other panel gets a
                // reset local transform.
                panel.UserAnchorLocal.transform.SetParent(Anchors[userAnchor]);
                if (panel.PanelAnchor == userAnchor)
                {
                    var panelTransform = panel.transform;
                    GameObjectsUtilities.CopyLocalTransform(in panelTransform, panel.UserAnchorLocal.transform);
                }
                else
                {
                    GameObjectsUtilities.ResetLocalTransform(panel.UserAnchorLocal.transform);
                }
            }

            Modules.Guides.GuidesInterface.GuideStepActivatedEvent.AddListener(OnGuideStepActivated);
            Modules.Guides.GuidesInterface.GuideEndedEvent.AddListener(OnGuideEnded);

            // Only one dropdown stays open: a newly opened one closes the previous one without a
            // transition before it is recorded.
            DropdownPanel.DropdownPanelOpenedEvent.AddListener(dropdownPanelElement =>
            {
                if (_openedDropdownPanel != null)
                {
                    WelveNixVisualElement.CloseWithoutTransition(_openedDropdownPanel, true, 0);
                }

                _openedDropdownPanel = dropdownPanelElement;

                if (dropdownPanelElement.name.Equals(Modules.Guides.GuidesInterface.GuideSectionDropdownPanelName))
                {
                    // The guide section dropdown is parented to whichever panel contains the guide
                    // bar, or to null if none does.
                    dropdownPanel.ParentPanel = Panel(Modules.Guides.GuidesInterface.GuideBarElement);
                }

            });
        }

        private void OnGuideStepActivated()
        {
            Modules.Indicators.IndicatorsInterface.GuideIndicatorTarget = guideFloatingPanel.CommonGUIMeshRenderer;
            
            // Called without awaiting, so the reparenting finishes later while this handler
            // returns at once.
            ReparentGuideFloatingPanel();
        }

        private async Task ReparentGuideFloatingPanel()
        {
            // Yields first, so the target lookup runs in a later continuation rather than inside
            // the step-activated callback.
            await Task.Yield();

            var targetPanel = Panel(Modules.Guides.GuidesInterface.FloatingPanelTarget);
            // A visible containing panel hosts the floating panel; otherwise the floating panel is
            // detached, anchored near the camera and centred.
            if (targetPanel != null && !targetPanel.Hidden)
            {
                guideFloatingPanel.ParentPanel = targetPanel;
                guideFloatingPanel.ResetContentTransform();
            }
            else
            {
                guideFloatingPanel.ParentPanel = null;
                guideFloatingPanel.PanelAnchor = Anchor.CameraNear;
                guideFloatingPanel.ShiftContentToCenter();
            }
        }

        private static void OnGuideEnded()
        {
            Modules.Indicators.IndicatorsInterface.GuideIndicatorTarget = null;
        }

        private void Update()
        {
            // Update the global Mixed Reality UI pointing states
            {
                // Each loop stops at its first match, so these flags mean "any panel" and "any
                // panel under the primary pointer".
                pointingAtAPanel = false;
                foreach (var panel in from panel in Panels where panel.worldUIToolkit.pointingAtThisPanel select panel)
                {
                    pointingAtAPanel = true;
                    break;
                }
                primaryPointerPointingAtAPanel = false;
                foreach (var panel in from panel in Panels where panel.worldUIToolkit.primaryPointerPointingAtThisPanel select panel)
                {
                    primaryPointerPointingAtAPanel = true;
                    break;
                }

                // Only the primary-pointer flag is published to the shared pointing state.
                UserPointingAtGUI.PrimaryPointerMixedRealityUI = primaryPointerPointingAtAPanel;
            }

            // Check that settings have been properly applied.
            if (!GlobalSettingsState.EverApplied)
            {
                return;
            }

            // Handle overlay mode
            if (MixedRealitySettings.AllowGUIOverlayMode.Value)
            {
                // Reset every frame and set again below. Pointed panels become overlays, and every
                // other panel goes back to the shared rendering mode.
                OtherVolatileState.AnyMixedRealityGUIPanelIsInOverlayMode = false;

                if (autoOverlayPointedPanels)
                {
                    foreach (var panel in Panels)
                    {
                        if (panel.worldUIToolkit.pointingAtThisPanel)
                        {
                            panel.ActiveRenderingMode = RenderingMode.ShowAsOverlay;
                            OtherVolatileState.AnyMixedRealityGUIPanelIsInOverlayMode = true;
                        }
                        else
                        {
                            panel.ActiveRenderingMode = ActiveRenderingMode;
                        }
                    }
                }
            }

            // Raises the flag if at least one panel's layer is an overlay; when none is, it keeps
            // whatever value was set above.
            foreach (var panel in from panel in Panels where panel.LayerIsOverlay select panel)
            {
                OtherVolatileState.AnyMixedRealityGUIPanelIsInOverlayMode = panel.LayerIsOverlay;
                break;
            }
        }

        /// <summary>
        /// Static, so the open dropdown is shared across instances and read by the dropdown-opened
        /// listener.
        /// </summary>
        private static DropdownPanel _openedDropdownPanel;
    }
}
