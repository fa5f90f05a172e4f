/*
 * A view block that records a camera pose, a thumbnail, a sharing link, a visibility flag and a
 * summon time stamp, serialized through its JsonProperty members. Four transforms work together.
 * UnityTransformsToSerializableObject composes position, rotation and scale onto
 * SerializedTransform and stores its local values, and RebuildBlock applies the stored values
 * back. Setters for shared data queue an update from UpdatesFactory and raise the static
 * OnValuesChanged; the thumbnail id and the thumbnail texture queue nothing. ToBeSummoned reports
 * a summon for ten seconds after its stamp, except on the first read after this block set the
 * stamp itself.
 */
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Blocks;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.MelveNexContent.Blocks
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationViewBlock : AnnotationBaseBlock
    {
        /// <summary>
        /// Written only by SetThumbnailId, which queues no update.
        /// </summary>
        [JsonProperty("thumbnail-id")] private string _thumbnailId;

        [JsonProperty("space_state_version")] public VersioningData SpaceStateVersion;

        /// <summary>
        /// Unix time in milliseconds, compared with UtcNow in ToBeSummoned.
        /// </summary>
        [JsonProperty("to_be_summoned")] private long _toBeSummonedTimeStamp;
        /// <summary>
        /// Not serialized. It is true from SetToBeSummonedTimeStamp until the next ToBeSummoned
        /// read.
        /// </summary>
        private bool _thisUserIsSummoning;

        /// <summary>
        /// Null until a pose is captured or loaded. RebuildBlock leaves the transforms alone while
        /// it is null.
        /// </summary>
        [JsonProperty("camera_transform")] private float[] _cameraProjectRelativeTransformStore;
        private Texture2D _thumbnail;
        /// <summary>
        /// None of the four transforms is assigned in this class. Capture, and rebuild once a pose
        /// is stored, use all of them, so they must be set first.
        /// </summary>
        public Transform PositionTransform;

        // Has to be initialized at creation. For some reason it doesn't work if it is just a property
        public Transform RotationTransform;

        public Transform ScaleTransform;
        public Transform SerializedTransform;

        /// <summary>
        /// Starts false. Visible's setter returns early on an equal value, so setting false on a
        /// new block queues nothing.
        /// </summary>
        [JsonProperty("visible")] private bool _visible;
        public DitherWithDistance Dither;

        public GameObject ModelGameObject;
        public GameObject CameraModelGameObject;
        public GameObject FrustumModelGameObject;

        [JsonProperty("space_scale_mode")] public ProjectScaleMode SpaceScaleMode;

        /// <summary>
        /// The base constructor has already created the ViewBlockControl, so Control is usable
        /// here. SharingLink is set by its field initializer before any constructor body runs.
        /// These hooks make link changes refill the control; the JSON constructor adds none.
        /// </summary>
        public AnnotationViewBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation) : base(baseBlockArgs,
            annotation)
        {
            Control.CodeImage.style.width = 76;
            Control.CodeImage.style.height = 76;
            SharingLink.OnUrlChanged += RebuildGUI;
            SharingLink.OnExpirationChanged += RebuildGUI;
            SharingLink.OnCodeChanged += RebuildGUI;
        }

        [JsonConstructor]
        private AnnotationViewBlock()
        {
        }

        [JsonProperty("sharing_link")] public readonly SharingLink SharingLink = new SharingLink();

        public ViewBlockControl Control => (ViewBlockControl) VisualElement;

        public string ThumbnailId => _thumbnailId;

        public void SetThumbnailId(string value) => _thumbnailId = value;

        /// <summary>
        /// Reading has a side effect: it always clears the own-summon flag. With a stamp of
        /// 1,000,000 ms the window runs until 1,010,000, so the result is true at 1,009,999 and
        /// false at 1,010,000. A block that set the stamp itself reads false once within that
        /// window.
        /// </summary>
        public bool ToBeSummoned
        {
            get
            {
                const int millisecondsToBeSummoned = 10 * 1000;
                var millisecondsNow = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                var toBeSummoned = _toBeSummonedTimeStamp + millisecondsToBeSummoned > millisecondsNow;
                var bShouldSummon = !_thisUserIsSummoning && toBeSummoned;
                _thisUserIsSummoning = false;
                return bShouldSummon;
            }
        }

        public static Action<AnnotationViewBlock> OnValuesChanged;

        /// <summary>
        /// Also writes into the current control, so setting it needs a ViewBlockControl to be
        /// bound.
        /// </summary>
        public Texture2D Thumbnail
        {
            get => _thumbnail;
            set
            {
                _thumbnail = value;
                LinkTexture2DToVisualElement(value);
            }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (value == _visible) return;

                _visible = value;

                TrySetUpdateBuffer(UpdatesFactory.CreateUpdateBlockViewVisible(this));
                OnValuesChanged?.Invoke(this);
            }
        }


        /// <summary>
        /// Marking this block as the summoner makes its next ToBeSummoned read false, while the new
        /// stamp is still queued as an update.
        /// </summary>
        public void SetToBeSummonedTimeStamp(long value)
        {
            _toBeSummonedTimeStamp = value;
            _thisUserIsSummoning = true;
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateBlockViewToBeSummoned(this));
            OnValuesChanged?.Invoke(this);
        }


        /// <summary>
        /// With no control given, it uses VisualElement, which is the temporary control while one
        /// is bound.
        /// </summary>
        public void LinkTexture2DToVisualElement(Texture2D texture2D, ViewBlockControl viewBlockControl = null)
        {
            viewBlockControl ??= (ViewBlockControl) VisualElement;
            viewBlockControl.Thumbnail.style.backgroundImage = texture2D;
        }

        /// <summary>
        /// True for any Url other than the empty string.
        /// </summary>
        public bool HasBeenShared => !SharingLink.Url.Equals("");

        /// <summary>
        /// Queues a sharing-link update on demand. The SharingLink hooks in the constructor only
        /// refill the control.
        /// </summary>
        public void QueueSharingLinkUpdate()
        {
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateBlockViewSharingLink(this));
            OnValuesChanged?.Invoke(this);
        }

        /// <summary>
        /// Takes the world position from PositionTransform, the world rotation from
        /// RotationTransform and the local scale from ScaleTransform. It then stores
        /// SerializedTransform's values relative to its parent.
        /// </summary>
        public override void UnityTransformsToSerializableObject()
        {
            SerializedTransform.SetPositionAndRotation(PositionTransform.transform.position,
                RotationTransform.rotation);
            SerializedTransform.localScale = ScaleTransform.localScale;
            _cameraProjectRelativeTransformStore = GameObjectsUtilities.SerializableObjectFromLocalTransform(SerializedTransform);

            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateBlockViewCaptured(this));
            OnValuesChanged?.Invoke(this);
        }

        /// <summary>
        /// The base call refills the control before the pose is restored. The stored local values
        /// are then copied onto the three working transforms.
        /// </summary>
        public override void RebuildBlock()
        {
            base.RebuildBlock();
            if (_cameraProjectRelativeTransformStore != null)
            {
                GameObjectsUtilities.SetTransformFromSerializedObject(SerializedTransform,
                    _cameraProjectRelativeTransformStore);

                PositionTransform.localPosition = SerializedTransform.localPosition;
                RotationTransform.localRotation = SerializedTransform.localRotation;
                ScaleTransform.localScale = SerializedTransform.localScale;

            }

            OnValuesChanged?.Invoke(this);
        }

        /// <summary>
        /// Pushes the thumbnail first, then lets the control read everything else from this block.
        /// </summary>
        public override void RebuildGUI()
        {
            if (VisualElement == null) return;
            LinkTexture2DToVisualElement(Thumbnail);
            Control.UpdateControl(this);
        }
    }
}
