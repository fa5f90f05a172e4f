/*
 * Changes the GameObjects behind content: position, transform reset to stored modifiers, active
 * state, scale, and volume slices, colours and ray-marching steps. It also handles static-mesh
 * colour, inversion and translucency. Public setters take an optional flag; when it is set they
 * copy transforms into BaseState, record an update page, or throttle a state push. The internal
 * Apply methods do the reverse, copying stored state such as IsActive and serialized transforms
 * back onto the GameObjects.
 */
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.ContentAdditionalData;
using MelveNex.Modules.GameObjectsManipulations;
using MelveNex.Modules.RuntimeLevelDesign;
using MelveNex.Modules.TexturedMesh;
using MelveNex.Modules.VolumesRenderer;
using MelveNex.Modules.VolumesRenderer.GameObjects;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Modules.UniversalRenderPipeline;
using JetBrains.Annotations;
using UnityEngine;
using GlobalAppState = MelveNex.Core.GlobalAppState;



namespace MelveNex.API.Content.Modification
{
    public static class GameObjectManipulation
    {
        public static void SetContentPosition(MelveNexContentBase content, Vector3 vector3, bool syncStateWithServer=false)
        {   
            // With syncStateWithServer, this method only copies the new transform into BaseState.
            // No push call appears here.
            GameObjectManipulationCommon.SetContentPosition(content, vector3);
            if(syncStateWithServer){
                content.BaseState.UnityTransformsToSerializableObject();
            }
        }

        public static void ResetTransform(Transform melveNexTransform)
        {
            GameObjectManipulationCommon.ResetTransform(melveNexTransform);
        }

        /// <summary>
        /// Runs the same reset with syncing off.
        /// </summary>
        public static void RollbackTransformToModifiers(MelveNexContentBase content){
            ResetTransformToModifiers(content);
        }

        public static void ResetTransformToModifiers([CanBeNull] MelveNexContentBase content, bool syncStateWithServer=false)
        {
            // A null argument falls back to the currently selected content, so a null selection is
            // not caught here.
            content ??= GlobalAppState.GlobalSelector.SelectedContent;
            switch (content)
            {
                case MelveNexSpace space: // Spaces need a different treatment in some cases
                    GameObjectManipulationCommon.ApplyGameObjectModifiersToTransform(content.ContentMeta, space.Transform);
                    // Root spaces skip the pivot correction. Only child spaces have their bounds
                    // shifted so the pivot stays in place.
                    if (!space.IsRootSpace)
                    {
                        // Apply modifiers to children spaces changes their Bounds positions which changes their Pivot position
                        // So we need to reposition the Bounds so that the Pivot does not move. 
                        ContentGeolocation.ApplyPivotModifierToSpace(space, content.ContentMeta.PivotModifier);
                    }
                    // The pivot is put at the negative of the bounds-min world position. For
                    // example, a bounds min at (2, 0, 5) puts the pivot at (-2, 0, -5).
                    space.PivotTransform.position = -space.BoundsMin.transform.position;// By default Space's pivot has the same position as the bounds min position
                    break;
                default:
                    GameObjectManipulationCommon.ApplyGameObjectModifiersToTransform(content.ContentMeta, content.Transform);
                    break;
            }
            if(syncStateWithServer){
                content.BaseState.UnityTransformsToSerializableObject();
            }
        }

        internal static void ApplyIsActive(MelveNexContentBase content)
        {
            // Uses the IsActive value already stored in BaseState.
            ApplyIsActive(content, content.BaseState.IsActive);
        }

        private static void ApplyIsActive(MelveNexContentBase content, bool isActive)
        {
            // An active volume becomes its space's active volume even if the early return below
            // follows. Deactivating a volume does not clear that field.
            if(content is MelveNexVolume volume)
            {
                if(isActive){
                    content.Space.ActiveMelveNexVolume = volume;
                }
            }
            // Removed content, a missing GameObject, or a state that already matches stops here.
            // Linked callouts and the selection are therefore updated only on a real change.
            if (content.HasBeenRemoved || content.GameObject == null || content.GameObject.activeSelf == isActive)
            { 
                return;
            }
            // Update linked callout views
            GameObjectManipulationCommon.SetLinkedAnnotationCalloutsActive(content, isActive);
            // Update game object state
            content.GameObject.SetActive(isActive);
            // In case the active content is selected we gotta Select All Renderers again
            if (GlobalAppState.GlobalSelector.SelectedContent == content)
            { 
                // Content that is selected while being toggled is selected again after SetActive.
                RuntimeLevelDesignModule.SelectGameObject(content.GameObject);
            }
        }

        public static void SetScale(MelveNexContentBase melveNexContent, float sizeChange, bool syncStateWithServer=false, bool absoluteValues=false)
        {
            GameObjectManipulationCommon.SetScale(melveNexContent, sizeChange, absoluteValues);
            // Sync transforms to the state object
            if(syncStateWithServer){
                melveNexContent.BaseState.UnityTransformsToSerializableObject();
            }
        }

        internal static void SetVerticalExaggeration(MelveNexSpace space)
        {
            // Takes the exaggeration value stored in the space's SpaceState.
            GameObjectManipulationSpaces.SetVerticalExaggeration(space, space.SpaceState.VerticalExaggeration);
        }

        internal static void SetProjectInteractionEnabled(MelveNexSpace spaceData)
        {
            GameObjectManipulationSpaces.SetProjectInteractionEnabled(spaceData, spaceData.SpaceState.IsBoxActive);
        }
        
