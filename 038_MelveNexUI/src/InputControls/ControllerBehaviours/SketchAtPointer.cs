/*
 * Turns select-start and select-end input into strokes on the last selected sketch block, and
 * supports undo, redo and click-to-erase. Update runs every frame: it refreshes the target sketch,
 * places the pen at the point source, and extends or reshapes the stroke in progress. The pen mode
 * decides how a stroke grows. Polyline samples points freehand. StraightLine and Point keep a
 * trailing last point that follows the pen. Strokes are recorded for undo as soon as they are
 * created. Undo keeps each stroke's object but empties its points, and a parallel list stores
 * those points so Redo can put them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelveNex.API;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Routines;
using MelveNex.Modules.Annotations.Sketching;
using MelveNex.Modules.Annotations.Sketching.GameObjects;
using Plugins.elleLin;
using Plugins.elleLin.API;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UIElements;
using static MelveNex.API.Content.Modification.Annotations.Sketching;


namespace MelveNex.UI.InputControls.ControllerBehaviours
{
    public class SketchAtPointer : MonoBehaviour
    {
        /// <summary>
        /// Cached by Instance. It is looked up again whenever it compares equal to null, which
        /// includes after the component has been destroyed.
        /// </summary>
        private static SketchAtPointer _instance;
        /// <summary>
        /// When true, the inspector offset is pushed into the shared
        /// AnnotationSketchBlock.PenDistance each frame. When false, the field instead mirrors
        /// PenDistance.
        /// </summary>
        public bool overridePointSourceOffsetFromController;
        public float pointSourceOffsetFromController;
        /// <summary>
        /// Minimum world distance from the last accepted point before a freehand point is added.
        /// </summary>
        public float polylineResolution = 0.001f;
        /// <summary>
        /// Maximum world distance for a freehand point to be accepted. Larger jumps are dropped.
        /// </summary>
        public float polylineMaxDistanceBetweenPoints = 1;
        /// <summary>
        /// Strokes that Undo can empty. The most recent stroke is last.
        /// </summary>
        private readonly List<SketchPolyline> _undoablePolylines = new List<SketchPolyline>();
        private readonly List<SketchPolyline> _undonePolylines = new List<SketchPolyline>();
        /// <summary>
        /// Parallel to _undonePolylines: the entry at the same index holds the points that were
        /// cleared from that polyline.
        /// </summary>
        private readonly List<List<Vector3>> _undonePolylinePoints = new List<List<Vector3>>();
        private AnnotationSketchBlock _sketch;
        private SketchPolyline _polyline;
        /// <summary>
        /// Where the pen is in world space this frame. UpdateFreeHandPolyline uses it for its
        /// distance checks.
        /// </summary>
        private Vector3 _worldPositionForNewPoint;
        private Vector3 _worldPositionOfLastPoint;
        /// <summary>
        /// The pen position converted into sketch space. This is the value actually stored as a
        /// control point.
        /// </summary>
        private Vector3 _sketchPositionForNewPoint;
        private CancellationTokenSource _cancellationToken;
        private int _sketchingPointer = 0;

        public static SketchAtPointer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = SingletonComponents.FindInstance<SketchAtPointer>();
                }

                return _instance;
            }
        }


        /// <summary>
        /// True from StartNewPolyline until StopPolyline or CancelPolyline sets _polyline back to
        /// null.
        /// </summary>
        public bool PolylineInProgress => _polyline != null;

        private static PenMode ActivePenMode
        {
            // Reads the mode of the current sketch, and gives None when no sketch is known.
            get => Instance._sketch?.ActivePenMode ?? PenMode.None;
            set
            {
                if (Instance._sketch == null)
                {
                    Debug.LogError($"There is no sketch selected so the pen mode cannot be set.");
                    return;
                }

                Instance._sketch.ActivePenMode = value;
            }
        }
        
        public void ToggleActive()
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }
        
        public void GlobalInputActionSelectStart()
        {
            // Input is ignored while this object is inactive, outside Sketching mode, or while the
            // primary pointer is over mixed-reality UI.
            if (!gameObject.activeSelf ||
                ControlModes.ControlMode != ControlMode.Sketching ||
                Core.GlobalAppState.UserPointingAtGUI.PrimaryPointerMixedRealityUI)
            {
                return;
            }

            // Unknown pen modes throw. None, ViewMode and Eraser start nothing because erasing happens
            // through click actions instead.
            switch (ActivePenMode)
            {
                case PenMode.Polyline:
                    StartNewPolyline();
                    break;
                case PenMode.Point:
                    StartPointWise();
                    break;
                case PenMode.StraightLine:
                    StartStraightLine();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case PenMode.None:
                case PenMode.ViewMode:
                case PenMode.Eraser:
                    break;
            }
            
        }

        
        /// <summary>
        /// In Point mode, each select-start either adds a point to the stroke in progress or starts
        /// a new stroke. The last point always trails the pen through UpdateTemporaryPolylinePoint,
        /// so the earlier points are the fixed clicks.
        /// </summary>
        private async Task StartPointWise()
        {           
            if (PolylineInProgress)
            {
                _polyline.ControlPoints.Add(_sketchPositionForNewPoint);
            }
            else
            {
                StartNewPolyline();
                if (_polyline == null)
                    throw new Exception("Failed to create new polyline");
                // Control returns to the caller at this await. If Update runs before the method
                // resumes, UpdateTemporaryPolylinePoint sees zero points and does nothing.
                await Task.Yield();
                // Two identical points are added: the first stays where the stroke began, and the
                // second is the trailing point that follows the pen.
                _polyline.ControlPoints.Add(_sketchPositionForNewPoint);
                _polyline.ControlPoints.Add(_sketchPositionForNewPoint);
            }
        }
        
        /// <summary>
        /// A straight line is also two points: a fixed start and an end that Update moves with the
        /// pen until select-end.
        /// </summary>
        private async Task StartStraightLine()
        {
            if (PolylineInProgress)
                throw new System.InvalidOperationException("A polyline is already in progress.");
            StartNewPolyline();
            if (_polyline == null)
                throw new Exception("Failed to create new polyline");
            await Task.Yield();
            _polyline.ControlPoints.Add(_sketchPositionForNewPoint);
            _polyline.ControlPoints.Add(_sketchPositionForNewPoint);
        }

        public void GlobalInputActionSelectEnd()
        {
            if (!gameObject.activeSelf ||
                ControlModes.ControlMode != ControlMode.Sketching)
            {
                return;
            }

            // Only Polyline and StraightLine finish on select-end. Point strokes stay open across
            // clicks and end when the pointer moves onto mixed-reality UI or Undo is called.
            // ViewMode is not listed, so it reaches the default branch.
            switch (ActivePenMode)
            {
                case PenMode.Polyline:
                    StopPolyline();
                    break;
                case PenMode.StraightLine:
                    StopPolyline();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case PenMode.None:
                case PenMode.ViewMode:
                case PenMode.Point:
                case PenMode.Eraser:
                    break;
            }

        }

        /// <summary>
        /// The new stroke goes on the undo list straight away, so even a stroke that was cancelled
        /// or left empty is what Undo finds first.
        /// </summary>
        private void StartNewPolyline()
        {
            _polyline = API.Content.Modification.Annotations.Sketching.CreatePolyline(_sketch);
            _undoablePolylines.Add(_polyline);

            Debug.Log($"Started sketching polyline.");
        }
        
        /// <summary>
        /// Empties the stroke and drops it without StopPolyline's clean-up or change notification.
        /// The emptied polyline stays on the undo list.
        /// </summary>
        public void CancelPolyline()
        {
            _polyline.ControlPoints.Clear();
            _polyline = null;
        }
        
        public void StopPolyline()
        {
            if (_polyline == null)
            {
                return;
            }
            
            // Point mode drops the trailing pen-following point, so only the clicked points
            // remain.
            switch (ActivePenMode)
            {
                case PenMode.Point:
                    _polyline.ControlPoints.RemoveLast();
                    break;
                case PenMode.Polyline:
                    
                    // Freehand strokes of 9 points or fewer are kept exactly as sampled. Only
                    // longer strokes are simplified.
                    if (_polyline.ControlPoints.Count <= 9)
                    {
                        break;
                    }
                    
                    // The 0.001 tolerance is divided by the sketch's x scale because the points
                    // are in sketch space. For example, with lossyScale.x 0.5 the tolerance is
                    // 0.002 sketch units, about 0.001 world units if the scale is uniform.
                    List<Vector3> simplifiedPath = SimplifyPath(
                        _polyline.ControlPoints.ToList(),
                        0.001f / _sketch.GameObject.transform.lossyScale.x);

                    _polyline.ControlPoints.Clear();
                    
                    _polyline.ControlPoints.AddRange(simplifiedPath);
                    
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case default(PenMode):
                case PenMode.None:
                case PenMode.StraightLine:
                case PenMode.Eraser:
                    break;
            }

            // Notifies the sketch once the points are final.
            _sketch.NotifyBlockValuesChanged();

            _polyline = null;

            Debug.Log($"Stopped sketching polyline.");
        }
        
        
        private void ErasePolyline(SketchPolyline polyline)
        {
            SketchingModule.Erase(polyline);
            _sketch.NotifyBlockValuesChanged();
        }

        private void SetupEraser()
        {
            // Subscribed once, from Start. It only acts when the current sketch is selected and in
            // Eraser mode, and only on a polyline that belongs to that same sketch.
            MelveNexWorldInteractableActions.ClickActions += worldInteractable =>
            {
                if (!Core.GlobalAppState.GlobalSelector.IsSelected(_sketch) || _sketch.ActivePenMode != PenMode.Eraser)
                {
                    return;
                }

                // The clicked interactable is expected to sit under an object carrying a
                // PolylineHelper. Any other click leaves polyline null, and the handler returns.
                var polyline =
                    worldInteractable.transform.parent
                        .GetComponent<PolylineHelper>()?.Polyline;

                if (polyline == null || polyline.Sketch != _sketch)
                {
                    return;
                }
                    
                ErasePolyline(polyline);
            };
        }
        

        public void Undo()
        {
            // A stroke in progress is finished first, so Undo removes that stroke rather than the
            // one before it.
            if (PolylineInProgress)
            {
                StopPolyline();
            }

            try
            {
                Debug.Log("Undoing last pen stroke.");

                var lastPolyline = _undoablePolylines.LastOrDefault();
                if (lastPolyline == null)
                {
                    return;
                }
                // The points are copied before Clear, because Redo needs them after the polyline
                // itself has been emptied.
                var points = new List<Vector3>();
                points.AddRange(lastPolyline.ControlPoints.ToArray());
                _undonePolylinePoints.Add(points);

                lastPolyline.ControlPoints.Clear();

                _undonePolylines.Add(lastPolyline);
                _undoablePolylines.Remove(lastPolyline);

                _sketch.NotifyBlockValuesChanged();
            }
            catch (MissingReferenceException exc)
            {
                Debug.LogException(exc);
                // Drops the newest undo entry after the exception, so the next Undo moves on to
                // the stroke before it.
                _undoablePolylines.Remove(_undoablePolylines.Last());
            }
        }

        public void Redo()
        {
            if (PolylineInProgress)
            {
                Debug.LogError($"Cannot redo while a polyline is in progress.");
                return;
            }

            Debug.Log($"Redoing last undone pen stroke.");
            try
            {
                var lastPolyline = _undonePolylines.LastOrDefault();
                if (lastPolyline == null)
                {
                    return;
                }
                
                // Relies on the two undone lists staying the same length. The last points entry
                // belongs to the last undone polyline.
                var points = _undonePolylinePoints.Last();
                lastPolyline.ControlPoints.AddRange(points);

                _undonePolylines.Remove(lastPolyline);
                _undonePolylinePoints.Remove(points);
                _undoablePolylines.Add(lastPolyline);

                _sketch.NotifyBlockValuesChanged();
            }
            catch (MissingReferenceException exc)
            {
                Debug.LogException(exc);
                // Removes the last entry from both undone lists together, so the lists stay
                // paired.
                _undonePolylines.Remove(_undonePolylines.Last());
                _undonePolylinePoints.Remove(_undonePolylinePoints.Last());
            }
        }
        
        private void Start()
        {
            SetupEraser();
        }

        private GameObject PenGameObject => SketchPenHelper.Instance.gameObject;

        private void Update()
        {
            // The target sketch is taken again every frame. A stroke therefore lands in whichever
            // sketch block was last selected.
            _sketch = Core.GlobalAppState.GlobalSelector.LastSelectedSketchBlock;
            
            // The pen object is visible only while that sketch is selected and its pen mode is not
            // None.
            PenGameObject.SetActive(
                _sketch != null &&
                Core.GlobalAppState.GlobalSelector.IsSelected(_sketch) &&
                ActivePenMode != PenMode.None);

            if (!Core.GlobalAppState.GlobalSelector.IsSelected(_sketch))
            {
                return;
            }

            // Moving onto mixed-reality UI ends the stroke in progress. Point and Polyline strokes
            // are kept, and a StraightLine is discarded. ViewMode is not listed here, so it
            // reaches the default branch.
            if (Core.GlobalAppState.UserPointingAtGUI.PrimaryPointerMixedRealityUI)
            {
                if (PolylineInProgress)
                {
                    switch (ActivePenMode)
                    {
                        case PenMode.None:
                        case PenMode.Eraser:
                            break;
                        case PenMode.Point:
                        case PenMode.Polyline:
                            StopPolyline();
                            break;
                        case PenMode.StraightLine:
                            CancelPolyline();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return;
            }
            if (ControlModes.ControlMode != ControlMode.Sketching)
            {
                return;
            }

            if (overridePointSourceOffsetFromController)
            {
                AnnotationSketchBlock.PenDistance = pointSourceOffsetFromController;
            }
            else
            {
                pointSourceOffsetFromController = AnnotationSketchBlock.PenDistance;
            }

            _worldPositionForNewPoint = API.Content.Modification.Annotations.Sketching.GetWorldPositionOfPointSource();
            // Skips the frame when the tracking API reports that the point source position is
            // invalid.
            if (!TrackingAPI.IsPositionValid(_worldPositionForNewPoint))
            {
                return;
            }
            
            API.Content.Modification.Annotations.Sketching.PenGameObject.transform.position = _worldPositionForNewPoint;

            if (!PolylineInProgress)
            {
                return;
            }
            
            _sketchPositionForNewPoint = 
                WorldToSketchPosition(_worldPositionForNewPoint, _sketch);

            // The pen is still positioned in every mode. From here on, only a stroke in progress
            // is changed.
            switch (ActivePenMode)
            {
                case PenMode.Polyline:
                    UpdateFreeHandPolyline();
                    break;
                case PenMode.Point:
                case PenMode.StraightLine:
                    UpdateTemporaryPolylinePoint();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case PenMode.None:
                case PenMode.Eraser:
                    break;
            }
        }
        
        private void UpdateFreeHandPolyline()
        {
            // The first freehand point is always taken, and it becomes the reference for the
            // distance checks.
            if (_polyline.ControlPoints.Count == 0)
            {
                _polyline.ControlPoints.Add(_sketchPositionForNewPoint);
                _worldPositionOfLastPoint = _worldPositionForNewPoint;
                return;
            }

            var distance = _worldPositionForNewPoint - _worldPositionOfLastPoint;

            // Both bounds must hold. With resolution 0.001 and max 1, a move of 0.0005 is skipped
            // and adds up over later frames until it reaches 0.001. A jump of 1.5 is rejected, and
            // the reference point stays where it was.
            if (polylineResolution <= distance.magnitude & distance.magnitude <= polylineMaxDistanceBetweenPoints)
            {
                _polyline.ControlPoints.Add(_sketchPositionForNewPoint);
                _worldPositionOfLastPoint = _worldPositionForNewPoint;
            }
        }
        
        private void UpdateTemporaryPolylinePoint()
        {
            // Nothing is moved until the deferred points from StartPointWise or StartStraightLine
            // have been added.
            if (_polyline.ControlPoints.Count == 0)
            {
                return;
            }
            
            _polyline.ControlPoints.ModifyLast(_sketchPositionForNewPoint);
        }
    }
}
