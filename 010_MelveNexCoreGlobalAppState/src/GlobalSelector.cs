/*
 * Keeps the single app-wide selection of a space's metadata, a content item and a block, plus the
 * last item selected of each content and block kind. The SelectedContent and SelectedBlock setters
 * do the bookkeeping. They raise SelectionIsDirty, and for content two more dirty flags. They
 * record the last selected space and per-type item, and keep each annotation's or geo model's
 * ActiveBlock in step with the selected block. Getters return null for content or spaces whose
 * HasBeenRemoved is set. The selected space metadata follows the selected content when there is
 * one. ResetSelection clears everything through the same setters.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using UnityEngine;

namespace MelveNex.Core.GlobalAppState
{
    public static class GlobalSelector
    {
        //* SELECTION THAT DOESN'T TAKE INTO ACCOUNT ANY CONTENT AND BLOCK GETTERS/SETTERS ========
        //* PROPERTIES ========================================================================
        public static bool AnySpaceMetaIsSelected => SelectedSpaceMeta != null;
        public static bool AnyContentIsSelected => SelectedContent != null;
        public static bool AnyBlockIsSelected => SelectedBlock != null;
        public static bool AnyContentOrBlockIsSelected => AnyContentIsSelected || AnyBlockIsSelected;

        //* METHODS ===========================================================================
        public static bool IsSelected(SpaceMetaData spaceMeta) => spaceMeta != null && spaceMeta == SelectedSpaceMeta;
        public static bool IsSelected(MelveNexContentBase content) => content != null && content == SelectedContent;
        public static bool IsSelected(BaseBlock block) => block != null && block == SelectedBlock;
        /// <summary>
        /// Compares against SelectedWorldInteractable, which takes the selected block's
        /// interactable first and falls back to the content's, so while a block is selected the
        /// content's own interactable does not count as selected.
        /// </summary>
        public static bool IsSelected(MelveNexWorldInteractableData worldInteractable)
        {
            return worldInteractable is not null && worldInteractable == SelectedWorldInteractable;
        }
        
        public static bool SpaceMetaIsSelected(string spaceId) => IsSelected(SelectedSpaceMeta) && SelectedSpaceMeta.SpaceId == spaceId;
        /// <summary>
        /// IsSelected here resolves to the content overload, so this holds only when the last
        /// selected space is itself the selected content and has the given id; a space that is
        /// merely the parent of the selection does not count.
        /// </summary>
        public static bool SpaceIsSelected(string spaceId) => IsSelected(LastSelectedSpace) && LastSelectedSpace.SpaceId == spaceId;
        /// <summary>
        /// With content selected, SelectedSpaceMeta comes from that content, so this can only be
        /// true while just stored metadata is selected and no content or block is.
        /// </summary>
        public static bool OnlySpaceMetaIsSelected(string spaceId) => SpaceMetaIsSelected(spaceId) && !AnyContentOrBlockIsSelected;
        public static bool ASpaceIsSelected => LastSelectedSpace != null && SelectedContent == LastSelectedSpace;
        
        //* FIELDS ============================================================================
        private static SpaceMetaData _selectedSpaceMeta;
        private static MelveNexContentBase _selectedContent;
        private static BaseBlock _selectedBlock;

        //* SELECTED SPACE ====================================================================
        public static SpaceMetaData SelectedSpaceMeta 
        {
            get 
            {
                // Selected content wins over the stored metadata: its space's MetaData is
                // returned, or null when the content has no space, even if _selectedSpaceMeta is
                // set.
                if (AnyContentIsSelected)
                    return SelectedContent.Space?.MetaData;
                else if (_selectedSpaceMeta != null)
                    return _selectedSpaceMeta;
                else
                    return null;
            }
            set
            {
                // Compares with the stored field, not the getter, so assigning the metadata the
                // getter already shows through selected content still stores it and marks the
                // selection dirty.
                if (value == _selectedSpaceMeta) return;
                _selectedSpaceMeta = value;
                // SelectionIsDirty starts true and is only ever set to true in this class; nothing
                // here resets it to false.
                SelectionIsDirty = true;
            }
        }

        //* SELECTED CONTENT ==================================================================
        public static MelveNexContentBase SelectedContent 
        {
            get
            {
                // Removed content reads as no selection, though the reference stays in the field
                // until something else is assigned.
                if (_selectedContent != null && !_selectedContent.HasBeenRemoved)
                    return _selectedContent;
                else
                    return null;
            }
            set
            {
                // Assigning the same reference returns before any dirty flag is raised, so
                // selecting one item again triggers nothing.
                if (value == _selectedContent) return;
                SelectionIsDirty = true;
                BaseState.versionStateGUIIsDirty = true;
                MelveNexAnnotation.BlocksGUIIsDirty = true;

                // For non-space content the owning space is written straight to the backing field;
                // a space itself is recorded through LastSelectedSpace below. Selecting null
                // leaves every last-selected field as it was.
                if (value is not MelveNexSpace && value != null && value.Space != null)
                    _lastSelectedSpace = value.Space;
                _selectedContent = value;

                if (value is MelveNexSpace melveNexSpace)
                {
                    LastSelectedSpace = melveNexSpace;
                }
                else if (value is MelveNexVolume melveNexVolume)
                {
                    LastSelectedVolume = melveNexVolume;
                }
                else if (value is MelveNexStaticMeshData melveNexStaticMeshData)
                {
                    LastSelectedStaticMesh = melveNexStaticMeshData;
                }
                else if (value is MelveNexGeoModel melveNexGeoModel)
                {
                    LastSelectedGeoModel = melveNexGeoModel;
                }
                else if (value is MelveNexCrossSection melveNexCrossSection)
                {
                    // A cross-section counts as a selection of its parent volume; if the parent is
                    // not a MelveNexVolume the cast gives null and LastSelectedVolume is cleared.
                    LastSelectedVolume = melveNexCrossSection.ParentContent as MelveNexVolume;
                }
                else if (value is MelveNexProbe melveNexProbe)
                {
                    LastSelectedProbe = melveNexProbe;
                }
                else if (value is MelveNexAnnotation melveNexAnnotation)
                {
                    LastSelectedAnnotation = melveNexAnnotation;
                }
            }
        }

        /// <summary>
        /// The selected content, under the name older callers use; the same as SelectedContent.
        /// </summary>
        public static MelveNexContentBase LastSelectedMelveNexContent => SelectedContent;

        /// <summary>
        /// The selected space metadata, under the name older callers use; the same as SelectedSpaceMeta.
        /// </summary>
        public static SpaceMetaData SelectedSpaceMetaData => SelectedSpaceMeta;

        //* SELECTED BLOCK ====================================================================
        public static BaseBlock SelectedBlock 
        {
            get
            {
                return _selectedBlock;
            }
            set
            {
                if (value == _selectedBlock) return;
                SelectionIsDirty = true;

                // Selecting a block also makes its parent content's space the last selected space,
                // when both exist.
                if (value != null)
                {
                    if (value.ParentContent != null && value.ParentContent.Space != null)
                        LastSelectedSpace = value.ParentContent.Space;
                }
                else if (value == null) 
                {
                    // _selectedBlock still holds the outgoing block here, so its owner's
                    // ActiveBlock is cleared before the field is nulled; the early return skips
                    // the assignment below.
                    switch (SelectedBlock)
                    {
                        case AnnotationBaseBlock annotationBaseBlock: 
                            annotationBaseBlock.Annotation.ActiveBlock = null;
                            break;
                        case SurfacePoint surfacePoint: 
                            surfacePoint.LinkedGeoModel.ActiveBlock = null;
                            break;
                        case Orientation orientation: 
                            orientation.LinkedGeoModel.ActiveBlock = null; 
                            break;
                    }
                    _selectedBlock = null;
                    return;
                }

                _selectedBlock = value;
                // The new block becomes ActiveBlock on its owning annotation or linked geo model,
                // and annotation sketch and view blocks are also remembered as the last selected
                // of their kind.
                if (value is AnnotationBaseBlock annotationBlock)
                {
                    annotationBlock.Annotation.ActiveBlock = annotationBlock;
                    if (value is AnnotationSketchBlock annotationSketch) 
                        LastSelectedSketchBlock = annotationSketch;
                    else if (value is AnnotationViewBlock annotationView) 
                        LastSelectedViewBlock = annotationView;
                }
                else if (value is SurfacePoint surfacePoint) surfacePoint.LinkedGeoModel.ActiveBlock = surfacePoint;
                else if (value is Orientation orientation) orientation.LinkedGeoModel.ActiveBlock = orientation;
            }
        }
        
        //* SELECTED WORLD INTERACTABLE =======================================================
        public static MelveNexWorldInteractableData SelectedWorldInteractable =>
            SelectedBlock?.WorldInteractable ?? SelectedContent?.WorldInteractableData;
        
        //* SELECTABLE CONTENT THAT DOESN'T TAKE INTO ACCOUNT ANY BLOCK ========================
        //* PROPERTIES ========================================================================
        public static MelveNexVolume LastSelectedVolume;
        public static MelveNexStaticMeshData LastSelectedStaticMesh;
        public static MelveNexProbe LastSelectedProbe;
        public static MelveNexAnnotation LastSelectedAnnotation;
        public static MelveNexGeoModel LastSelectedGeoModel;
        
        public static AnnotationSketchBlock LastSelectedSketchBlock;
        public static AnnotationViewBlock LastSelectedViewBlock;

        //* FIELDS ============================================================================
        private static MelveNexSpace _lastSelectedSpace;

        /// <summary>
        /// Reads as null once the stored space has been removed, and is written only inside this
        /// class, by the content and block setters and ResetSelection.
        /// </summary>
        public static MelveNexSpace LastSelectedSpace 
        {
            get
            {
                if (_lastSelectedSpace == null || _lastSelectedSpace.HasBeenRemoved) return null;
                else return _lastSelectedSpace;
            }
            private set
            {
                _lastSelectedSpace = value;
            }
        }

        //* METHODS ==========================================================================
        public static void ResetSelection()
        {
            // The flag is set first so it is raised even if nothing was selected; the later
            // setters then run their side effects, so a selected block's owner loses its
            // ActiveBlock and clearing selected content raises the GUI dirty flags.
            SelectionIsDirty = true;
            SelectedSpaceMeta = null;
            SelectedContent = null;
            SelectedBlock = null;
            LastSelectedSpace = null;
            LastSelectedVolume = null;
            LastSelectedStaticMesh = null;
            LastSelectedProbe = null;
            LastSelectedAnnotation = null;
            LastSelectedGeoModel = null;
            LastSelectedSketchBlock = null;
        }

        //* STATICS ===========================================================================
        public static bool SelectionIsDirty = true;
    }
}
