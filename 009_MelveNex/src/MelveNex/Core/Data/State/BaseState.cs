/*
 * Serialized state attached to a content item. When a MelveNexContentBase is linked, the identity
 * properties (id, content_id, project) read through to it. Without a link, such as right after
 * deserialization, they fall back to the stored fields. A root state's id is the content id, and a
 * child version's id is "{contentId}-{VersionId}". Changes go into a single-slot Update buffer
 * built by UpdatesFactory, which consumers drain with ConsumeUpdateBuffer, and they raise the
 * static OnBaseStateChanged. Subclasses override UnityTransformsToSerializableObject to copy live
 * Unity data into their serialized fields before serialization.
 */
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.Updates;
using Object = UnityEngine.Object;

namespace MelveNex.Core.Data.State
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty are serialized. Public fields such as
    /// BufferVersioningData, Name's neighbours and LastModificationTimeStamp are left out.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseState
    {
        #region Static Fields

        /// <summary>
        /// Used by GetHashCode to hash the JSON form of a state.
        /// </summary>
        private static readonly JTokenEqualityComparer EqualityComparer = new JTokenEqualityComparer();
        /// <summary>
        /// Static, so one flag is shared by every state.
        /// </summary>
        public static bool versionStateGUIIsDirty;

        #endregion

        #region InspectorMethods
        public VersioningData BufferVersioningData;
        /// <summary>
        /// Static event shared by all BaseState instances. Subscribers receive the state that
        /// changed.
        /// </summary>
        public static Action<BaseState> OnBaseStateChanged;
        
        public void ApplyBaseState()
        {
            OnBaseStateChanged?.Invoke(this);
        }
        
        /// <summary>
        /// Holds at most one pending update. TrySetUpdateBuffer keeps the first one, while SetName,
        /// SetIsActive and ApplyAnnotationChanges overwrite it.
        /// </summary>
        Update _updateBuffer;
        public bool SyncingToServer = false;

        public void ApplyAnnotationChanges(AnnotationBaseBlock block)
        {
            // Overwrites any pending update, unlike TrySetUpdateBuffer.
            _updateBuffer = UpdatesFactory.CreateUpdateAddBlock(block);
            ApplyBaseState();
        }

        /// <summary>
        /// The first writer wins until ConsumeUpdateBuffer clears the slot, so later updates
        /// offered meanwhile are dropped.
        /// </summary>
        public void TrySetUpdateBuffer(Update value)
        {
            if (_updateBuffer == null)
            {
                _updateBuffer = value;
            }
        }

        /// <summary>
        /// Read-and-clear, so each pending update is returned once. Returns null when nothing is
        /// pending.
        /// </summary>
        public Update ConsumeUpdateBuffer()
        {
            var returnBuffer = _updateBuffer;
            _updateBuffer = null;
            return returnBuffer;
        }

        /// <summary>
        /// Reads the buffer directly, so call it only while HasPendingUpdate is true.
        /// </summary>
        public UpdatesContentType GetUpdatesContentTypeFromBuffer()
        {
            return _updateBuffer.SubjectContentType;
        }

        public bool HasPendingUpdate => _updateBuffer != null;

        #endregion



        #region Fields
        
        // navigation
        private MelveNexContentBase _thisContent;
        public MelveNexContentBase ThisContent
        {
            get { return _thisContent; }
            set { _thisContent = value; }
        }

        
        /// <summary>
        /// With a linked root state, returns the stored _melveNexContentId if set, otherwise the
        /// content's id. A linked child version returns ChildStateId. Without a link, returns the
        /// raw stored value.
        /// </summary>
        [JsonProperty("id")]
        public string StateId
        {
            get
            {
                var notNull = _thisContent != null;
                var thisStateIsRoot = IsRootVersion;
                var sideContentIdIsNotNull = _melveNexContentId != null;
                if (notNull)
                {
                    if (thisStateIsRoot)
                    {
                        return sideContentIdIsNotNull ? _melveNexContentId : MelveNexContentId;
                    }
                    else
                    {
                        return ChildStateId;
                    }
                }
                else
                {
                    return _melveNexContentId;
                }
            }
            // This setter and the MelveNexContentId setter share _melveNexContentId, so
            // deserializing "id" and "content_id" write the same field and the one read last wins.
            private set => _melveNexContentId = value;
        }

        /// <summary>
        /// For content id "abc" and VersionId 7, this yields "abc-7". Requires ThisContent to be
        /// set.
        /// </summary>
        public string ChildStateId => $"{ThisContent.MelveNexContentId}-{VersionId}";
        
        
        [JsonProperty("content_id")]
        public string MelveNexContentId
        {
            get
            {
                if (_thisContent != null)
                {
                    return ThisContent.MelveNexContentId;
                }
                else
                {
                    return _melveNexContentId;
                }
            }
            private set => _melveNexContentId = value;
        }

        /// <summary>
        /// Same pattern as MelveNexContentId: reads the linked content when present, otherwise the
        /// value stored by deserialization.
        /// </summary>
        [JsonProperty("project")]
        public string SpaceId
        {
            get
            {
                if (_thisContent != null)
                {
                    return ThisContent.SpaceId;
                }
                else
                {
                    return _spaceId;
                }
            }
            private set => _spaceId = value;
        }

        /// <summary>
        /// This is the backing field for both StateId and MelveNexContentId.
        /// </summary>
        public string _melveNexContentId;
        private string _spaceId;
        private string _welveNixResourceId;
        public static string LastModificationUser;

        #endregion

        #region Properties
        [JsonProperty("name")]
        public string Name;
        public long LastModificationTimeStamp;
        
        /// <summary>
        /// Compares by reference against the content's RootState. False when no content is linked.
        /// </summary>
        public bool IsRootVersion
        {
            get => ThisContent != null && ThisContent.RootState == this;
        }

        public BaseState RootState
        {
            get
            {
                if (ThisContent == null) return null;
                return ThisContent.RootState;
            }
        }

        public BaseState ActiveState
        {
            get
            {
                if (ThisContent == null) return null;
                return ThisContent.ActiveState;
            }
        }
        
        /// <summary>
        /// Searches this state's VersioningDataList for the active version and returns -1 when it
        /// is absent. If the active state is the root, its id is parsed as a long, and a
        /// non-numeric id becomes 0. Needs linked content with an active state.
        /// </summary>
        public int ActiveVersionStateIdx
        {
            get
            {
                long versionId;
                List<VersioningData> versioningDaTaList = VersioningDataList;
                if (ActiveState.IsRootVersion)
                {
                    long.TryParse(StateId, out versionId);
                }
                else
                {
                    versionId = ActiveState.VersionId;
                }
                return versioningDaTaList.FindIndex(item => item.VersionId == versionId);
            }
        }

        /// <summary>
        /// Entries are matched by VersionId in ActiveVersionStateIdx.
        /// </summary>
        [JsonProperty("children_state_ts")]
        public List<VersioningData> VersioningDataList = new(); // order must be as new children are appended to the end of the list
        /// <summary>
        /// Null when the active version is not found.
        /// </summary>
        public VersioningData ActiveVersioningData => ActiveVersionStateIdx == -1? null : RootState.VersioningDataList[ActiveVersionStateIdx];

        /// <summary>
        /// Stays -1 until a version id is assigned or deserialized.
        /// </summary>
        [JsonProperty("version_id")]
        private long _versionId = -1;
        public long VersionId
        {
            get => _versionId;
            set => _versionId = value;
        }
        
        private TransformGizmoType _screenTransformGizmoType;
        
        [JsonProperty("isActive")] private bool _isActive = true;
        
        public MelveNexSpace MelveNexSpace => ThisContent.Space;

        #endregion
        #region SerializePropertiesWhenNeeded

        /// <summary>
        /// Json.NET builds instances through this constructor. ThisContent stays null, so the
        /// identity getters return stored fields until LinkStateToMelveNexContent is called.
        /// </summary>
        [JsonConstructor]
        protected BaseState()
        {
        }
        
        public BaseState(MelveNexContentBase melveNexContent)
        {
            LinkStateToMelveNexContent(melveNexContent);
        }

        #region NotSerialized

        /// <summary>
        /// Hashes JToken.FromObject(this) with JTokenEqualityComparer. The hash therefore follows
        /// the serialized properties, including those read through the linked content.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer.GetHashCode(JToken.FromObject(this));
        }

        public bool CompareHash(BaseState stateDataCommon)
        {
            return GetHashCode() == stateDataCommon.GetHashCode();
        }


        #endregion

        #endregion

        #region Actions

        /// <summary>
        /// Overwrites any pending update with a name-change update, raises OnBaseStateChanged, and
        /// returns the new name.
        /// </summary>
        public string SetName(string value)
        {
            Name = value;
            _updateBuffer = UpdatesFactory.CreateUpdateContentNameChanged(this);
            OnBaseStateChanged?.Invoke(this);
            return Name;
        }

        public bool IsActive => _isActive;

        public void SetIsActive(bool value)
        {
            _isActive = value;
            _updateBuffer = UpdatesFactory.CreateUpdateIsActive(this);
            OnBaseStateChanged?.Invoke(this);
        }

        /// <summary>
        /// LastModificationUser is static, so every state reports the same user.
        /// </summary>
        [JsonProperty("user")]
        public string User => LastModificationUser;
        
        /// <summary>
        /// Date and Time are computed from the local clock each time they are read, not stored.
        /// </summary>
        [JsonProperty("last_modification_date")]
        public string Date => DateTime.Now.ToShortDateString();
        
        [JsonProperty("last_modification_time")]
        public string Time => DateTime.Now.ToLongTimeString();
        
        /// <summary>
        /// The getter returns the current UTC time in Unix seconds. The setter, used on
        /// deserialization, writes LastModificationTimeStamp instead, so reading TimeStamp
        /// afterwards does not return the loaded value.
        /// </summary>
        [JsonProperty("time_stamp")]
        public long TimeStamp
        {
            get => new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
            set => LastModificationTimeStamp = value;
        }
        
        /// <summary>
        /// Prefers the Meta of the linked content's annotation. Otherwise it returns the stored
        /// copy, which the setter always writes.
        /// </summary>
        [JsonProperty("annotations_meta")]
        public AnnotationMeta ContentAnnotationMeta
        {
            get
            {
                if(ThisContent != null) 
                {
                    var ga = ThisContent.LinkedAnnotation;
                    if (ga != null)
                    {
                        return ga.Meta;
                    }
                }
                return ContentAnnotationMetaStored;
            }
            set => ContentAnnotationMetaStored = value;
        }
        public AnnotationMeta ContentAnnotationMetaStored;

        /// <summary>
        /// Setter only. Deserializing a true value logs an error and throws, which aborts the load;
        /// false passes through.
        /// </summary>
        [JsonProperty("is_garbage")]
        public bool IsGarbage
        {
            set
            {
                _isGarbage = value; 
                if (_isGarbage)
                {
                    string description = $"Garbage state detected: {ToString()}";
                    Debug.LogError(description );
                    throw new Exception(description);
                }
            }
        }

        bool _isGarbage;
        
        /// <summary>
        /// Only sets ThisContent; nothing on the content side is changed here.
        /// </summary>
        public void LinkStateToMelveNexContent(MelveNexContentBase melveNexContent)
        {
            ThisContent = melveNexContent;
        }

        #endregion

        #region Methods

        /// <summary>
        /// No-op by default. Subclasses override it to copy Unity transforms into their serialized
        /// stores before serializing.
        /// </summary>
        public virtual void UnityTransformsToSerializableObject()
        {
        }

        public virtual void SerializableObjectToUnityTransforms()
        {
        }

        #endregion
    }
}
