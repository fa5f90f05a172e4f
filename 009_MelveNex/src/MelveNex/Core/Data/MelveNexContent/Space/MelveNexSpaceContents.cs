/*
 * Holds everything registered under one space: a typed list per content kind, a dictionary of this
 * space's own content by id, and a down-tree dictionary that also receives content added anywhere
 * below. Add routes content to its list and to the matching address list in the space metadata,
 * keeps the lists sorted by name and pushes the entry into every ancestor's down-tree dictionary.
 * GetContentFromTree walks child-space lists recursively to collect one content type across the
 * subtree, and Remove undoes this space's list, dictionary and address entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.MelveNexContent.Space
{
    public class MelveNexSpaceContents
    {
        public readonly List<MelveNexSpace> Spaces = new();
        public readonly List<MelveNexStaticMeshData> StaticMeshes = new();
        public readonly List<MelveNexVolume> Volumes = new();
        public readonly List<MelveNexWell> Well = new();
        public readonly List<MelveNexWellTubes> WellTubes = new();
        public readonly List<MelveNexGeoModel> GeoModels = new();
        public readonly List<MelveNexObject3D> Objects3D = new();
        public readonly List<MelveNexClippingPrimitive> ClippingPrimitives = new();
        /// <summary>
        /// This holds content ids of this space only, and the first entry for an id is kept.
        /// </summary>
        public readonly Dictionary<string, MelveNexContentBase> Dictionary = new();

        /// <summary>
        /// This also includes content from descendant spaces, and a repeated id replaces the
        /// earlier entry.
        /// </summary>
        public readonly Dictionary<string, MelveNexContentBase> DownTreeContentDictionary = new();
        private readonly MelveNexSpace _space;

        public MelveNexSpaceContents(MelveNexSpace space)
        {
            _space = space;
        }
        
        public List<MelveNexSpace> DownTreeSpaces => GetContentFromTree<MelveNexSpace>();

        
        /// <summary>
        /// Picks the typed list by the type's simple name, and types without a case, such as
        /// MelveNexClippingPrimitive, give null.
        /// </summary>
        private List<T> GetContentList<T>(MelveNexSpace space) where T : MelveNexContentBase
        {
            return typeof(T).Name switch
            {
                "MelveNexStaticMeshData" => space.Contents.StaticMeshes as List<T>,
                "MelveNexVolume" => space.Contents.Volumes as List<T>,
                "MelveNexWell" => space.Contents.Well as List<T>,
                "MelveNexWellTubes" => space.Contents.WellTubes as List<T>,
                "MelveNexSpace" => space.Contents.Spaces as List<T>,
                "MelveNexGeoModel" => space.Contents.GeoModels as List<T>,
                "MelveNexObject3D" => space.Contents.Objects3D as List<T>,
                _ => null
            };
        }

        /// <summary>
        /// Collects this space's list first, then goes depth-first through child spaces. With
        /// children A and B, where A holds C, the order is this space's items, then A's, C's and
        /// B's, so for T = MelveNexSpace the result is A, B, C.
        /// </summary>
        public List<T> GetContentFromTree<T>() where T : MelveNexContentBase
        {
            List<T> contents = new();
            var rootSpace = _space;
            contents.AddRange(GetContentList<T>(rootSpace));
            ExtractAllContent(rootSpace, contents);
            return contents;

            void ExtractAllContent(MelveNexSpace thisSpace, List<T> melveNexContentBases)
            {
                foreach (var space in thisSpace.Contents.Spaces)
                {
                    melveNexContentBases.AddRange(GetContentList<T>(space));
                    ExtractAllContent(space, melveNexContentBases);
                }
            }
        }


        /// <summary>
        /// Calls Add again with the concrete type as the generic argument so that the typed-list
        /// cast in SwitchOnContentTypeAndSetSpaceToParentBreadcrumb matches; a
        /// List&lt;MelveNexVolume&gt; cast as List&lt;MelveNexContentBase&gt; would be null. It
        /// returns false for unlisted types.
        /// </summary>
        private bool AddAsContentType(MelveNexContentBase content)
        {
            switch (content)
            {
                case MelveNexSpace item: Add(item); return true;
                case MelveNexGeoModel item: Add(item); return true;
                case MelveNexStaticMeshData item: Add(item); return true;
                case MelveNexVolume item: Add(item); return true;
                case MelveNexWell item: Add(item); return true;
                case MelveNexWellTubes item: Add(item); return true;
                case MelveNexObject3D item: Add(item); return true;
                case MelveNexClippingPrimitive item: Add(item); return true;
                default: return false;
            }
        }

        public void Add<TMelveNex>(TMelveNex content) where TMelveNex : MelveNexContentBase
        {
            // Calls already made with a concrete type skip this step, which stops the re-dispatch
            // from looping.
            if (typeof(TMelveNex) == typeof(MelveNexContentBase) && AddAsContentType(content))
                return;
            var type = content.Type;
            MelveNexSpace space = null;
            // A space's Space is itself, and all other content belongs to the space that owns this
            // container.
            switch (content)
            {
                case MelveNexSpace melveNexSpace:
                    space = melveNexSpace;
                    break;
                case MelveNexAnnotation:
                    Debug.LogError("Deprecation. We should not add annotations here anymore. Ask Jordan");
                    break;
                default:
                    space = _space;
                    break;
            }


            // Space must be set before the switch below, because the switch reads the address list
            // from content.Space's metadata.
            content.Space = space;
            content.Breadcrumbs.ParentBreadcrumb = _space;
            
            if (space.ExplorerLists.TryGetValue(type, out var listView))
            {
                content.ExplorerListView = listView;
            }

            var melveNexContentId = content.MelveNexContentId;
            SwitchOnContentTypeAndSetSpaceToParentBreadcrumb(content, out var contentList, out var addressesList);
            contentList.Add(content);
            // The list is re-sorted on every add using ordinal comparison, so uppercase names come
            // before lowercase ones; for example, 'Zeta' sorts ahead of 'alpha'.
            contentList.Sort((a, b) => String.Compare(a.Name, b.Name, StringComparison.Ordinal));

            // Climbs from the given space through each ancestor, replacing any same-id entry in
            // their down-tree dictionaries, and stops at a space with no parent.
            void AddContentToAllParentDictionaries(MelveNexSpace space)
            {
                var parentSpace = space.ParentSpace;
                if (parentSpace == null)
                    return;

                if (parentSpace.Contents.DownTreeContentDictionary.ContainsKey(melveNexContentId))
                {
                    parentSpace.Contents.DownTreeContentDictionary.Remove(melveNexContentId);
                }
                parentSpace.Contents.DownTreeContentDictionary.Add(melveNexContentId, content);

                AddContentToAllParentDictionaries(parentSpace);
            }
            
            Dictionary.TryAdd(melveNexContentId, content);
            
            if (DownTreeContentDictionary.ContainsKey(melveNexContentId))
            {
                DownTreeContentDictionary.Remove(melveNexContentId);
            }            
            DownTreeContentDictionary.Add(melveNexContentId, content);
            
            // For a child space the climb starts at its ParentSpace, which SetParent has set to
            // this container's space, so that dictionary is written twice. For other content the
            // climb starts above this space.
            AddContentToAllParentDictionaries(space);

            var address = content.DataId;
            // Each address is stored only once.
            if (!addressesList.Contains(address))
                addressesList.Add(address);
        }

        /// <summary>
        /// Re-sorts the content's type list by ordinal name without adding anything.
        /// </summary>
        public void SortList<TMelveNex>(TMelveNex content) where TMelveNex : MelveNexContentBase
        {
           
            SwitchOnContentTypeAndSetSpaceToParentBreadcrumb(content, out var contentList, out var addressesList);
            contentList.Sort((a, b) => String.Compare(a.Name, b.Name, StringComparison.Ordinal));

        }

        public void AddRange<TMelveNex>(IEnumerable<TMelveNex> melveNexContentCollection)
            where TMelveNex : MelveNexContentBase
        {
            foreach (var content in melveNexContentCollection) Add(content);
        }

        /// <summary>
        /// Flags the content as removed and drops it from this space's type list, Dictionary and
        /// address list.
        /// </summary>
        public void Remove<TMelveNex>(TMelveNex contentToBeRemovedFromThis) where TMelveNex : MelveNexContentBase
        {
            SwitchOnContentTypeAndSetSpaceToParentBreadcrumb(contentToBeRemovedFromThis, out var contentList,
                out var addressesList);

            contentToBeRemovedFromThis.HasBeenRemoved = true;

            contentList.Remove(contentToBeRemovedFromThis);
            Dictionary.Remove(contentToBeRemovedFromThis.MelveNexContentId);
            addressesList.Remove(contentToBeRemovedFromThis.DataId);
        }

        /// <summary>
        /// Maps content to its typed list and address list. For a contained space the address list
        /// is that space's own ChildrenSpacesId, wells and well tubes share WellsDataAddresses, and
        /// unlisted types throw ArgumentOutOfRangeException.
        /// </summary>
        private void SwitchOnContentTypeAndSetSpaceToParentBreadcrumb<TMelveNex>(TMelveNex content,
            out List<TMelveNex> contentList,
            out List<string> addressesList) where TMelveNex : MelveNexContentBase
        {
            switch (content)
            {
                case MelveNexSpace containedSpace:
                    contentList = Spaces as List<TMelveNex>;
                    addressesList = containedSpace.MetaData.Addresses.ChildrenSpacesId;
                    break;
                case MelveNexGeoModel melveNexGeoModel:
                    contentList = GeoModels as List<TMelveNex>;
                    addressesList = melveNexGeoModel.Space.MetaData.Addresses.GeoModelAddressesStore;
                    break;
                case MelveNexStaticMeshData staticMesh:
                    contentList = StaticMeshes as List<TMelveNex>;
                    addressesList = staticMesh.Space.MetaData.StaticMeshesDataAddresses;
                    break;
                case MelveNexVolume volume:
                    contentList = Volumes as List<TMelveNex>;
                    addressesList = volume.Space.MetaData.VolumeAddresses;
                    break;
                case MelveNexWell wellData:
                    contentList = Well as List<TMelveNex>;
                    addressesList = wellData.Space.MetaData.WellsDataAddresses;
                    break;
                case MelveNexWellTubes wellData:
                    contentList = WellTubes as List<TMelveNex>;
                    addressesList = wellData.Space.MetaData.WellsDataAddresses;
                    break;
                case MelveNexObject3D object3D:
                    contentList = Objects3D as List<TMelveNex>;
                    addressesList = object3D.Space.MetaData.Object3DAddresses;
                    break;
                case MelveNexClippingPrimitive clippingPrimitive:
                    contentList = ClippingPrimitives as List<TMelveNex>;
                    addressesList = clippingPrimitive.Space.MetaData.Addresses.ClippingPrimitivesAddressesStore;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(content), content, null);
            }
        }
    }
}
