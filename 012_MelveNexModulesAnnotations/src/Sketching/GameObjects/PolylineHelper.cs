/*
 * Keeps a polyline's on-screen shape in step with its data. Assigning Polyline subscribes to the
 * polyline's control-point change event. On each change, once the polyline is spawned, the handler
 * copies thickness, points and colour into both a LineRenderer and a TubeRenderer and refreshes
 * the tube's mesh collider. The rendering mode chooses which renderer is visible, and Update
 * applies that mode each frame only while overrideRenderingMode is set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using UnityEngine;

namespace MelveNex.Modules.Annotations.Sketching.GameObjects
{
    public class PolylineHelper : MonoBehaviour
    {
        public LineRenderer lineRenderer;
        public TubeRenderer tubeRenderer;
        private Material _tubeMaterial;
        
        private SketchPolyline _polyline;
        public SketchPolyline Polyline
        {
            get => _polyline;
            set
            {
                // Assigning the same instance again is ignored, so the handler is not subscribed
                // twice.
                if (ReferenceEquals(value, _polyline)) return;
                _polyline = value;
                BindToPolyline(value);
            }
        }
        
        // Used for speeding up real life dev
        
        public bool overrideRenderingMode = false;
        [SerializeField] private PolylineRenderingMode renderingMode = PolylineRenderingMode.Mesh;
        private PolylineRenderingMode _renderingMode;
        
        public readonly List<PolylineHelper> PolylinesToErase = new();

        /// <summary>
        /// renderingMode always records the request, but the renderer objects only switch when it
        /// differs from the last applied mode, so calling this every frame does no extra work. Both
        /// renderers are turned off first, leaving nothing shown for Undefined and None.
        /// </summary>
        private PolylineRenderingMode RenderingMode
        {
            set
            {
                renderingMode = value;
                if (value == _renderingMode) return;
                
                _renderingMode = value;
                
                lineRenderer.gameObject.SetActive(false);
                tubeRenderer.gameObject.SetActive(false);

                switch (value)
                {
                    case PolylineRenderingMode.Undefined:
                    case PolylineRenderingMode.None:
                        break;
                    case PolylineRenderingMode.LineRenderer:
                        lineRenderer.gameObject.SetActive(true);
                        break;
                    case PolylineRenderingMode.Mesh:
                        tubeRenderer.gameObject.SetActive(true);
                        break;
                    case PolylineRenderingMode.OptimizedMesh:
                        throw new NotImplementedException();
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        private void BindToPolyline(SketchPolyline polyline)
        {
            polyline.ControlPoints.OnValuesChanged += () =>
            {
                // The handler does nothing until the polyline is marked spawned;
                // SketchingModule.SpawnPolyline sets the flag and then raises the event to push
                // the first values.
                if (!polyline.IsSpawned) return;
                
                SetLineRendererValuesFromPolyline(polyline);
                SetTubeRendererValuesFromPolyline(polyline);
            };
        }

        private void SetLineRendererValuesFromPolyline(SketchPolyline polyline)
        {
            lineRenderer.widthMultiplier = polyline.Thickness;
            lineRenderer.positionCount = polyline.ControlPoints.Count;
            lineRenderer.SetPositions(polyline.ControlPoints.ToArray());
            lineRenderer.material.color = polyline.Color;
        }

        private void SetTubeRendererValuesFromPolyline(SketchPolyline polyline)
        {
            // Clearing the collider's mesh, yielding, then reassigning the filter's mesh makes the
            // collider take up the rebuilt tube; the task is started without being awaited.
            async Task DisableAndEnableColliderOnChange()
            {
                // Next two lines: weird bug that forces unity to apply visual changes to mesh collider or something
                polyline.TubeMeshCollider.sharedMesh = null;
                await Task.Yield();
                polyline.TubeMeshCollider.sharedMesh = polyline.TubeMeshFilter.sharedMesh;
            }

            // The line takes a full width and the tube a radius, so a thickness of 0.1 gives a
            // width multiplier of 0.1 and a radius of 0.05.
            tubeRenderer.radius = polyline.Thickness / 2f;
            tubeRenderer.points = polyline.ControlPoints.ToArray();
            
            // Instantiate new material to avoid affecting prefab
            if (_tubeMaterial == null)
            {
                var meshRenderer = tubeRenderer.gameObject.GetComponent<MeshRenderer>();
                // Made once per helper and reused, so later colour changes touch only this copy.
                _tubeMaterial = Instantiate(meshRenderer.material);
                meshRenderer.material = _tubeMaterial;
            }
            
            _tubeMaterial.color = polyline.Color;
            
            DisableAndEnableColliderOnChange();
        }

        private void Update()
        {
            if (overrideRenderingMode) RenderingMode = renderingMode;
        }
    }
}
