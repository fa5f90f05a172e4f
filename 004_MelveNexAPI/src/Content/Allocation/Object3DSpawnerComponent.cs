/*
 * A MonoBehaviour that checks every frame whether a drag started from the draggable control should
 * become new content. When it should, it creates content by type: a fresh generic 3D object
 * through Object3DAPI, or a surface point or orientation on the structural feature picked by the
 * dragged object's index. It then enables that content's SpawningDragger and starts dragging it.
 * Afterwards the held object and dragging flag, shared through DraggableObjectControl, are cleared
 * so one drag spawns only once.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.MelveNexRoutines.Components;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.GeoModeling;
using WelveNia.InputControls;
using UnityEngine;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.API.Content.Allocation
{
    public class Object3DSpawnerComponent : MonoBehaviour
    {
        /// <summary>
        /// Wraps the static DraggableObjectControl.ActiveObject3D, so every reader sees the same
        /// held object.
        /// </summary>
        private static Object3D Object3DFromDraggableControl
        {
            get => DraggableObjectControl.ActiveObject3D;
            set => DraggableObjectControl.ActiveObject3D = value;
        }

        private void Update()
        {
            bool dragFinished;
            switch (AppConfig.Platform)
            {
                case Platform.iOS:
                case Platform.Windows:
                    // On iOS and Windows a spawn needs an active drag, a held object and a pointer
                    // that is over no GUI element.
                    dragFinished = DraggableObjectControl.IsDragging && !GlobalAppState.UserPointingAtGUI.Any && Object3DFromDraggableControl != null;
                    break;
                case Platform.XR:
                    // In XR the trigger flag is consumed in the same frame, so each trigger can
                    // spawn at most once, even when no object is held.
                    dragFinished = DraggableObjectControl.XRTriggerNewObject && Object3DFromDraggableControl != null;
                    DraggableObjectControl.XRTriggerNewObject = false;
                    break;
                default:
                    // Other platforms throw on every frame (Android and iOS are both the Mobile player).
                    throw new System.ArgumentOutOfRangeException();
            }

            if (dragFinished)
            {
                AddNewObject3DToContainer(Object3DFromDraggableControl);
                // Clearing the held object and the drag flag stops the next frame from spawning
                // again.
                Object3DFromDraggableControl = null;
                DraggableObjectControl.IsDragging = false;
            }
        }

        private static void AddNewObject3DToContainer(Core.Data.MelveNexContent.Object3D object3D)
        {
            switch (object3D.Object3DType)
            {
                case Object3DType.MelveNexObject3D:
                    MelveNexObject3D newObject = Object3DAPI.AddNewObject3DAndGUIAndSaveInServer(Object3DType.MelveNexObject3D);
                    // Null means no space was selected, so there is nothing to drag.
                    if (newObject == null) return;
                    AddNewObject3DToContainer(newObject);
                    break;
                case Object3DType.SurfacePoint:
                    // LinkedContent is cast to MelveNexGeoModel, and Index picks the structural
                    // feature that receives the new point. The orientation case below uses the
                    // same lookup.
                    var surfacePointBlock = GeoModelingInterface.AddNewSurfacePoint(((MelveNexGeoModel)object3D.LinkedContent).StructuralFrame.StructuralFeatures[object3D.Index]);
                    var spawningDragger = surfacePointBlock.GameObject.GetComponent<SpawningDragger>();
                    spawningDragger.enabled = true;
                    spawningDragger.StartDragging();
                    break;
                case Object3DType.Orientation:
                    var orientationBlock = GeoModelingInterface.AddNewOrientation(((MelveNexGeoModel)object3D.LinkedContent).StructuralFrame.StructuralFeatures[object3D.Index]);
                    var orientationSpawningDragger = orientationBlock.GameObject.GetComponent<SpawningDragger>();
                    orientationSpawningDragger.enabled = true;
                    orientationSpawningDragger.StartDragging();
                    break;
                case Object3DType.None:
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Enables the SpawningDragger on the new object's GameObject and starts a drag on it right
        /// away.
        /// </summary>
        internal static void AddNewObject3DToContainer(MelveNexObject3D sphere3d)
        {
            var dragger = sphere3d.GameObject.GetComponent<SpawningDragger>();
            dragger.enabled = true;
            dragger.StartDragging();
        }
    }
}
