/*
 * Draws freehand polylines into the last selected sketch block by following a controller-mounted
 * pen, and keeps a simple undo/redo stack over the created polyline objects.
 * StartSketchingPolyline creates a polyline and turns drawing on. Each Update moves the pen to the
 * tracked point source and, while drawing, appends control points that pass a distance filter.
 * StopSketchingPolyline turns drawing off and uploads polylines with more than five vertices.
 * Start must run before any sketch, undo or redo, since it creates the lists and the holder object
 * for undone items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.Core;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using Plugins.elleLin.API;
using UnityEngine;

namespace MelveNex.UI.ControllerBehaviours
{
	public class SketchAtPointer : MonoBehaviour
	{
		/// <summary>
		/// Copied into Sketching.ControllerPointSourceOffset every frame, so inspector edits take
		/// effect while running.
		/// </summary>
		public Vector3 offsetFromController = new(x: 0.006f, y: 0.05f, z: 0.025f);

		/// <summary>
		/// Minimum world-space step from the last kept point before a new point is appended; see
		/// the filter in Update.
		/// </summary>
		public float polylineResolution         = 0.001f;
		/// <summary>
		/// Maximum world-space step accepted as a new point; larger jumps are dropped rather than
		/// joined to the stroke.
		/// </summary>
		public float polylineMaxDistanceBetweenPoints = 1f;

		private static SketchAtPointer _instance;

		private AnnotationSketchBlock _sketch;
		private SketchPolyline        _sketchPolyline;

		private bool    _drawing;
		private Vector3 _worldPositionForNewPoint;
		private Vector3 _worldPositionOfLastPoint;
		/// <summary>
		/// _worldPositionOfLastPoint changes only when a point is actually appended, so the filter
		/// in Update always measures from the last kept point, not the last frame.
		/// </summary>
		private Vector3 _sketchPositionForNewPoint;

		private CancellationTokenSource _cancellationToken;

		private List<GameObject> _undoableSketchItems;

		/// <summary>
		/// Undone items and their former parents form parallel stacks: the same index refers to one
		/// item, so both are pushed and popped together.
		/// </summary>
		private List<GameObject> _undoneSketchItems;
		private GameObject       _undoneSketchItemsParent;
		private List<GameObject> _originalParentsOfUndoneSketchItems;

		public static SketchAtPointer Instance
		{
			get
			{
				if ( _instance == null ) _instance = SingletonComponents.FindInstance<SketchAtPointer>();

				return _instance;
			}
		}


		public void ToggleActive()
		{
			gameObject.SetActive( !gameObject.activeSelf );
		}

		public void StartSketchingPolyline()
		{
			if ( !gameObject.activeSelf ) return; // this should never happen, because ControlModeBarComponent's SketchButton shouldn't fire when this GameObject is inactive

			//store a reference to the sketch
			if ( UserPointingAtGUI.MixedRealityUITK ) return;
			// The block is captured once per stroke and reused by every Update and by the upload,
			// so changing the selection mid-stroke does not redirect the stroke.
			_sketch = GlobalSelector.LastSelectedSketchBlock;

			//create the polyline
			var sketchBlockObjectId = System.Guid.NewGuid()
				.ToString();
			_sketchPolyline = Sketching.CreatePolyline( _sketch, sketchBlockObjectId );

			_drawing = true;


			{ //undo-redo stuff
				// Each new stroke's game object becomes the newest undo entry.
				_undoableSketchItems.Add( _sketchPolyline.Polyline.Component.gameObject );
			}

			Debug.Log( "Started sketching polyline." );
		}

		public void StopSketchingPolyline()
		{
			// The flag is cleared before the active and null checks, so a stroke always ends even
			// when the object was deactivated or no polyline exists.
			if ( !_drawing ) return;
			_drawing = false;

			if ( !gameObject.activeSelf )
			{
				return;
			}

			if ( _sketchPolyline == null )
			{
				return;
			}

			//push the polyline to Azure
			if ( !_drawing && _sketchPolyline.Polyline.Vertex.Length > 5 ) Sketching.PushPolylineToAzure( _sketch, _sketchPolyline.Polyline );

			Debug.Log( "Stopped sketching polyline." );
		}


		public void Undo()
		{
			if ( _drawing )
			{
				Debug.LogError( "Cannot undo while sketching." );
				return;
			}

			UndoLastSketchItem();
		}

		public void Redo()
		{
			if ( _drawing )
			{
				Debug.LogError( "Cannot redo while sketching." );
				return;
			}

			Debug.Log( "Redoing last undone sketch item." );
			RedoLastUndoneSketchItem();
		}

		private void UndoLastSketchItem()
		{
			Debug.Log( "Undoing last sketch item." );

			if ( _undoableSketchItems.Count == 0 ) return;

			var undoableSketchItemToUndo = _undoableSketchItems.Last();
			// The parent is recorded before reparenting so redo can return the item to the same
			// place in the hierarchy.
			_originalParentsOfUndoneSketchItems.Add( undoableSketchItemToUndo.transform.parent.gameObject );
			// Moving the item under the holder object and deactivating it hides it without
			// destroying it, which is what lets redo restore it.
			undoableSketchItemToUndo.transform.SetParent( _undoneSketchItemsParent.transform );

			_undoneSketchItems.Add( undoableSketchItemToUndo );
			_undoableSketchItems.Remove( undoableSketchItemToUndo );

			undoableSketchItemToUndo.SetActive( false );
		}

		private void RedoLastUndoneSketchItem()
		{
			Debug.Log( "Redoing last undone sketch item." );

			if ( _undoneSketchItems.Count == 0 ) return;

			var undoneSketchItemToRedo = _undoneSketchItems.Last();
			_undoneSketchItems.Remove( undoneSketchItemToRedo );

			// The last recorded parent belongs to the item just popped, because UndoLastSketchItem
			// pushes onto both stacks together.
			var       originalParentOfUndoneSketchItemToRedo = _originalParentsOfUndoneSketchItems.Last();
			_originalParentsOfUndoneSketchItems.RemoveAt( _originalParentsOfUndoneSketchItems.Count - 1 );
			undoneSketchItemToRedo.transform.SetParent( originalParentOfUndoneSketchItemToRedo.transform );

			_undoableSketchItems.Add( undoneSketchItemToRedo );

			undoneSketchItemToRedo.SetActive( true );
		}

		private void Start()
		{
			_drawing = false;

			_undoneSketchItemsParent = new GameObject( "MelveNex Sketching: Undone sketch items parent" );

			_undoableSketchItems = new List<GameObject>();
			_undoneSketchItems   = new List<GameObject>();

			_originalParentsOfUndoneSketchItems = new List<GameObject>();
		}

		private void Update()
		{
			// While the user points at the UI the pen is hidden and no points are added; drawing
			// resumes when pointing ends.
			Sketching.PenGameObject.SetActive( !UserPointingAtGUI.MixedRealityUITK );
			if ( UserPointingAtGUI.MixedRealityUITK ) return;

			// if controller is tracking, move the pen to it
			Sketching.ControllerPointSourceOffset = offsetFromController;
			_worldPositionForNewPoint              = Sketching.GetWorldPositionOfPointSource();
			// On an untracked frame the pen stays where it was and no point is added.
			if ( !TrackingAPI.IsPositionValid( _worldPositionForNewPoint ) ) return;
			Sketching.PenGameObject.transform.position = _worldPositionForNewPoint;

			if ( _drawing )
			{
				_sketchPositionForNewPoint = Sketching.WorldToSketchPosition( _worldPositionForNewPoint, _sketch );

				//first point is added to polyline no matter what
				if ( _sketchPolyline.Polyline.ControlPoints.Count == 0 )
				{
					// Unlike later points, the first is appended with false as the last argument,
					// and it seeds _worldPositionOfLastPoint for the filter below.
					Sketching.AppendControlPointToPolyline( _sketchPositionForNewPoint, _sketchPolyline, false );
					_worldPositionOfLastPoint = _worldPositionForNewPoint;
					return;
				}

				//new points added only if within resolution of last and maximum gap distance
				var worldDistanceToLastPoint = _worldPositionForNewPoint - _worldPositionOfLastPoint;
				// With resolution 0.001 and max 1: a 0.0005 step is skipped but accumulates
				// against the kept point, 0.3 is appended, and 1.5 is discarded without moving the
				// reference point.
				if ( polylineResolution   <= worldDistanceToLastPoint.magnitude & worldDistanceToLastPoint.magnitude <= polylineMaxDistanceBetweenPoints )
				{
					Sketching.AppendControlPointToPolyline( _sketchPositionForNewPoint, _sketchPolyline );
					_worldPositionOfLastPoint = _worldPositionForNewPoint;
				}
			}
		}
	}
}
