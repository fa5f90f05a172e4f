/*
 * Each frame this reads the mouse position, converts it into the panel coordinates of one
 * UIDocument, and picks the UI element under it. It records that element's name and the names of
 * up to maxAncestorsToList ancestors, then publishes through UserPointingAtGUI.UITK whether the
 * pointer is over real GUI. Awake disables the component when no document is set, and Start
 * disables it on the Mr platform. Otherwise Start caches the root element and hooks click actions
 * so that each click skips one pointer update.
 */
using System.Collections.Generic;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Data;
using UnityEngine.UIElements;
using UnityEngine;

namespace MelveNex.Modules.UIToolkitMelveNex.Components
{
    /// <summary>
    /// Helps UIToolkit work with world interactables
    /// </summary>
    public class GUIHelper : MonoBehaviour
    {
        private static GUIHelper _instance;
        /// <summary>
        /// Resolved through SingletonComponents on first access, then cached in _instance.
        /// </summary>
        public static GUIHelper Instance => _instance ??= SingletonComponents.FindInstance<GUIHelper>();

        #region [COMPONENTS]

        [SerializeField] private Vector2 pointerPositionInScreenSpace;

        [SerializeField] private Vector2 pointerPositionInPanelSpace;

        [SerializeField] internal List<string> pickedElementAncestorNames = new();
        public VisualElement pickedElement;
        public UIDocument uiDocument;
        public PanelSettings xrPanelSettings;

        /// <summary>
        /// Full-screen container names: picking one of these counts as not pointing at GUI.
        /// </summary>
        private readonly List<string> _backgroundPanels = new()
                                                          {
                                                            "panels-area", "panels", "Screen"
                                                          };

        [SerializeField] private bool mixedRealityInputSystemEnabled;
        public int maxAncestorsToList = 7;

        #endregion

        #region [INTERNAL]

        private void Awake()
        {
            if (uiDocument == null)
            {
                Debug.LogError("`GUIHelper` must reference a UI Document.");
                enabled = false;
            }
        }

        private void Start()
        {
            if (AppConfig.Platform == Platform.Mr)
            {
                Debug.LogWarning("This GUIHelper isn't used in XR because XR has multiple UI documents. Disabling.");
                enabled = false;
                return;
            }

            _rootVisualElement = uiDocument.rootVisualElement;
            // Each click action adds one skipped frame, so the next UpdatePointer call returns
            // early and keeps last frame's pick and UITK flag; several clicks queue several skips.
            MelveNexWorldInteractableActions.ClickActions += _ => _framesToSkipPointerUpdate++;
        }

        private void Update()
        {
            // Covers a null cached root as well as a root not attached to a panel; either way the
            // component disables itself instead of logging every frame.
            if (_rootVisualElement?.panel is null)
            {
                Debug.LogError("GUIHelper.uiDocument needs a rootVisualElement with a panel.");
                enabled = false;
                return;
            }

            UpdatePointer();
        }

        private VisualElement _rootVisualElement;
        private bool _pointingAtGUI;
        private bool _pointingAtGUILastFrame;
        private int _framesToSkipPointerUpdate;

        private void UpdatePointer()
        {
            if (_framesToSkipPointerUpdate > 0)
            {
                _framesToSkipPointerUpdate--;
                return;
            }

            pickedElementAncestorNames.Clear();

            // Screen.dpi is 0 when unknown, so the panel's fallbackDpi is used. Example: scale 1,
            // dpi 192, referenceDpi 96 gives a scaleFactor of 2.
            var screenDpi = Screen.dpi > 0 ? Screen.dpi : uiDocument.panelSettings.fallbackDpi;
            var scaleFactor = uiDocument.panelSettings.scale
                              * screenDpi / uiDocument.panelSettings.referenceDpi;

            pointerPositionInScreenSpace = Input.mousePosition;
            // Mouse y starts at the bottom and panel y at the top, so y is flipped before scaling.
            // Example: height 1080, mouse (400, 1000), factor 2 gives (200, 40).
            pointerPositionInPanelSpace = new Vector2(pointerPositionInScreenSpace.x, Screen.height - pointerPositionInScreenSpace.y) / scaleFactor;

            pickedElement = _rootVisualElement.panel.Pick(pointerPositionInPanelSpace);
            if (pickedElement != null)
            {
                pickedElementAncestorNames.Add(pickedElement.name);
                var temporaryParent = pickedElement;

                // The list holds the picked element plus at most maxAncestorsToList ancestors,
                // stopping early at the root.
                for (var i = 0; i < maxAncestorsToList; i++)
                {
                    temporaryParent = temporaryParent.parent;

                    if (temporaryParent == null)
                        break;

                    pickedElementAncestorNames.Add(temporaryParent.name);
                }
            }

            _pointingAtGUILastFrame = _pointingAtGUI;
            _pointingAtGUI = pickedElement != null && !_backgroundPanels.Contains(pickedElement.name);

            // ORing with last frame's value keeps the flag true for one extra frame after the
            // pointer leaves GUI.
            UserPointingAtGUI.UITK = _pointingAtGUI || _pointingAtGUILastFrame;
        }

        #endregion
    }
}
