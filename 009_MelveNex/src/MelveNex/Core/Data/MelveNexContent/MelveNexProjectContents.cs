/*
 * Keeps the registry of content owned by one space and links it into the space tree. Add and
 * Remove keep several things in step for each item: the typed list, the id tables, the owning
 * space's metadata address list, and the down-tree tables of ancestor spaces reached through
 * ParentSpace. Both depend on SwitchOnContentTypeAndSetSpaceToParentBreadcrumb, which picks the
 * list, address list and update category for a content type. The DownTree properties instead walk
 * the child spaces' registries recursively on every read. Added and removed items are reported
 * through Update.CreateAndSetPage while the user is signed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.Updates;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    public class MelveNexProjectContents
    {
        /// <summary>
        /// Each of these reads walks the whole subtree again and returns a new list, so reading one
        /// inside a loop repeats the full walk every time.
        /// </summary>
        public List<MelveNexSpace> DownTreeSpaces => GetContentFromTree<MelveNexSpace>();
        public List<MelveNexAnnotation> DownTreeAnnotations => GetContentFromTree<MelveNexAnnotation>();
        public List<MelveNexProbe> DownTreeProbes => GetContentFromTree<MelveNexProbe>();
        public List<MelveNexStaticMeshData> DownTreeStaticMeshes => GetContentFromTree<MelveNexStaticMeshData>();
        public List<MelveNexVolume> DownTreeVolumes => GetContentFromTree<MelveNexVolume>();
        public List<MelveNexWell> DownTreeWellCollars => GetContentFromTree<MelveNexWell>();
        public List<MelveNexWellTubes> DownTreeWellTubes => GetContentFromTree<MelveNexWellTubes>();
        public List<MelveNexClippingPrimitive> DownTreeClippingPrimitives => GetContentFromTree<MelveNexClippingPrimitive>();

        /// <summary>
        /// Items owned directly by this space, one list per content type; Add and Remove pick the
        /// list through the type switch below.
        /// </summary>
        public readonly List<MelveNexSpace> Spaces = new List<MelveNexSpace>();
        public readonly List<MelveNexAnnotation> Annotations = new List<MelveNexAnnotation>();
        public readonly List<MelveNexProbe> Probes = new List<MelveNexProbe>();
        public List<MelveNexStaticMeshData> StaticMeshes = new List<MelveNexStaticMeshData>();
        public readonly List<MelveNexVolume> Volumes = new List<MelveNexVolume>();
        public readonly List<MelveNexWell> Well = new List<MelveNexWell>();
        public readonly List<MelveNexWellTubes> WellTubes = new List<MelveNexWellTubes>();
        public readonly List<MelveNexClippingPrimitive> ClippingPrimitives = new List<MelveNexClippingPrimitive>();



        /// <summary>
        /// Lookup by MelveNexContentId for items registered in this space only; annotations are
        /// never entered here.
        /// </summary>
        public readonly Dictionary<string, MelveNexContentBase> Dictionary = new Dictionary<string, MelveNexContentBase>();
        /// <summary>
        /// Lookup by MelveNexContentId covering this space's items plus those of descendant spaces,
        /// because Add on a child registry also writes into every ancestor's copy of this table.
        /// </summary>
        public readonly Dictionary<string, MelveNexContentBase> DownTreeContentDictionary = new Dictionary<string, MelveNexContentBase>();
        /// <summary>
        /// The space that owns this registry; non-space items added here are assigned to it, and
        /// every address list is taken from its metadata.
        /// </summary>
        private readonly MelveNexSpace _space;

        public SpaceUpdatesManager UpdatesCollection;



        public MelveNexProjectContents(MelveNexSpace space)
        {
            _space = space;
        }

        /// <summary>
        /// Maps T to the matching list on the given space's registry by comparing the type's simple
        /// name. The cast succeeds because each list's element type equals T; a type not listed
        /// here, such as the base class, yields null.
        /// </summary>
        private List<T> GetContentList<T>(MelveNexSpace space) where T : MelveNexContentBase
        {
        switch (typeof(T).Name)
            {
                case "MelveNexAnnotation":
                    return space.Contents.Annotations as List<T>;

                case "MelveNexProbe":
                    return space.Contents.Probes as List<T>;
                    
                case "MelveNexStaticMeshData":
                    return space.Contents.StaticMeshes as List<T>;

                case "MelveNexVolume":
                    return space.Contents.Volumes as List<T>;

                case "MelveNexWell":
                    return space.Contents.Well as List<T>;

                case "MelveNexWellTubes":
                    return space.Contents.WellTubes as List<T>;

                case "MelveNexClippingPrimitive":
                    return space.Contents.ClippingPrimitives as List<T>;

                case "MelveNexSpace":
                    return space.Contents.Spaces as List<T>;

                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Collects T items from the owning space and from every descendant space, depth first,
        /// with each parent before its children. Example: space A has children B and D, and B has
        /// child C; the result holds A's items, then B's, then C's, then D's.
        /// </summary>
        public List<T> GetContentFromTree<T>() where T : MelveNexContentBase
        {
            var bottomSpaceContentList = new List<T>();
            var baseSpace = _space;
            
            bottomSpaceContentList.AddRange(GetContentList<T>(baseSpace));
            
            ExtractAllContent(baseSpace, bottomSpaceContentList);
            
            return bottomSpaceContentList;

            // Recurses through each child's own registry and stops at spaces with no children.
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
        /// Called each time any new content is inserted into any space. It adds content to all
        /// parent space dictionaries for optimization sake
        /// </summary>
        public void Add(MelveNexContentBase content, bool addToLists = true)
        {
            MelveNexContentType type = content.Type;
            MelveNexSpace contentSpace = null;

            // A space being added becomes its own content space, so its Space, hasher id and
            // explorer list come from the new space itself; any other item belongs to this
            // registry's space.
            if (content is MelveNexSpace melveNexSpace) 
                contentSpace = melveNexSpace;
            else
                contentSpace = _space;
            
            content.Space = contentSpace;
            content.DataHasher.SpaceId = contentSpace.ProjectId;
            
            // If the space has no explorer list for this type, ExplorerListView is left as it was.
            if(contentSpace.ExplorerLists.ContainsKey(type))
            content.ExplorerListView = contentSpace.ExplorerLists[type];
            
            string cockroachDbId = content.DataId;
            string melveNexDbId = content.MelveNexContentId;

            // Walks up through ParentSpace from the given space, replacing any entry under the
            // same id so that each ancestor points to this newest object. Recursion stops at the
            // root, whose ParentSpace is null.
            void AddContentToAllParentDictionaries(MelveNexSpace space)
            {
                var parentSpace = space.ParentSpace;

                if (parentSpace == null) return;
                
                    if (parentSpace.Contents.DownTreeContentDictionary.ContainsKey(melveNexDbId))
                    parentSpace.Contents.DownTreeContentDictionary.Remove(melveNexDbId);
                    
                    parentSpace.Contents.DownTreeContentDictionary.Add(melveNexDbId, content);

                AddContentToAllParentDictionaries(parentSpace);
            }

            // This must run before the list and address updates below, since it supplies both
            // lists. For most types it also points the item's parent breadcrumb at this space.
            SwitchOnContentTypeAndSetSpaceToParentBreadcrumb(content, type,
                out var contentList, out var addressesList, out var updateType);

            // With addToLists false, the item still enters the id tables and address list but not
            // its typed list, so ToEnumerable and the DownTree properties do not return it.
            if(addToLists) 
                contentList.Add(content);
    
            // The first entry for an id wins in Dictionary, while DownTreeContentDictionary below
            // always takes the newest. An annotation has its annotated content's id, so it stays
            // out of these tables and lookups by that id keep finding the content.
            if (content is not MelveNexAnnotation)
            {
            if(!Dictionary.ContainsKey(melveNexDbId))
            Dictionary.Add(melveNexDbId, content);

            if(DownTreeContentDictionary.ContainsKey(melveNexDbId))
            DownTreeContentDictionary.Remove(melveNexDbId);
            
            DownTreeContentDictionary.Add(melveNexDbId, content);

            AddContentToAllParentDictionaries(contentSpace);
            }

            // Address lists hold DataId, not MelveNexContentId, and stay free of duplicates;
            // re-adding an item whose DataId is already present leaves the list unchanged.
            if (!addressesList.Contains(cockroachDbId))
            {
                addressesList.Add(cockroachDbId);
            }

            // Items not flagged IsNew are registered without sending any update.
            if (content.IsNew && PrimalAppState.SignedUserData.LoggedIn)
            {
                EmitUpdate(content, updateType, ActionType.Add);
            }
        }

        /// <summary>
        /// Creates the update against the item's own Space, which Add sets beforehand, and passes
        /// its MelveNexContentId and name. The signed-in check repeats the callers' guard, so a
        /// call that reaches here while signed out only logs an error.
        /// </summary>
        private void EmitUpdate(MelveNexContentBase content, UpdatesContentType updateType, ActionType actionType)
        {
            if (!PrimalAppState.SignedUserData.LoggedIn)
            {
                Debug.LogError("Cannot emit update because not logged in.");
                return;
            }
            
            Update.CreateAndSetPage(content.Space, updateType, actionType, content.MelveNexContentId,
                contentName: content.Name);
        }

        /// <summary>
        /// Adds each item with addToLists true, so each one goes through full registration and may
        /// emit its own update.
        /// </summary>
        public void AddRange(IEnumerable<MelveNexContentBase> melveNexContentCollection)
        {
            foreach (var melveNexContentBase in melveNexContentCollection)
            {
                Add(melveNexContentBase);
            }
        }

        /// <summary>
        /// Removal sends a delete update only once, guarded by HasBeenRemoved. Removal also clears
        /// this item's entries from this registry's and the ancestors' down-tree dictionaries.
        /// </summary>
        public void Remove(MelveNexContentBase content)
        {
            MelveNexContentType type = content.Type;
            string cockroachDbId = content.DataId;
            string melveNexDbId = content.MelveNexContentId;

            // Called for its outputs. For types that carry a breadcrumb, it also reassigns the
            // item's ParentBreadcrumb to this space during removal.
            SwitchOnContentTypeAndSetSpaceToParentBreadcrumb(content, type, out var contentList, out var addressesList, out var updateType);

            // The update is sent before HasBeenRemoved is set; setting the flag first would
            // suppress the single delete update.
            if (!content.HasBeenRemoved && PrimalAppState.SignedUserData.LoggedIn)
            {
                EmitUpdate(content, updateType, ActionType.Delete);
            }
            
            content.HasBeenRemoved = true;

            contentList.Remove(content);
            // An annotation's id is its content's, whose entry stays.
            if (content is not MelveNexAnnotation) Dictionary.Remove(melveNexDbId);
            // Clears the id from the owning space's down-tree table and from each ancestor's, but
            // only where the stored entry is this same object. Example: if a later item with the
            // same id replaced the entry, that later entry is kept.
            for (var space = _space; space != null; space = space.ParentSpace)
                if (space.Contents.DownTreeContentDictionary.TryGetValue(melveNexDbId, out var entry) && ReferenceEquals(entry, content))
                    space.Contents.DownTreeContentDictionary.Remove(melveNexDbId);
            // Wells and well tubes share one address list, as do volumes and clipping primitives.
            // Two items of paired kinds with the same DataId therefore occupy one entry, and
            // removing either item drops it.
            addressesList.Remove(cockroachDbId);
        }

        /// <summary>
        /// For each content type, chooses the typed list, the update category and the owning
        /// space's address list. Space, StaticMesh, Volume, Well and ClippingPrimitive also get
        /// their ParentBreadcrumb set to this space; Annotation, Probe and WellTubes do not.
        /// </summary>
        private void SwitchOnContentTypeAndSetSpaceToParentBreadcrumb(MelveNexContentBase content,
            MelveNexContentType contentType, out IList contentList, out IList addressesList, out UpdatesContentType updateType)
        {
            switch (contentType)
            {
                case MelveNexContentType.Space:
                    contentList = Spaces;
                    updateType = UpdatesContentType.Spaces;
                    addressesList = _space.MetaData.Addresses.ChildrenSpacesId;
                    content.Breadcrumbs.ParentBreadcrumb = _space;
                    break;

                case MelveNexContentType.Annotation:
                    contentList = Annotations;
                    updateType = UpdatesContentType.Annotation;
                    addressesList = _space.MetaData.Addresses.AnnotationsAddressesStore;
                    break;

                case MelveNexContentType.Probe:
                    contentList = Probes;
                    updateType = UpdatesContentType.Probe;
                    addressesList = _space.MetaData.Addresses.ProbesAddressesStore;
                    break;

                case MelveNexContentType.StaticMesh:
                    contentList = StaticMeshes;
                    // Mesh, volume, well, well-tube and clipping items all report under the same
                    // MelveNex update category.
                    updateType = UpdatesContentType.MelveNex;
                    addressesList = _space.MetaData.StaticMeshesDataAddresses;
                    content.Breadcrumbs.ParentBreadcrumb = _space;
                    break;

                case MelveNexContentType.Volume:
                    contentList = Volumes;
                    updateType = UpdatesContentType.MelveNex;
                    addressesList = _space.MetaData.VolumeAddresses;
                    content.Breadcrumbs.ParentBreadcrumb = _space;
                    break;

                case MelveNexContentType.Well:
                    contentList = Well;
                    updateType = UpdatesContentType.MelveNex;
                    addressesList = _space.MetaData.WellsDataAddresses;
                    content.Breadcrumbs.ParentBreadcrumb = _space;
                    break;

                case MelveNexContentType.WellTubes:
                    contentList = WellTubes;
                    updateType = UpdatesContentType.MelveNex;
                    addressesList = _space.MetaData.WellsDataAddresses;
                    break;

                case MelveNexContentType.ClippingPrimitive:
                    contentList = ClippingPrimitives;
                    updateType = UpdatesContentType.MelveNex;
                    addressesList = _space.MetaData.VolumeAddresses;
                    content.Breadcrumbs.ParentBreadcrumb = _space;
                    break;

                default:
                    // An unlisted content type throws here, before any list, table or address list
                    // is changed.
                    throw new ArgumentOutOfRangeException(nameof(contentType), contentType, null);
            }
        }

        /// <summary>
        /// Flattens this space's own items in a fixed type order; spaces are not included, and
        /// child spaces' content is not walked.
        /// </summary>
        public IEnumerable<MelveNexContentBase> ToEnumerable()
        {
            var melveNexContentBases = new List<MelveNexContentBase>();
            melveNexContentBases.AddRange(Annotations);
            melveNexContentBases.AddRange(Probes);
            melveNexContentBases.AddRange(StaticMeshes);
            melveNexContentBases.AddRange(Volumes);
            melveNexContentBases.AddRange(Well);
            melveNexContentBases.AddRange(WellTubes);
            melveNexContentBases.AddRange(ClippingPrimitives);
            return melveNexContentBases;
        }
    }
}
