/*
 * Models one space: a scene node built from server metadata that owns a pivot object, a child
 * container for its contents, a bounding box, a state object and a registry of contained content.
 * Spaces form a tree through ParentSpace and SetParent, with a user space at the top, and root,
 * depth and ancestry queries walk that chain upward. The constructor builds the game objects in a
 * fixed order and registers the space in its own content dictionary, which Dispose skips when it
 * tears the contents down. Box placement and size come from the metadata's extent and scaling
 * parameters, and the pivot modifier is refreshed after each placement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.MelveNexContent.Space;
using MelveNex.Core.Data.GeoReferencing;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using WelveNia;
using WelveNia.Advanced;
using Humanizer;
using ProjNet.CoordinateSystems;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UIElements;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using BrainFailProductions.PivotModderRuntime;
using Microsoft.MixedReality.Toolkit.UI;
using Newtonsoft.Json;

using CoordinateSystem = ProjNet.CoordinateSystems.CoordinateSystem;

namespace MelveNex.Core.Data.MelveNexContent
{
    public sealed class MelveNexSpace : MelveNexContentBase
    {
        public SpaceMetaData MetaData;
        public GameObject BoundsMin;
        public GameObject BoundsMax;
        public ExplorerGroup ExplorerVisualElement;
        public CoordinateReferenceSystem CoordinateSystem;
        public CoordinateReferenceSystem _CoordinateSystem;
        public readonly MelveNexSpaceContents Contents;
        public Dictionary<string, AnnotationBaseBlock> loadedBlockDictionary;

        public readonly SpaceUpdatesManager SpaceUpdatesManager;

        public override MelveNexContentType Type => MelveNexContentType.Space;

        public override BaseState BaseState
        {
            // Base-typed state access maps onto SpaceState, and the setter casts, so only a
            // SpaceState can be assigned.
            get => SpaceState;
            protected set => SpaceState = (SpaceState)value;
        }

        public SpaceState SpaceState { get; private set; }
        public override string Name => MetaData.RemoteName;

        public String SpaceId
        {
            get => MetaData.SpaceId;
            // The setter writes the id into the project item and the data hasher, while the getter
            // reads MetaData.SpaceId.
            set
            {
                MetaData.AvailableProjectItem.SpaceId = value;
                DataHasher.SpaceId = value;
            }
        }

        public override string MelveNexContentId => SpaceId;

        public Modifiers.ScalingParam ScalingParam => MetaData.SpaceExtent.ScalingParam;

        /// <summary>
        /// Box size in scene units is the server bounds size times the extent's scale; for example,
        /// a bounds size of (1000, 500, 200) with a scale of 0.01 gives (10, 5, 2).
        /// </summary>
        public Vector3 BoxScale => ScalingParam.Scale * Bounds.size;

        public Dictionary<string, MelveNexContentBase> DownTreeContents => Contents.DownTreeContentDictionary;


        public List<MelveNexSpace> DownTreeSpaces => Contents.DownTreeSpaces;

        /// <summary>
        /// This list is built fresh on every read, so each access walks all descendant spaces.
        /// </summary>
        public List<string> DownTreeSpaceIds => DownTreeSpaces.Select(space => space.SpaceId).ToList();

        public ProjectScaleMode ProjectScaleMode = ProjectScaleMode.ModelScale;

        /// <summary>
        /// True while the space's id is among the loaded spaces.
        /// </summary>
        public bool Loaded => global::MelveNex.Core.GlobalAppState.LoadedSpaces.IsLoaded(this);

        /// <summary>
        /// This is the halfway point between the two box corner markers in world space, and it
        /// needs BoundsMin and BoundsMax, which only non-user spaces set.
        /// </summary>
        public Vector3 MidPoint => BoundsMin.transform.position + (BoundsMax.transform.position - BoundsMin.transform.position) / 2;

        /// <summary>
        /// These are explorer list views keyed by content type; Contents.Add reads them to attach a
        /// list view to new content.
        /// </summary>
        public readonly Dictionary<MelveNexContentType, ListView> ExplorerLists = new();

        /// <summary>
        /// Gathers blocks from the annotations linked to content in this space's own Dictionary, in
        /// dictionary order. Content without a linked annotation adds nothing, and an annotation
        /// linked from two contents adds its blocks twice.
        /// </summary>
        public List<AnnotationBaseBlock> GetAllBlocks()
        {
            var annotations = new List<MelveNexAnnotation>();
            annotations.AddRange(Contents.Dictionary.Values
                .Where(content => content.LinkedAnnotation != null)
                .Select(content => content.LinkedAnnotation));

            var blocks = new List<AnnotationBaseBlock>();
            foreach (var annotation in annotations)
            {
                blocks.AddRange(annotation.Blocks);
            }

            return blocks;
        }

        /// <summary>
        /// When two blocks share a WelveNixResourceId, the later one in GetAllBlocks order replaces
        /// the earlier one.
        /// </summary>
        public Dictionary<string, AnnotationBaseBlock> GetDictionaryOfAllBlocks()
        {
            var blocks = GetAllBlocks();
            var dictionary = new Dictionary<string, AnnotationBaseBlock>();

            foreach (var block in blocks)
            {
                dictionary[block.WelveNixResourceId] = block;
            }

            return dictionary;
        }


        /// <summary>
        /// Setting a new volume turns off the previous active one, but only volumes of type Normal
        /// are stored, so a non-Normal value deactivates the old volume and leaves the stored
        /// reference unchanged.
        /// </summary>
        public MelveNexVolume ActiveMelveNexVolume
        {
            set
            {
                if (_activeMelveNexVolume != null && (_activeMelveNexVolume != value))
                {
                    _activeMelveNexVolume.BaseState.SetIsActive(false);
                }

                if (value.volumeType == MelveNexVolume.VolumeType.Normal)
                    _activeMelveNexVolume = value;
            }
        }


        private MelveNexVolume _activeMelveNexVolume = null;
        private int _spaceDepth = 0;

        public MelveNexSpace RootSpace => FindRootSpace(true);
        /// <summary>
        /// Runs FindRootSpace, which resets this space's counter and increments it once before
        /// handing the walk to the parent, and returns that counter less one.
        /// </summary>
        public int SpaceDepth
        {
            get
            {
                var s = FindRootSpace(true);
                return _spaceDepth - 1;
            }
        }

        /// <summary>
        /// This stays null until SetParent runs.
        /// </summary>
        public MelveNexSpace ParentSpace = null;
        public readonly bool IsUserSpace = false;

        public readonly GameObject PivotGameObject; //this contains the the container and all its transformation

        public readonly SpaceBox Box;

        /// <summary>
        /// True for a space whose parent is the user space, and also for a user space that has a
        /// parent; it is false while ParentSpace is null, as during construction.
        /// </summary>
        public bool IsRootSpace => ParentSpace != null && (IsUserSpace || ParentSpace.IsUserSpace);

        public GameObject ContainerGameObject => GameObject; //this contains all transformations applied in annotations
        public Transform ContainerTransform => GameObject.transform; //this contains all transformations applied in annotations


        public Transform PivotTransform => PivotGameObject.transform; //this contains the the container and all its transformation

        public override Transform Transform => PivotTransform;

        /// <summary>
        /// These counts are not changed in this class, and the space reports a pressed or focused
        /// interactable while the matching count is above zero.
        /// </summary>
        public int PressedInteractableCount = 0;
        public int FocusedInteractableCount = 0;
        public bool ContainsPressedInteractable => PressedInteractableCount > 0;
        public bool ContainsFocusedInteractable => FocusedInteractableCount > 0;

        public Bounds Bounds => MetaData.SpaceExtent.Bounds;
        public float[] Extent => MetaData.SpaceExtent.ServerExtent;

        private bool _selectionBlockedByBox = true;

        /// <summary>
        /// Changing the value flips the box collider's triangle winding once, and assigning the
        /// current value again leaves the mesh alone, so the mesh orientation stays paired with the
        /// flag.
        /// </summary>
        public bool SelectionBlockedByBox
        {
            get => _selectionBlockedByBox;
            set
            {
                if (value != _selectionBlockedByBox) Box.ReverseColliderMesh();
                _selectionBlockedByBox = value;
            }
        }

        //Should be used to put a space on AvailableProject on SpacesManager when we are constructing the spaces from the server
        public MelveNexSpace(SpaceMetaData metaData, bool isUserSpace = false) : base("", 0)
        {
            MetaData = metaData;
            MetaData.Space = this;
            

            SpaceUpdatesManager = new SpaceUpdatesManager(metaData.SpaceId, metaData.AvailableProjectItem.OriginalOwnerId, this);

            Contents = new MelveNexSpaceContents(this);


            // IsUserSpace must be set before SetupSpaceInteraction and
            // ApplySpaceExtentToGameObject, because both branch on it.
            IsUserSpace = isUserSpace;
            Space = this;
            Name = metaData.AvailableProjectItem.Name;


            var pivotGameObject =
                UnityEngine.Object.Instantiate(MelveNexLoader.SpacePrefab); //This define the space's scale and transformation

            var container =
                pivotGameObject.transform.GetChild(0).gameObject; //this is the transform that contains children
            SetupCoreComponents(container);
            WorldInteractableData = container.GetComponent<MelveNexWorldInteractableData>();

            pivotGameObject.name = Name + " Pivot";
            GameObject.name = Name + " Container";

            PivotGameObject = pivotGameObject;

            // The box comes from the helper component on the container and must be assigned before
            // SetupSpaceInteraction, which either hides it or reads its corner markers.
            var helperComponent = GameObject.GetComponent<SpaceHelperComponent>();
            Box = helperComponent.box;
            Box.Space = this;
            if (isUserSpace) Box.gameObject.SetActive(false);
            SetupSpaceInteraction();
            // ParentSpace is still null here, so IsRootSpace is false and the box is moved to the
            // scaled bounds center.
            ApplySpaceExtentToGameObject(this, Box.gameObject);
            
            DataHasher.SpaceId = SpaceId;
            // The space registers itself in its own content dictionary, and Dispose skips this
            // entry.
            Contents.Dictionary.Add(MelveNexContentId, this);
            // The state is created only after DataHasher has received the id.
            SpaceState = new SpaceState(this, DataHasher);
            RootState = SpaceState;
            return;

            void SetupSpaceInteraction()
            {
                // User spaces get no world interaction and no visible box, and they never set
                // BoundsMin or BoundsMax.
                if (IsUserSpace)
                {
                    WorldInteractableData.enabled = false;
                    Box.gameObject.SetActive(false);
                    return;
                }

                // Off mobile, selection is unblocked at once, and because the field starts true
                // this flips the collider winding once. On mobile the box keeps blocking until
                // SpaceBox.Update finds the camera inside.
                if (AppConfig.Platform != Platform.Mobile)
                {
                    SelectionBlockedByBox = false;
                }
                //Extend Space Bounds for interaction purpose
                BoundsMin = Box.minPoint;
                BoundsMax = Box.maxPoint;
            }
        }

        /// <summary>
        /// Destroys the pivot, which carries the container as its child, then disposes every
        /// registered content except the space itself and clears the collections. An exception is
        /// logged and not rethrown, so the steps after the failure are skipped.
        /// </summary>
        public override void Dispose()
        {
            // Dispose of MelveNexSpace-specific resources
            try
            {
                // Destroy the main transform object (the Pivot)
                GameObject.Destroy(PivotGameObject);
               
                
                // Recursively dispose all contents
                Contents.Dictionary.Values.ToList().ForEach(content =>
                {
                    if (content == this) return; //Don't remove yourself (needed for space reload)
                    content.Dispose();
                });


                // Clear all collections
               Contents.Dictionary.Clear();
               Contents.StaticMeshes.Clear();
               Contents.Volumes.Clear();
               Contents.Well.Clear();
               Contents.WellTubes.Clear();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }


        /// <summary>
        /// This is the only method that should be used to add content to the space lists. Do this after instantiating the content or loading from server
        /// </summary>
        /// <param name="parentSpace"></param>
        public void SetParent(MelveNexSpace parentSpace)
        {
            // ParentSpace must be set before Contents.Add so that the down-tree propagation in Add
            // can climb from this space to every ancestor.
            ParentSpace = parentSpace;
            // Parenting the pivot under the parent's container makes the parent's annotation
            // transforms apply to this space.
            PivotGameObject.transform.SetParent(parentSpace.ContainerTransform);
            parentSpace.Contents.Add(this);
        }

        public void SetBoundingBox()
        {
            ApplySpaceExtentToGameObject(this, Box.gameObject);
        }


        /// <summary>
        /// Non-root spaces move the box to the bounds center passed through TranslateAndScale with
        /// the extent's shift and scale, while root spaces keep the box's position. The box size is
        /// BoxScale converted from world to local scale, and the pivot modifier then follows the
        /// new box.
        /// </summary>
        public static void ApplySpaceExtentToGameObject(MelveNexSpace melveNexSpace, GameObject boxGameObject)
        {
            
            var objectTransform = boxGameObject.transform;
            if (!melveNexSpace.IsRootSpace)
            {
                Vector3 position = Modifiers.ModifierBase.TranslateAndScale(melveNexSpace.Bounds.center,
                    melveNexSpace.ScalingParam.Shift, melveNexSpace.ScalingParam.Scale);
                objectTransform.position = position;
            }

            var boundsSize = melveNexSpace.BoxScale;
            GameObjectsUtilities.SetLocalScaleFromGlobal(ref objectTransform, boundsSize);

            melveNexSpace.UpdatePivotModifier();
        }


        /// <summary>
        /// Moves the owning space's pivot onto the box's world position, then copies the
        /// transform's position, rotation and scale into the pivot modifier, with scaleScalar
        /// taking only the x component. Nothing happens when there is no pivot modifier.
        /// </summary>
        private void UpdatePivotModifier()
        {
            if (ContentMeta.PivotModifier == null)
                return;
            var position = _space.Box.transform.position;
            PivotModderRuntime.MovePivot(_space.PivotGameObject, position, false);
            var scale = Transform.localScale;
            ContentMeta.PivotModifier.Position = Transform.position;
            ContentMeta.PivotModifier.Rotation = Transform.eulerAngles;
            ContentMeta.PivotModifier.scaleVector3 = scale;
            ContentMeta.PivotModifier.scaleScalar = scale.x;
        }

        public void AddContent(MelveNexContentBase content)
        {
            Contents.Add(content);
        }

        /// <summary>
        /// Climbs through parents until it reaches the one whose parent is the user space and
        /// returns it, and each level increments its own _spaceDepth. Called on a user space, it
        /// logs an error and returns null.
        /// </summary>
        private MelveNexSpace FindRootSpace(bool resetCounter = true)
        {
            if (IsUserSpace)
            {
                Debug.LogError(
                    "UserSpace does not have root space by definition. Are you sure you are looking for the root space?");
                return null;
            }

            if (resetCounter) _spaceDepth = 0;
            _spaceDepth++;


            return ParentSpace.IsUserSpace ? this : ParentSpace.FindRootSpace(false);
        }

        /// <summary>
        /// True when parentSpace is any ancestor, not only the direct parent. It is false for the
        /// space itself and for a null argument, because the loop stops before comparing against a
        /// null parent.
        /// </summary>
        public bool IsChildOf(MelveNexSpace parentSpace)
        {
            for (MelveNexSpace child = this; child.ParentSpace != null; child = child.ParentSpace)
            {
                if (child.ParentSpace == parentSpace)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts the parent links up to the topmost space; for example, in the chain user space,
        /// A, B, space B gives 2, A gives 1 and the user space gives 0.
        /// </summary>
        public int AncestorSpaceCount()
        {
            var count = 0;
            for (MelveNexSpace child = this; child.ParentSpace != null; child = child.ParentSpace)
            {
                count++;
            }

            return count;
        }

        /// <summary>
        /// This is a mock Space for when we are definig the Dedicated Server
        /// </summary>
        /// <param name="allocationSpaceId"></param>
        public MelveNexSpace(string allocationSpaceId) : base(allocationSpaceId, 0)
        {
            Debug.LogWarning("creating a Mock GempPlaySpace! this should only be done for the dedicated Server!");
            // Only the pivot is created, so metadata, contents, box and state remain unset in this
            // mock.
            PivotGameObject = new GameObject("MockMelveNexSpacePivot");
        }
    }
}
