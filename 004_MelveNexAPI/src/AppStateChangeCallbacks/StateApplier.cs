/*
 * Applies changed content states to their Unity objects and enqueues them for pushing. Every
 * ApplyState overload starts with ApplyBaseState, which sets the GameObject's active flag from the
 * content and adds the state to StateANDBlocksPusherManager's queue. It then casts ThisContent, or
 * takes the content passed in, and updates names, transforms, colors, textures or the geomodel as
 * that type needs. Only the static mesh, space, Object3D and GeoModel overloads are wired to
 * events in OnValueChangeCallbacks. The probe, volume and well overloads take their content as an
 * explicit argument.
 */
using System.Collections.Generic;
using MelveNex.API.Content.Allocation;
using MelveNex.API.Content.Modification;
using MelveNex.API.Content.Server.State;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.State;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.GeoModeling;
using UnityEngine;

namespace MelveNex.API.AppStateChangeCallbacks
{
    internal static class StateApplier
    {
        /// <summary>
        /// Activation is applied before the state is enqueued, so the pushed state and the scene
        /// agree on the active flag.
        /// </summary>
        internal static void ApplyBaseState(BaseState baseState)
        {
            GameObjectManipulation.ApplyIsActive(baseState.ThisContent);


            StateANDBlocksPusherManager.AddToQueue(baseState);
        }

        internal static void ApplyState(StaticMeshState staticMeshState)
        {
            ApplyBaseState(staticMeshState);

            // This cast throws if ThisContent is not static mesh data.
            var melveNexData =
                (MelveNexStaticMeshData) staticMeshState.ThisContent; 

            // This check comes after ApplyBaseState, so a state whose GameObject is missing is
            // still queued for pushing, even though nothing is applied in the scene.
            if (melveNexData.GameObject == null)
            {
                Debug.LogWarning("Cannot apply state because its target content's game object is null. " +
                                 "Returning.");
                return;
            }

            ApplyContentName(staticMeshState, melveNexData, "Mesh");

            // Steps run in a fixed order: transform, then color, then mesh inversion, then
            // translucency from IsTranslucent.
            GameObjectManipulation.ApplyTransformState(melveNexData);
            
            GameObjectManipulation.ApplyColorToMesh(melveNexData);

            GameObjectManipulation.InvertMesh(melveNexData);

            GameObjectManipulation.MakeMeshTranslucent(staticMeshState.IsTranslucent, melveNexData); 
        }

        private static void ApplyContentName<TMelveNex>(BaseState baseState, TMelveNex thisContent, string contentName) where TMelveNex : MelveNexContentBase
        {
            // The space's content list is re-sorted before renaming, so a name change also
            // repositions the content within that list.
            thisContent.Space.Contents.SortList(thisContent); 

            thisContent.GameObject.name = thisContent.Name;
        }

        internal static void ApplyState(SpaceState state)
        {
            ApplyBaseState(state);


            var space = (MelveNexSpace)state.ThisContent;

            // Vertical exaggeration is applied to every space. Project interaction is changed only
            // for non-user spaces.
            GameObjectManipulation.SetVerticalExaggeration(space);
            // The user space has no box nor interaction (MelveNexSpace's SetupSpaceInteraction): its box stays off.
            if (!space.IsUserSpace) GameObjectManipulation.SetProjectInteractionEnabled(space); 
        }
        

        internal static void ApplyState(GeoModelState state)
        {
            ApplyBaseState(state);
            
            // The state is handed to the geomodeling interface on every change. A full compute
            // follows only when AutoUpdate is true.
            GeoModelingInterface.UpdateGeoModelState(state);

            if (state.AutoUpdate) GeoModelingAPI.ComputeGeomodel((MelveNexGeoModel) state.ThisContent); 

        }

        [System.Obsolete("Update this to the same format as StaticMeshes")]
        internal static void ApplyState(MelveNexProbe melveNexProbe, ProbeState state)
        {
            ApplyBaseState(state);

            var probeObjectTransform = melveNexProbe.GameObject.transform;
            var storedTransform = state.GameObjectTransformStore;

            // The live transform is stored on the state, and then overwritten from the serialized
            // store if one exists.
            state.GameObjectTransform = probeObjectTransform;

            if (storedTransform != null)
                GameObjectsUtilities.SetTransformFromSerializedObject(probeObjectTransform, storedTransform);
        }
        
        [System.Obsolete("Update this to the same format as StaticMeshes")]
        internal static void ApplyState(MelveNexVolume melveNexData, VolumeState state, bool isParticles = false)
        {
            ApplyBaseState(state);

            // Particle volumes receive only the base state. Cut-plane, texture and color-bar
            // updates apply only to non-particle volumes.
            if (!isParticles)
            {
                GameObjectManipulation.SetActiveCrossSectionPlane(melveNexData, state.CutPlaneIsActive);
                GameObjectManipulation.SetCutPlaneState(melveNexData.MelveNexCrossSection, state);


                GameObjectManipulation.Change3DTextureValues(melveNexData, state.DataTime);

                // This matches only a non-null list with at least one entry. A null or empty list
                // leaves the texture colors as they are.
                if (state.LinkedMeshesColor is {Count: > 0})
                {
                    var listOfColors = new List<Color>();

                    var contents = melveNexData.Space.Contents.Dictionary;

                    foreach (var linkedMeshes in state.LinkedMeshesColor)
                    {
                        // Ids that are missing from the space, or that are not static meshes, are
                        // skipped. Gray is always appended last: if two of three linked ids
                        // resolve to meshes, the texture gets three colors, the last one gray.
                        if (contents.TryGetValue(linkedMeshes, out MelveNexContentBase content))
                        {
                            if (content is not MelveNexStaticMeshData data) continue;
                            
                            listOfColors.Add(data.MeshState.Color);
                        }
                    }

                    listOfColors.Add(Color.gray);

                    var texture = ColorBarsUtils.ConvertListColorsToTexture(listOfColors);

                    // In case we allow control of 3d texture color bar representation, we might need to 
                    // create new state.
                    GameObjectManipulation.Change3DTextureColor(melveNexData.GameObject, texture);
                }
            }
        }


        [System.Obsolete("Update this to the same format as StaticMeshes")]
        internal static void ApplyState(MelveNexWell melveNexData, WellState state)
        {
            ApplyBaseState(state);
        }

        public static void ApplyState(Object3DState object3DState)
        {
            ApplyBaseState(object3DState);

            // As with static meshes, the state is queued before the null check, and here only the
            // name and transform are applied.
            var melveNexObject3D = (MelveNexObject3D) object3DState.ThisContent;

            if (melveNexObject3D.GameObject == null)
            {
                Debug.LogWarning("Cannot apply state because its target content's game object is null. " +
                                 "Returning.");
                return;
            }
            ApplyContentName(object3DState, melveNexObject3D, "Object3D");

            GameObjectManipulation.ApplyTransformState(melveNexObject3D);
        }

    }
}
