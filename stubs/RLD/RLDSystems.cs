// Stand-in for Runtime Level Design's scene systems (RLD.RLDApp, RTScene, RTSceneGrid,
// RTInputDevice, RTUndoRedo, RTGizmosEngine): MonoBehaviours keeping their values. The per-frame
// system calls count the frames they were driven; nothing is drawn and no device gives input.
using System.Collections;
using UnityEngine;

namespace RLD
{
    public class RLDApp : MonoSingleton<RLDApp>
    {
    }

    public class RTScene : MonoSingleton<RTScene>
    {
        public int UpdateCount { get; private set; }

        /// <summary>One scene update, spread over a frame.</summary>
        public IEnumerator Update_SystemCallCo()
        {
            UpdateCount++;
            yield return null;
        }
    }

    public class RTSceneGrid : MonoSingleton<RTSceneGrid>
    {
        public float YOffset { get; set; }
        public int UpdateCount { get; private set; }

        public void Update_SystemCall() => UpdateCount++;
    }

    public class RTInputDevice : MonoSingleton<RTInputDevice>
    {
        public int UpdateCount { get; private set; }

        public void Update_SystemCall() => UpdateCount++;
    }

    public class RTUndoRedo : MonoSingleton<RTUndoRedo>
    {
        public int UpdateCount { get; private set; }

        public void Update_SystemCall() => UpdateCount++;
    }

    public class RTGizmosEngine : MonoSingleton<RTGizmosEngine>
    {
        /// <summary>The gizmo being dragged, or null.</summary>
        public Gizmo DraggedGizmo { get; internal set; }

        /// <summary>The gizmo under the cursor, or null.</summary>
        public Gizmo HoveredGizmo { get; set; }

        public bool IsAnyGizmoHovered => HoveredGizmo != null;

        public int UpdateCount { get; private set; }

        public void Update_SystemCall() => UpdateCount++;
    }
}
