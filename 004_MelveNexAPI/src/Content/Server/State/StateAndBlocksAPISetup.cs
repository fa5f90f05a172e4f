using System;
using MelveNex.API.Content.Allocation.Annotations;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.State;
using MelveNex.Modules.WelveNixClient.ContentState;
using MelveNex.Modules.RuntimeLevelDesign;
using Plugins.elleLin.API;
using UnityEngine;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.API.Content.Server.State
{
	public static class StateAndBlocksAPISetup
	{
		public static void Start()
		{
			UpdatesProcessor.AddBlock += (annotation, blockAddress, blockName) =>
				                             AnnotationsBlocksAPI.AddBlock(annotation, blockAddress, false, blockName);

			UpdatesProcessor.RemoveBlock += block => AnnotationsBlocksAPI.RemoveBlock(block, false);
			UpdatesProcessor.LoadBlock += block => AnnotationsBlocksAPI.LoadBlockFromServer(block);
			UpdatesProcessor.NewAnnotation += AnnotationsAPI.NewAnnotation;
		}

		public static void FirstFrame()
		{
#if !(UNITY_VISIONOS || UNITY_ANDROID || UNITY_IOS)
			if (AppConfig.Platform != Platform.Vision)
			{
				RuntimeLevelDesignModule.RegisterActionOnGizmoPostDragEndEvent(GizmoSerializeTransform);
			}
#endif
			Plugins.elleLin.API.APISetup.RegisterActionOnXRTransformGizmoManipulationEnded(GizmoSerializeTransform);
			Plugins.elleLin.API.APISetup.RegisterActionOnObjectManipulationEnded(ManipulatorSerializeTransform);
		}

		static void GizmoSerializeTransform()
		{
			var block = GlobalAppState.GlobalSelector.SelectedBlock;
			var selectedContent = GlobalAppState.GlobalSelector.SelectedContent;
			if (selectedContent is MelveNexCrossSection)
			{
				// Copying from the plane state to gizmo transform is currently broken for the cross section, 
				// so we skip pushing the transform to the server
				Debug.LogWarning("Cross section plane state is currently broken. Ignoring push");
				selectedContent = null;
			}
			
			if (block != null)
			{
				SerializeTransform(block);
			} 
			else if (selectedContent != null)
			{
				SerializeTransform(selectedContent.BaseState);
			}
		}

		static void ManipulatorSerializeTransform(MelveNexWorldInteractableData worldInteractable)
		{
			if (worldInteractable.BlockToSelect != null)
			{
				SerializeTransform(worldInteractable.BlockToSelect);
			} 
			else if (worldInteractable.ContentToSelect != null)
			{
				SerializeTransform(worldInteractable.ContentToSelect.BaseState);
			}
		}

		static void SerializeTransform(BaseState baseState)
		{
			switch (baseState)
			{
				// IMPORTANT
				// the order of case entries in a switch statement determines the order in 
				// which the compiler evaluates the expressions.
				// MORE SPECIFIC TYPES FIRST! otherwise the general case will shadow the specific cases
				case StaticMeshState staticMeshState:
					staticMeshState.UnityTransformsToSerializableObject();
					break;
				case Object3DState object3DState:
					object3DState.UnityTransformsToSerializableObject();
					break;
			}
		}

		static void SerializeTransform(BaseBlock block)
		{
			switch (block)
			{
				// IMPORTANT
				// the order of case entries in a switch statement determines the order in 
				// which the compiler evaluates the expressions.
				// MORE SPECIFIC TYPES FIRST! otherwise the general case will shadow the specific cases
				case AnnotationClipBlock annotationClipBlock:
					annotationClipBlock.UnityTransformsToSerializableObject();
					break;
				case AnnotationCalloutBlock annotationCalloutBlock:
					annotationCalloutBlock.UnityTransformsToSerializableObject();
					break;
				case SurfacePoint surfacePoint:
					SurfacePoint.OnValuesChanged.Invoke(surfacePoint);
					break;
				case Orientation orientation:
					Orientation.OnValuesChanged.Invoke(orientation);
					break;
				case AnnotationSensorBlock annotationSensorBlock:
					Debug.LogError("Not implemented");
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(block));
			}
		}
	}
}
