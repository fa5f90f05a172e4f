// Stand-in for Runtime Level Design's RLD.RTObjectSelection: the list of selected objects, set and
// cleared by the API, and its hotkey flags kept as set.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RLD
{
    public class ObjectSelectionHotkeys
    {
        public Hotkeys FocusCameraOnSelection = new Hotkeys();
        public Hotkeys DeleteSelected = new Hotkeys();
    }

    public class ObjectSelectionRotationHotkeys
    {
        public Hotkeys RotateAroundX = new Hotkeys();
        public Hotkeys RotateAroundY = new Hotkeys();
        public Hotkeys RotateAroundZ = new Hotkeys();
    }

    public class ObjectGrabHotkeys
    {
        public Hotkeys ToggleGrab = new Hotkeys();
    }

    public class RTObjectSelection : MonoSingleton<RTObjectSelection>
    {
        readonly List<GameObject> _selected = new List<GameObject>();

        public ObjectSelectionHotkeys Hotkeys { get; } = new ObjectSelectionHotkeys();
        public ObjectSelectionRotationHotkeys RotationHotkeys { get; } = new ObjectSelectionRotationHotkeys();
        public ObjectGrabHotkeys GrabHotkeys { get; } = new ObjectGrabHotkeys();

        public IReadOnlyList<GameObject> SelectedObjects => _selected;

        public int UpdateCount { get; private set; }

        /// <summary>The API may not change the selection while a gizmo is being dragged.</summary>
        public bool CanBeModifiedByAPI()
        {
            RTGizmosEngine engine = RTGizmosEngine.Get;
            return engine == null || engine.DraggedGizmo == null;
        }

        public void SetSelectedObjects(List<GameObject> objects, bool allowUndoRedo)
        {
            _selected.Clear();
            if (objects != null)
                _selected.AddRange(objects.Where(o => o != null).Distinct());
        }

        public void ClearSelection(bool allowUndoRedo)
        {
            _selected.Clear();
        }

        public void Update_SystemCall() => UpdateCount++;
    }
}
