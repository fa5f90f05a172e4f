/*
 * Tests two mixed-reality parts on a started program. First, a clipping plane made for a clip
 * block follows the block's enabled and visible flags and is destroyed along with it. Second,
 * ApplyMRTKSettings maps each occlusion mode onto the spatial mesh observer, the URP renderer
 * features and the opaque layer mask. The constructor saves AppConfig.Platform and Dispose puts it
 * back, since the occlusion test switches it to XR. The URP values are read through reflection
 * because scriptableRendererData and m_OpaqueLayerMask are not public.
 */
using System;
using System.Reflection;
using MelveNex.API.Content.Allocation.Annotations;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.Settings;
using MelveNex.Player;
using MelveNex.Tests.Modules;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using Microsoft.MixedReality.Toolkit.Utilities;
using Plugins.elleLin.API;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.StandIn;
using Xunit;

namespace MelveNex.Tests.XR
{
    /// <summary>
    /// Jobs 59-60 on the MRTK stand-in: a clip block's clipping plane through ClippingPrimitivesAPI, and the
    /// occlusion mode of the augmented-reality settings applied to the spatial mesh and the URP features.
    /// </summary>
    public sealed class ClippingAndOcclusionTests : IDisposable
    {
        private readonly Platform _savedPlatform;

        public ClippingAndOcclusionTests()
        {
            // Reading MelveNexObject makes sure the program has started before any test body runs.
            _ = MelveNex.Tests.Start.StartedProgram.MelveNexObject;
            _savedPlatform = AppConfig.Platform;
        }

        public void Dispose() => AppConfig.Platform = _savedPlatform;

        [Fact]
        public void AClipBlocksPlaneCutsOutsideTogglesWithTheBlockAndGoesWithIt()
        {
            // PlayerLoop.Install makes the test's thread the player's main thread, so the frames
            // and awaits below run here.
            PlayerLoop.Install();
            var space = ModulesProgram.Space;
            MelveNexAnnotation annotation = AnnotationsAPI.NewAnnotation(space);
            // Built as AnnotationsBlocksAPI.AddBlock builds the other blocks (its SpawnBlock has no clip case).
            var block = new AnnotationClipBlock(new BaseBlockArgs(BlockType.Clip), annotation) { ParentContent = space };

            // The plane is created on block.GameObject, with the space's PivotTransform as its
            // parent and the outside side clipped.
            ClippingPrimitivesAPI.CreatePlaneForCurrentProject(block);
            GameObject planeObject = block.GameObject;
            var plane = planeObject.GetComponent<ClippingPlane>();
            Assert.Same(space.PivotTransform, planeObject.transform.parent);
            Assert.Equal(ClippingPrimitive.Side.Outside, plane.ClippingSide);
            Assert.True(block.IsEnabled && plane.enabled);

            // Disabling the block switches off the clipping plane, and hiding it switches off both
            // the renderer and the collider.
            block.IsEnabled = false;
            block.IsVisible = false;
            Assert.False(plane.enabled);
            Assert.False(planeObject.GetComponent<Renderer>().enabled || planeObject.GetComponent<MeshCollider>().enabled);
            // IsDirty is cleared by hand, so re-enabling the block can be seen to mark the plane
            // dirty again.
            plane.IsDirty = false;
            block.IsEnabled = true;
            Assert.True(plane.enabled && plane.IsDirty);

            // The removal runs through ModulesProgram.Run, and one frame is then run. After that,
            // planeObject must compare equal to null with Unity's destroyed-object equality.
            ModulesProgram.Run(() => AnnotationsBlocksAPI.RemoveBlock(block));
            Program.RunFrames(1);
            Assert.True(planeObject == null);
            Assert.DoesNotContain(block, annotation.Blocks);
        }

        [Fact]
        public void TheOcclusionModeSetsTheSpatialMeshAndTheHologramFeatures()
        {
            PlayerLoop.Install();
            // The platform is set before APISetup.Awake, and Dispose restores the saved value
            // afterwards.
            AppConfig.Platform = Platform.XR;
            APISetup.Awake();
            var observer = CoreServices.GetSpatialAwarenessSystemDataProvider<IMixedRealitySpatialAwarenessMeshObserver>();
            // Reflection reads the non-public renderer data of the active pipeline asset, so the
            // features checked below are the ones actually in use.
            var data = (ScriptableRendererData)typeof(UniversalRenderPipelineAsset)
                .GetProperty("scriptableRendererData", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(GraphicsSettings.renderPipelineAsset);
            // The local function reads the mask afresh on every call, so each Apply's effect is
            // seen.
            int OpaqueMask() => ((LayerMask)typeof(ScriptableRendererData)
                .GetField("m_OpaqueLayerMask", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(data)).value;
            var settings = new AugmentedRealitySettings();

            // OccludeWithHolograms runs the observer with the Occlusion display option and
            // activates exactly two renderer features.
            settings.OcclusionMode.Value = OcclusionMode.OccludeWithHolograms;
            ApplyMRTKSettings.Apply(settings);
            Assert.True(observer.IsRunning);
            Assert.Equal(SpatialAwarenessMeshDisplayOptions.Occlusion, observer.DisplayOption);
            Assert.Equal(2, data.rendererFeatures.FindAll(f => f.isActive).Count);
            Assert.Equal(-2147482830, OpaqueMask());

            // Without holograms the mesh still occludes, but no renderer feature stays active and
            // the opaque mask becomes -1, with every layer set.
            settings.OcclusionMode.Value = OcclusionMode.OccludeWithoutHolograms;
            ApplyMRTKSettings.Apply(settings);
            Assert.Equal(SpatialAwarenessMeshDisplayOptions.Occlusion, observer.DisplayOption);
            Assert.Empty(data.rendererFeatures.FindAll(f => f.isActive));
            Assert.Equal(-1, OpaqueMask());

            // Off stops the observer and sets its display option to None.
            settings.OcclusionMode.Value = OcclusionMode.Off;
            ApplyMRTKSettings.Apply(settings);
            Assert.False(observer.IsRunning);
            Assert.Equal(SpatialAwarenessMeshDisplayOptions.None, observer.DisplayOption);
        }
    }
}
