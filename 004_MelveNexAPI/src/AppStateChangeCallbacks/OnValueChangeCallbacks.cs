/*
 * Connects the static change events of content states and annotation blocks to the StateApplier
 * and BlocksApplier handlers, so a change raised anywhere is applied locally and queued for
 * syncing. For each event, the compiler picks the handler overload whose parameter type matches
 * that event's delegate. Each call to StartSetup adds another set of subscriptions, so calling it
 * twice makes every handler run twice per change.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using UnityEngine;

namespace MelveNex.API.AppStateChangeCallbacks
{
    /// <summary>
    /// Callbacks made so that any value changed directly by main thread is auto synchronized by syncer.
    /// </summary>
    public static class OnValueChangeCallbacks 
    {

        public static void StartSetup()
        {
            // BaseState changes only toggle the active flag and enqueue, through ApplyBaseState.
            BaseState.OnBaseStateChanged+= StateApplier.ApplyBaseState;  
                
            StaticMeshState.OnStateChanged+= StateApplier.ApplyState;
            SpaceState.OnStateChanged+= StateApplier.ApplyState;
            Object3DState.OnStateChanged+= StateApplier.ApplyState; 
            GeoModelState.OnStateChanged+= StateApplier.ApplyState; 
            
                
            
            // Base blocks get only the dirty flag and the enqueue, with no visual step.
            BaseBlock.OnBaseBlockChanged+= BlocksApplier.ApplyBaseBlockChanges; 
            AnnotationClipBlock.OnValuesChanged+= BlocksApplier.ApplyBlockChanges; 
            AnnotationCalloutBlock.OnValuesChanged+= BlocksApplier.ApplyBlockChanges; 
            AnnotationNoteBlock.OnValuesChanged+= BlocksApplier.ApplyBlockChanges; 
            AnnotationViewBlock.OnValuesChanged+= BlocksApplier.ApplyBlockChanges; 
            AnnotationSketchBlock.OnValuesChanged+= BlocksApplier.ApplyBlockChanges; 
            SurfacePoint.OnValuesChanged += BlocksApplier.ApplyBlockChanges;
            Orientation.OnValuesChanged += BlocksApplier.ApplyBlockChanges;
            
        }
    }
}
