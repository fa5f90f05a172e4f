/*
 * Binds inspector fields to the current global selection: the last selected space, the space
 * metadata, the content, the geo model or the static mesh. Each getter reads from the relevant
 * selection, and each setter writes back to it. When that selection is null, getters return a
 * fallback of false, 1 or an empty string, and setters do nothing. The setters carry
 * UsedImplicitly and Preserve so that they are neither reported as unused nor removed by Unity
 * code stripping when nothing calls them directly.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using JetBrains.Annotations;
using UnityEngine.Scripting;

namespace MelveNex.AppState
{
    public static class InspectorControls
    {
        /// <summary>
        /// Writes through SetIsBoxActive on the space state rather than assigning a field, so any
        /// logic inside that method runs on every toggle.
        /// </summary>
        public static bool ProjectBoxToggle
        {
            get => GlobalSelector.LastSelectedSpace != null ? GlobalSelector.LastSelectedSpace.SpaceState.IsBoxActive : false;
            [UsedImplicitly, Preserve]
            set
            {
                if (GlobalSelector.LastSelectedSpace != null)
                    GlobalSelector.LastSelectedSpace.SpaceState.SetIsBoxActive(value);
            }
        }

        public static float VerticalExaggeration
        {
            // Shows 1 while no space is selected, and a value set then is dropped, so the field
            // reads back as 1 until a space is selected.
            get => GlobalSelector.LastSelectedSpace != null ? GlobalSelector.LastSelectedSpace.SpaceState.VerticalExaggeration : 1;
            [UsedImplicitly, Preserve]
            set
            {
                if (GlobalSelector.LastSelectedSpace != null)
                    GlobalSelector.LastSelectedSpace.SpaceState.SetVerticalExaggeration(value);
            }
        }
        
        public static string SelectedSpaceMetaDataName
        {
            // Edits the selected metadata's RemoteName in place; with no selection it reads as an
            // empty string and edits are discarded.
            get => GlobalSelector.SelectedSpaceMeta != null ? GlobalSelector.SelectedSpaceMeta.RemoteName : "";
            [UsedImplicitly, Preserve]
            set
            {
                if (GlobalSelector.SelectedSpaceMeta != null)
                    GlobalSelector.SelectedSpaceMeta.RemoteName = value;
            }
        }
        
        public static string SelectedContentName
        {
            get => GlobalSelector.SelectedContent != null ? GlobalSelector.SelectedContent.Name : "";
            [UsedImplicitly, Preserve]
            set
            {
                if (GlobalSelector.SelectedContent != null)
                    GlobalSelector.SelectedContent.Name = value;
            }
        }
        
        public static string SelectedSpaceMetaDataProjectAttribution
        {
            get => GlobalSelector.SelectedSpaceMeta != null ? GlobalSelector.SelectedSpaceMeta.ProjectAttribution : "";
            [UsedImplicitly, Preserve]
            set
            {
                if (GlobalSelector.SelectedSpaceMeta != null)
                    GlobalSelector.SelectedSpaceMeta.ProjectAttribution = value;
            }
        }


        public static bool SelectedGeoModelAutoComputeModel
        {
            // The && short-circuit means GeoModelState is only touched when a geo model is
            // selected; otherwise the getter returns false.
            get => GlobalSelector.LastSelectedGeoModel != null && GlobalSelector.LastSelectedGeoModel.GeoModelState.AutoUpdate;
            [UsedImplicitly, Preserve]
            set
            {
                if (GlobalSelector.LastSelectedGeoModel != null)
                    GlobalSelector.LastSelectedGeoModel.GeoModelState.AutoUpdate = value;
            }
        }
        
        public static bool SelectedStaticMeshIsTranslucent
        {
            get => GlobalSelector.LastSelectedStaticMesh != null && GlobalSelector.LastSelectedStaticMesh.MeshState.IsTranslucent;
            [UsedImplicitly, Preserve]
            set
            {
                if (GlobalSelector.LastSelectedStaticMesh != null)
                    GlobalSelector.LastSelectedStaticMesh.MeshState.IsTranslucent = value;
            }
        }
        
        public static bool SelectedStaticMeshIsInverted
        {
            // The inverted flag maps to MeshReversed and goes through SetMeshReversed, while
            // translucency above is assigned directly.
            get => GlobalSelector.LastSelectedStaticMesh != null && GlobalSelector.LastSelectedStaticMesh.MeshState.MeshReversed;
            [UsedImplicitly, Preserve]
            set
            {
                if (GlobalSelector.LastSelectedStaticMesh != null)
                    GlobalSelector.LastSelectedStaticMesh.MeshState.SetMeshReversed(value);
            }
        }
    }
}
