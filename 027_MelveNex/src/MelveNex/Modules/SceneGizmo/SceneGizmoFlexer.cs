/*
 * Each frame, reads the explorer panel's right edge in world space and deactivates the assigned
 * gizmo renderer object whenever that edge lies right of zero, reactivating it otherwise.
 */
using System.Linq;
using MelveNex.Core.Data.GUI;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Modules.SceneGizmo
{
    public class SceneGizmoFlexer : MonoBehaviour
    {
        public GameObject sceneGizmoRenderer;

        Transform _gizmoRendererTransform;

        static VisualElement ReferenceElement => UIToolkitElementsQueries.UIToolkitElements.ExplorerPanel;
        static PanelSettings PanelSettings => UIToolkitQueries.UIDocuments.Values.First().panelSettings;

        void Awake()
        {
            _gizmoRendererTransform = GetComponentInChildren<RuntimeSceneGizmo.SceneGizmoRenderer>().transform;
        }

        void Update()
        {
            var newX = ReferenceElement.worldBound.xMax;
            // Negative edges clamp to 0, so a panel sitting off to the left counts as closed.
            newX = Mathf.Max(0, newX);

            // A NaN edge leaves the renderer's active state as it was this frame.
            if (float.IsNaN(newX)) return;

            HideWhenExplorerOpen(newX);
        }

        void HideWhenExplorerOpen(float newX)
        {
            if (newX > 0) sceneGizmoRenderer.SetActive(false);
            else sceneGizmoRenderer.SetActive(true);
        }
    }
}
