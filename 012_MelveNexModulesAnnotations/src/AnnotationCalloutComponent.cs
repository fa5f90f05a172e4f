/*
 * Draws a callout every frame from its block. It shows or hides the point, label and line, moves
 * them onto the anchor objects SpawnCallout placed, and sizes the label backplate to the text. It
 * scales the label collider with camera distance within fixed bounds, turns it toward the camera,
 * and stretches the line from the top of the point to the bottom of the label. Start must fill the
 * camera and collider fields before Update uses them.
 */
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.PrimalRoutines;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelveNex.Modules.Annotations
{
    public class AnnotationCalloutComponent : MonoBehaviour
    {
        public AnnotationCalloutBlock Callout;
        
        [FormerlySerializedAs("point")] public GameObject activeShapeAtTheBase;
        public GameObject label;
        public GameObject labelCollider;
        public GameObject labelBackplate;
        public GameObject labelPos;
        public GameObject pointPos;
        public LineRenderer lineRenderer;
        public TextMeshPro labelTextMeshProComponent;

        public bool scaleWithCameraDistance = true;
        public float scaleFactorOverCameraDistanceBeforeMinMax = 1.5f;
        public float minScaleFactor = 0.1f;
        public float maxScaleFactor = 10f;
        public bool lookAtCamera = true;
        public float backplateScaleFactor = 0.005f;

        /// <summary>
        /// This buffer is reused every frame, and both entries are overwritten before each
        /// SetPositions call.
        /// </summary>
        private readonly Vector3[] _lineRendererPositions = { Vector3.zero, Vector3.one };

        private Camera _camera;
        private Transform _labelColliderTransform;
        private float _cameraDistance;
        private float _scaleFactor;
        private Vector3 _startScale;

        /// <summary>
        /// Positions stored relative to the space are turned into world positions through the
        /// space's transform.
        /// </summary>
        public void ReadFromMelveNexAnnotationCalloutBlock()
        {
            var space = Callout.Annotation.Space.GameObject.transform;
            activeShapeAtTheBase.transform.position = space.TransformPoint(Callout.ProjectRelativePointPosition);
            label.transform.position = space.TransformPoint(Callout.ProjectRelativeLabelPosition);
        }

        private void Render(bool render)
        {
            activeShapeAtTheBase.gameObject.SetActive(render);
            label.gameObject.SetActive(render);
            lineRenderer.enabled = render;
            activeShapeAtTheBase.gameObject.transform.position = pointPos.transform.position;
            activeShapeAtTheBase.gameObject.transform.rotation = pointPos.transform.rotation;
            label.gameObject.transform.position = labelPos.transform.position;
            label.gameObject.transform.rotation = labelPos.transform.rotation;
        }

        private void Start()
        {
            _camera = Camera.main;
            _labelColliderTransform = labelCollider.transform;
            // The base scale is fixed at Start, so later changes to backplateScaleFactor affect
            // the backplate width but not the collider scale.
            _startScale = Vector3.zero + new Vector3(backplateScaleFactor, backplateScaleFactor, backplateScaleFactor);
        }
        
        private void Update()
        {
            if (Callout == null)
            {
                return;
            }

            // Render runs before the visibility check, so anchor poses are copied even while the
            // callout is hidden.
            Render(Callout.Render);
            if (!Callout.Render) return;

            // This overwrites the inspector value every frame from the block's label size, so the
            // serialized value has no effect while Callout is set.
            scaleFactorOverCameraDistanceBeforeMinMax = Callout.LabelSize + 2f;

            labelTextMeshProComponent.text = Callout.Name;
            var textLength = labelTextMeshProComponent.text.Length;
            var scale = labelBackplate.transform.localScale;
            // The backplate width grows with character count, so 10 characters at font size 4 give
            // 0.005 × 10 × 4 = 0.2.
            labelBackplate.transform.localScale = new Vector3(backplateScaleFactor * textLength * labelTextMeshProComponent.fontSize, scale.y, scale.z);

            if (scaleWithCameraDistance)
            {
                _cameraDistance = (_labelColliderTransform.position - _camera.transform.position).magnitude;
                // With LabelSize 1 at distance 2, the factor is 3 × 2 = 6, inside [0.1, 10],
                // giving a global scale of 6 × 0.005 = 0.03 on each axis.
                _scaleFactor = Mathf.Min(Mathf.Max(scaleFactorOverCameraDistanceBeforeMinMax * _cameraDistance,
                    minScaleFactor), maxScaleFactor);

                var globalScale = _scaleFactor * _startScale;

                GameObjectsUtilities.SetLocalScaleFromGlobal(ref _labelColliderTransform, in globalScale);
            }

            if (lookAtCamera)
            {
                // Looking at the point mirrored through the label turns its forward axis directly
                // away from the camera.
                _labelColliderTransform
                    .LookAt(2 * _labelColliderTransform.position - _camera.transform.position);
            }

            // The line starts half the point's height above its centre and ends half the
            // backplate's height below the label.
            _lineRendererPositions[0] = activeShapeAtTheBase.transform.position 
                                        + new Vector3(0, 0.5f * activeShapeAtTheBase.transform.lossyScale.y, 0);
            _lineRendererPositions[1] = label.transform.position 
                                        - new Vector3(0, 0.5f * labelBackplate.transform.lossyScale.y, 0);
            lineRenderer.SetPositions(_lineRendererPositions);
        }
    }
}
