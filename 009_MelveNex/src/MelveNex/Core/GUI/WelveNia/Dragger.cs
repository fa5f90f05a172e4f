/*
 * Makes a UI Toolkit element draggable by registering pointer callbacks on a handle element; these
 * move a target element, or the handle itself when no target is given, through style.translate. A
 * press captures the pointer and records where the target and the pointer started. Each move adds
 * the pointer delta to that start, optionally projecting the result onto a ring, and a release
 * frees the capture. The callbacks share the dragging flag, the start positions and the capturing
 * handler.
 */
using System;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UIElements;

namespace MelveNex.Core.GUI.WelveNia
{
    /// <summary>
    /// Allows dragging a visual element. Cannot be unregistered yet.
    /// </summary>
    public class Dragger
    {
        internal bool m_IsDragging;
        private Vector2 targetStartPosition;

        private Vector3 pointerStartPosition;

        private bool _snapToRing;
        private float _snappingRadius;

        /// <summary>
        /// Position to help maintain position.
        /// </summary>
        internal Translate transformPosition;

        internal float TranslateX;

        internal float TranslateY;

        private IEventHandler _eventHandler;
        
        public Dragger(WelveNixVisualElementInput draggerElement, VisualElement draggedElement = null)
        {
            RegisterDraggedElement(draggerElement, draggedElement);
        }

        [System.Obsolete("Use the other constructor. I am not 100% sure it is always possible.")]
        public Dragger()
        {
        }
        
        /// <summary>
        /// Once set, snapping stays on. Every later move places the element on a circle of this
        /// radius around the translate origin.
        /// </summary>
        public void SetSnappingRing(float radius)
        {
            _snapToRing = true;
            _snappingRadius = radius;
        }

        public void RegisterDraggedElement(VisualElement draggerElement, VisualElement draggedElement = null)
        {
            draggedElement ??= draggerElement;
            // Pointer Down - Set the position and target and capture
            draggerElement.RegisterCallback<PointerDownEvent>((e) =>
            {
                // The first press target is kept and reused for every later capture and release.
                _eventHandler ??= e.target;
                _eventHandler.CapturePointer(e.pointerId);
                m_IsDragging = true;
            });
            // Both pointer-down callbacks run on each press, so capturing and recording the start
            // positions happen together.
            draggerElement.RegisterCallback<PointerDownEvent>((e) =>
            {
                targetStartPosition = draggedElement.transform.position;
                pointerStartPosition = e.position;
            });
            // Pointer Move
            draggerElement.RegisterCallback<PointerMoveEvent>(evt =>
            {
                if (!m_IsDragging)
                    return;

                // For example, a start translate of (10,20), a press at (100,100) and a pointer
                // now at (130,90) give a delta of (30,-10) and a translate of (40,10).
                var pointerDelta = (Vector3)evt.position - pointerStartPosition;

                TranslateX = targetStartPosition.x + pointerDelta.x;
                TranslateY = targetStartPosition.y + pointerDelta.y;

                if (_snapToRing)
                {
                    float r = _snappingRadius;
                    // The angle keeps the direction while the radius replaces the distance. With a
                    // radius of 10, a raw translate of (3,4) becomes (6,8).
                    var angle = Mathf.Atan2(TranslateY, TranslateX);
                    TranslateX = Mathf.Cos(angle) * r;
                    TranslateY = Mathf.Sin(angle) * r;
                }

                // If either value is NaN, the previous translate is kept instead of being written
                // to the style.
                if (float.IsNaN(TranslateX) || float.IsNaN(TranslateY))
                    return;

                transformPosition = new Translate(new Length(TranslateX), new Length(TranslateY), 0);
                draggedElement.style.translate = transformPosition;
            }, TrickleDown.TrickleDown);
            // Pointer Up - Release and delete the dragging position

            //oh wow. This FORCES the releasing of the pointer and capture!
            draggerElement.RegisterCallback<PointerUpEvent>(evt =>
            {
                if (!m_IsDragging && _eventHandler == null)
                    return;
                m_IsDragging = false;
                _eventHandler.ReleasePointer(evt.pointerId);
            });
        }
    }
}
