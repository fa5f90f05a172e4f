// Stand-in for Runtime Level Design's gizmos (RLD.Gizmo, MoveGizmo, ObjectTransformGizmo,
// GizmoSpace) and RTObjectSelectionGizmos: the selection gizmos by id (1 move, 2 rotate, 3 scale,
// 4 box scale, 5 universal, 6 extrude), the work gizmo, visibility, transform space and hotkey
// flags kept as set. A drag is begun and ended through Gizmo.BeginDrag/EndDrag, which raise the
// drag events and mark the dragged gizmo in RTGizmosEngine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RLD
{
    /// <summary>
    /// Six gizmos are built on the first read of the Gizmos property, and only id 1 gets a
    /// MoveGizmo; every lookup goes through that property, so the gizmos exist before any call
    /// needs them. SetWorkGizmo ignores ids outside 1 to 6. TargetObjects changes only when
    /// OnTargetObjectGroupUpdated refills it from RTObjectSelection.Get, leaving out null objects.
    /// EndDrag clears DraggedGizmo only when it still names this gizmo.
    /// </summary>
    public enum GizmoSpace
    {
        Global,
        Local
    }

    public delegate void GizmoDragHandler(Gizmo gizmo, int handleId);

    public class MoveGizmo
    {
        public bool Use2DModeEnableProgrammatically { get; set; }
    }

    public static class ObjectTransformGizmo
    {
        /// <summary>Asked by the gizmos whether the app's user is already manipulating an object.</summary>
        public static Func<bool> WelveNixIsManipulating;
    }

    public class Gizmo
    {
        public event GizmoDragHandler PreDragBegin;
        public event GizmoDragHandler PostDragEnd;

        public int Id { get; }
        public MoveGizmo MoveGizmo { get; }
        public bool IsDragged { get; private set; }

        public Gizmo(int id, bool isMoveGizmo)
        {
            Id = id;
            MoveGizmo = isMoveGizmo ? new MoveGizmo() : null;
        }

        public void BeginDrag(int handleId)
        {
            PreDragBegin?.Invoke(this, handleId);
            IsDragged = true;
            if (RTGizmosEngine.Get != null)
                RTGizmosEngine.Get.DraggedGizmo = this;
        }

        public void EndDrag(int handleId)
        {
            IsDragged = false;
            if (RTGizmosEngine.Get != null && RTGizmosEngine.Get.DraggedGizmo == this)
                RTGizmosEngine.Get.DraggedGizmo = null;
            PostDragEnd?.Invoke(this, handleId);
        }
    }

    public class Hotkeys
    {
        public bool IsEnabled = true;
        public bool LAlt;
        public bool LCtrl;
        public bool LShift;
    }

    public class ObjectSelectionGizmosHotkeys
    {
        public Hotkeys ActivateMoveGizmo = new Hotkeys();
        public Hotkeys ActivateRotationGizmo = new Hotkeys();
        public Hotkeys ActivateScaleGizmo = new Hotkeys();
        public Hotkeys ActivateBoxScaleGizmo = new Hotkeys();
        public Hotkeys ActivateUniversalGizmo = new Hotkeys();
        public Hotkeys ActivateExtrudeGizmo = new Hotkeys();
        public Hotkeys ToggleTransformSpace = new Hotkeys();
    }

    public class MoveGizmoHotkeys
    {
        public Hotkeys Enable2DMode = new Hotkeys();
    }

    public class RTObjectSelectionGizmos : MonoSingleton<RTObjectSelectionGizmos>
    {
        readonly Dictionary<int, Gizmo> _gizmos = new Dictionary<int, Gizmo>();
        int _workGizmoId = 1;

        public ObjectSelectionGizmosHotkeys Hotkeys { get; } = new ObjectSelectionGizmosHotkeys();
        public MoveGizmoHotkeys MoveGizmoHotkeys { get; } = new MoveGizmoHotkeys();

        public bool AreGizmosVisible { get; private set; }
        public GizmoSpace TransformSpace { get; private set; } = GizmoSpace.Global;

        /// <summary>The objects the gizmos act on, taken from the object selection.</summary>
        public List<GameObject> TargetObjects { get; } = new List<GameObject>();

        public int UpdateCount { get; private set; }

        Dictionary<int, Gizmo> Gizmos
        {
            get
            {
                if (_gizmos.Count == 0)
                    for (int id = 1; id <= 6; id++)
                        _gizmos[id] = new Gizmo(id, id == 1);
                return _gizmos;
            }
        }

        public Gizmo WorkGizmo => Gizmos.TryGetValue(_workGizmoId, out Gizmo gizmo) ? gizmo : null;

        public List<Gizmo> GetAllGizmos() => Gizmos.Values.ToList();

        public Gizmo GetGizmoById(int id) => Gizmos.TryGetValue(id, out Gizmo gizmo) ? gizmo : null;

        public int GetGizmoId(Gizmo gizmo) => gizmo != null && Gizmos.ContainsKey(gizmo.Id) ? gizmo.Id : -1;

        public void SetWorkGizmo(int id)
        {
            if (Gizmos.ContainsKey(id))
                _workGizmoId = id;
        }

        public void SetGizmosVisisble(bool visible)
        {
            AreGizmosVisible = visible;
        }

        public void SetTransformSpace(GizmoSpace space)
        {
            TransformSpace = space;
        }

        public void OnTargetObjectGroupUpdated()
        {
            TargetObjects.Clear();
            RTObjectSelection selection = RTObjectSelection.Get;
            if (selection != null)
                TargetObjects.AddRange(selection.SelectedObjects.Where(o => o != null));
        }

        public void Update_SystemCall() => UpdateCount++;
    }
}
