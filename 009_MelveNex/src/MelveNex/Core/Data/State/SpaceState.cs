/*
 * State of a space, tagged "ProjectState" in JSON. It holds vertical exaggeration, box visibility,
 * a thumbnail address and the local transforms of child spaces. Setters store the value, offer an
 * update via TrySetUpdateBuffer and raise the static OnStateChanged.
 * UnityTransformsToSerializableObject rebuilds ProjectsTransforms from the current subspaces.
 */
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Utilities;
using Newtonsoft.Json;
using UnityEngine;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;

namespace MelveNex.Core.Data.State
{
    /// <summary>
    /// One entry per child space: its name, its space id, and its local transform as floats from
    /// GameObjectsUtilities.
    /// </summary>
    public struct SpaceTransform
    {
        public string SpaceName;
        public string ProjectId;
        public float[] TransformFloats;

        public SpaceTransform(string spaceName, string projectId, float[] transformFloats)
        {
            SpaceName = spaceName;
            ProjectId = projectId;
            TransformFloats = transformFloats;
        }
    }
    
    [JsonObject(MemberSerialization.OptIn)]
    
    public class SpaceState : BaseState
    {
        #region Fields
        
        public static Action<SpaceState> OnStateChanged;
        
        [JsonProperty("state_type")]
        public const string StateType = "ProjectState";
        /// <summary>
        /// Defaults to 1, a scale factor with no exaggeration.
        /// </summary>
        [JsonProperty("vertical_exaggeration")]
        float _verticalExaggeration = 1;
        [JsonProperty("is_box_active")]
        bool _isBoxActive = true;
        
        [JsonProperty("thumbnail_address")] private string _thumbnailAddress;
        
        [JsonProperty("projects_transforms")]
        public List<SpaceTransform> ProjectsTransforms = new List<SpaceTransform>();
       
        #endregion
        #region Properties

        #region Actions

        public void ApplyState()
        {
            OnStateChanged?.Invoke(this);
        }
        
        #region VerticalExaggeration

        
        public float VerticalExaggeration => _verticalExaggeration;

        /// <summary>
        /// Has no equality check, unlike SetIsBoxActive, so setting the same value still queues an
        /// update and raises the event.
        /// </summary>
        public void SetVerticalExaggeration(float value)
        {
            _verticalExaggeration = value;
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateVerticalExaggeration(this));
            OnStateChanged?.Invoke(this);
        }

        #endregion

        #region IsBoxActive

        
        public bool IsBoxActive => _isBoxActive;

        public void SetIsBoxActive(bool value)
        {
            // An unchanged value returns early, with no update and no event.
            if (_isBoxActive == value)
            {
                return;
            }

            _isBoxActive = value;
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateProjectBox(this));
            OnStateChanged?.Invoke(this);
        }

        #endregion

        #region Subspaces

        
        /// <summary>
        /// Reads through ThisContent.Space, so it needs linked content.
        /// </summary>
        public List<MelveNexSpace> Subspaces => MelveNexSpace.Contents.Spaces;

        #endregion
        
        #region AreChildren

        
        /// <summary>
        /// True once ProjectsTransforms has entries, either from a snapshot that found at least one
        /// subspace with a GameObject or from deserialization.
        /// </summary>
        public bool AreChildren => ProjectsTransforms.Count != 0;

        #endregion
        
        #region ThumbnailAddress
        
        
        public string ThumbnailAddress
        {
            get => _thumbnailAddress;
            // Json.NET writes _thumbnailAddress directly, so this setter runs only from code, and
            // it fires on every assignment.
            set
            {
                _thumbnailAddress = value;
                TrySetUpdateBuffer(UpdatesFactory.CreateUpdateThumbnailAddress(this));
                OnStateChanged?.Invoke(this);
            }
        }

        #endregion
        
        #endregion

        #endregion

        #region Serialize
        
        public SpaceState(MelveNexContentBase melveNexContent, DataHasher dataHasher) : base(melveNexContent)
        {
        }
        [JsonConstructor]
        SpaceState()
        {
            
        }
        #endregion

        #region Methods

        public override void UnityTransformsToSerializableObject()
        {
            // Cleared first so entries from an earlier snapshot do not remain. For example, with 3
            // subspaces where one has no GameObject, the list ends with 2 entries.
            ProjectsTransforms.Clear();
            foreach (MelveNexSpace melveNexSpace in Subspaces)
            {
                if (melveNexSpace.GameObject == null) continue;
                
                float[] transformFloats = GameObjectsUtilities.SerializableObjectFromLocalTransform(melveNexSpace.Transform);
                ProjectsTransforms.Add(new SpaceTransform(melveNexSpace.Name, melveNexSpace.SpaceId, transformFloats));
            }
        }
        
        #endregion
    }
}