        #region 3D Geological Data

        #region Volumes3D

        // Slicing representation
        public static void SetActiveCrossSectionPlane(MelveNexVolume melveNexVolume, bool isActive, bool syncStateWithServer=false)
        {
            GameObjectManipulationVolume.SetActiveCrossSectionPlane(melveNexVolume, isActive);
            // Sync state 
            if(syncStateWithServer)
            {
                // The flag is stored as its ToString text, "True" or "False", and keyed by the
                // volume's WelveNixResourceId. This method records the update page but makes no
                // push call.
                Update.CreateAndSetPageForState(melveNexVolume.Space, UpdatesContentType.Volume, ActionType.Modification, melveNexVolume.WelveNixResourceId, "CutPlaneActive", isActive.ToString(), null, melveNexVolume.Name);
            }
        }

        public static void Change3DTexture(MelveNexVolume volumeMelveNexData, int slice, bool syncStateWithServer=false)
        {
            // DataTime is stored even when sync is off, so the saved state follows the slice that
            // is shown.
            volumeMelveNexData.VolumeState.DataTime = slice;// To save to state 
            VolumesRendererInterface.Change3DTextureValues(volumeMelveNexData, slice);
            // Sync state 
            if(syncStateWithServer)
            {   
                // Each call gives the throttle a closure that captures its own slice. The throttle
                // field is static, so all volumes share one spacing.
                AdvancedCoroutines.TriggerSpacedAction(() =>
                    {
                        Update.CreateAndSetPageForState(volumeMelveNexData.Space, UpdatesContentType.Volume, ActionType.Modification, volumeMelveNexData.BaseState.MelveNexContentId, "VolumeTime", slice.ToString(), null, volumeMelveNexData.Name);
                        MelveNex.API.Content.Server.State.PushStateAPI.PushStateToServerAndAllClients(volumeMelveNexData.BaseState);
                    },
                    TriggerSpacedChange3DTexture);
            }
        }

        private static readonly TriggerSpacedActionData TriggerSpacedChange3DTexture
            = new(GlobalAppState.DeviceData.TimeBetweenUpdatesRecords);

        public static void Change3DTextureColor(GameObject activeGameObjectPointer, Gradient gradient)
        {
            GameObjectManipulationVolume.Change3DTextureColor(activeGameObjectPointer, gradient);
        }
        
        public static void Change3DTextureColor(GameObject activeGameObjectPointer, Texture2D textureFromGradient)
        {
            GameObjectManipulationVolume.Change3DTextureColor(activeGameObjectPointer, textureFromGradient);
        }

        public static void Change3DTextureValues(MelveNexVolume melveNexVolume, int slice)
        {
            // Unlike Change3DTexture, this only changes the rendered slice and leaves
            // VolumeState.DataTime untouched.
            VolumesRendererInterface.Change3DTextureValues(melveNexVolume, slice);
        }

        public static void SetCutPlaneState(MelveNexCrossSection crossSection, VolumeState volumeState)
        {
            VolumesRendererInterface.SetCutPlaneState(crossSection, volumeState);
        }

        // Ray Marching representation

        public static void ChangeSharedMaterialThreshold(MelveNexVolume volume, Vector2 vector2)
        {
            GameObjectManipulationVolume.ChangeSharedMaterialThreshold(volume,vector2);
        }

        public static void ChangeRayMarchingNumberOfSteps(MelveNexVolume lastSelectedVolume, float value)
        {
            // Requires a VolumeHelper component on the volume's GameObject.
            lastSelectedVolume.GameObject.GetComponent<VolumeHelper>().SetNumSteps(value);
        }


        #endregion

        #region StaticMesh3D

        internal static void ApplyColorToMesh(MelveNexStaticMeshData staticMeshData)
        {
            GameObjectManipulationTexturedMesh.SetColorToMeshLocalTexture(staticMeshData);
        }

        public static void InvertMesh(MelveNexStaticMeshData staticMeshData)
        {
            GameObjectManipulationTexturedMesh.InvertMeshColliderMesh(staticMeshData);
        }

        public static void MakeMeshTranslucent(bool isTranslucent, MelveNexStaticMeshData staticMeshData)
        {
            if (isTranslucent)
            {
                TexturedMeshInterface.MakeMeshTranslucent(staticMeshData);
            }
            else
            {
                TexturedMeshInterface.MakeMeshOpaque(staticMeshData);
            }
        }

        #endregion

        #endregion

        internal static void ApplyTransformState(MelveNexStaticMeshData melveNexStaticMeshData)
        {
            var transform = melveNexStaticMeshData.GameObject.transform;
            var serializedObject = melveNexStaticMeshData.MeshState.GameObjectTransformStore;
            // With no stored transform the GameObject keeps its current transform.
            if (serializedObject != null)
            {
                GameObjectsUtilities.SetTransformFromSerializedObject(transform, serializedObject);
            }
        }

        internal static void ApplyTransformState(MelveNexObject3D object3D)
        {
            var transform = object3D.GameObject.transform;
            var serializedObject = object3D.Object3DState.GameObjectTransformStore;
            // Same rule as for static meshes, but reading Object3DState.
            if (serializedObject != null)
            {
                GameObjectsUtilities.SetTransformFromSerializedObject(transform, serializedObject);
            }
        }
    }
}
