/*
 * Decides which inspector panels a UI Toolkit interface shows for the current selection, and fills
 * the inspector's widgets and shared list data from it. InspectorTargetContent toggles the header
 * frames and writes the name and type. It then routes through SwitchToShowMelveNexContent to
 * ChangeContentSpecificInspector and rebuilds the modifiers list. ChangeContentSpecificInspector
 * closes the panels remembered in static fields before opening new ones, then clears the
 * selected-block panel through RefreshSelectedBlock. RefreshSelectedBlock builds a control for one
 * annotation block and invokes the callback stored by UIToolkitInspectorSetup, so setup must run
 * before any non-null block is selected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.GlobalAppState;
using WelveNia;
using WelveNia.Container;
using WelveNia.Container.Blocks;
using JetBrains.Annotations;
using UnityEngine.UIElements;
using Modifiers = MelveNex.Core.Data.Modifiers;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    internal static class UIToolkitInspector
    {
        /// <summary>
        /// Runs once, before the first use of any member of this class. It hides the four inspector
        /// frames and registers a repeating task on the offline quickbar panel's scheduler.
        /// </summary>
        static UIToolkitInspector()
        {
            // Prevent inspector panels from accidentally popping up.
            ShowContentInspectorElements(false);

            // Update offline availability indicator regularly.
            UIToolkitElements.OfflineAvailabilityQuickbarPanel.schedule.Execute(() =>
            {
                // With no space selected the task does nothing, so the indicators keep whatever
                // state they were last given.
                if (GlobalSelector.SelectedSpaceMeta != null)
                {
                    UpdateOfflineAvailabilityIndicator(GlobalSelector.SelectedSpaceMeta);
                }
            }).Every(ScheduleTimer);
        }
        /// <summary>
        /// Interval in milliseconds passed to Every, so a refresh is requested roughly six or seven
        /// times per second.
        /// </summary>
        private const int ScheduleTimer = 150;

        private static WelveNixVisualElement _previousCollectionInspector;
        /// <summary>
        /// The content-specific panel opened by the last ChangeContentSpecificInspector call. It is
        /// closed at the start of the next call and may hold null.
        /// </summary>
        private static WelveNixVisualElement _previousContentSpecificInspector;
        /// <summary>
        /// Replaced only when a non-null bottom frame is passed in. After a call without one it
        /// still refers to the last bottom panel, which later calls close again.
        /// </summary>
        private static WelveNixVisualElement _previousBottomInspector;

        /// <summary>
        /// Binds an annotation block's GUI. RefreshSelectedBlock invokes it for every non-null
        /// block, so it must be set first; invoking a null delegate throws NullReferenceException.
        /// </summary>
        private static Action<AnnotationBaseBlock> _createGUIElementAndBindForSelectedBlock;

        internal static void UIToolkitInspectorSetup(Action<AnnotationBaseBlock> createGUIElementAndBindForSelectedBlock)
        {
            // A second call replaces the stored callback rather than adding to it.
            _createGUIElementAndBindForSelectedBlock = createGUIElementAndBindForSelectedBlock;
        }

        private static void ShowContentInspectorElements(bool show)
        {
            // Flex shows an element and None removes it from layout, so hidden frames take no
            // space.
            DisplayStyle displayMode = show ? DisplayStyle.Flex : DisplayStyle.None;
            
            // Header, data frame, common frame and blocks frame are toggled together as one group.
            VisualElement[] elements = new[]
            {
                UIToolkitElements.InspectorHeader,
                UIToolkitElements.InspectorDataFrame,
                UIToolkitElements.InspectorDataFrameCommon,
                UIToolkitElements.InspectorDataFrameBlocks
            };

            foreach (var element in elements)
            {
                element.style.display = displayMode;
            }
        }

        /// <summary>
        /// Updates the inspector to show the newly selected content. 
        /// </summary>
        internal static void InspectorTargetContent(MelveNexContentBase content)
        {
            // Null content hides the frames but does not return. The switch and the modifiers
            // update below still run, clearing the specific inspector and emptying the list.
            ShowContentInspectorElements(content != null);
            
            if (content != null)
            {
                UIToolkitElements.InspectorTargetGameObjectNameTextField.value = content.Name;
                // SwitchToShowMelveNexContent writes the type text and name again, and its default
                // branch clears them.
                UIToolkitElements.InspectorTargetGameObjectType.text = content.Type.ToString();
            }

            // Don't allow renaming of space in quickbar since this can only be done server-side
            UIToolkitElements.EditName.style.display =
                content is MelveNexSpace ? DisplayStyle.None : DisplayStyle.Flex;

            SwitchToShowMelveNexContent(content);
            // The modifiers list shows the selected content's, as read with it from the server.
            UpdateModifiersList(content);
        }

        /// <summary>
        /// Updates the inspector to show a project from the explorer.
        /// </summary>
        internal static void InspectorTargetSpaceMeta(SpaceMetaData spaceMeta)
        {
            // Check for valid data input.
            if (spaceMeta == null)
            {
                // A null argument leaves every panel as it was, including the previously shown
                // inspector.
                return;
            }

            // Resets the share field's help state so a previous space's hint does not carry over.
            ResetSpaceSharingPanel();
            
            ShowContentInspectorElements(false);
            
            // Opens the remote space inspector together with the server-space bottom frame, with
            // the common and blocks frames hidden. The bottom frame is remembered, so the next
            // inspector change closes it.
            ChangeContentSpecificInspector(
                UIToolkitElements.RemoteSpaceInspector,
                UIToolkitElements.InspectorBottomServerSpace, false, false);
        }

        private static void ResetSpaceSharingPanel()
        {
            UIToolkitElements.ShareSpaceTextField.ResetHelpState();
        }

        private static void UpdateOfflineAvailabilityIndicator(SpaceMetaData spaceMeta)
        {
            string spaceId = spaceMeta.SpaceId;

            // The offline set is checked first, so an id that is in both sets shows as ready. A
            // downloading id turns the toggle on but shows the not-ready indicator. Any other id
            // turns the toggle off and hides both indicators.
            if (DeviceData.ProjectsAvailableOffline.Contains(spaceId))
            {
                UIToolkitElements.ProjectAvailableOfflineToggle.value = true;
                UIToolkitElements.ProjectReadyForOfflineUseIndicator.style.display = DisplayStyle.Flex;
                UIToolkitElements.ProjectNotReadyForOfflineUseIndicator.style.display = DisplayStyle.None;
            }
            else if (DeviceData.ProjectsDownloadingForOfflineAvailability.Contains(spaceId))
            {
                UIToolkitElements.ProjectAvailableOfflineToggle.value = true;
                UIToolkitElements.ProjectReadyForOfflineUseIndicator.style.display = DisplayStyle.None;
                UIToolkitElements.ProjectNotReadyForOfflineUseIndicator.style.display = DisplayStyle.Flex;
            }
            else
            {
                UIToolkitElements.ProjectAvailableOfflineToggle.value = false;
                UIToolkitElements.ProjectAvailableOfflineToggle.value = false;
                UIToolkitElements.ProjectReadyForOfflineUseIndicator.style.display = DisplayStyle.None;
                UIToolkitElements.ProjectNotReadyForOfflineUseIndicator.style.display = DisplayStyle.None;
            }
        }

        /// <summary>
        /// Based on
        /// https://docs.unity3d.com/2021.3/Documentation/Manual/UIE-HowTo-Create-Multi-Column-ListView.html
        /// </summary>
        internal static void UpdateModifiersList(MelveNexContentBase content)
        {
            // The shared list is cleared and refilled with data modifiers first, then GameObject
            // modifiers. With 2 data and 3 GameObject modifiers the list gets 5 rows, the two data
            // ones at the top. Null content leaves it empty.
            GlobalUIToolKitList.ModifiersPerContent.Clear();
            if (content != null)
            {
                // AddRange needs both lists to be non-null.
                List<Modifiers.ModifierBase> dataModifiers = content.ContentMeta.DataModifiers;
                List<Modifiers.ModifierBase> gameObjectfiers = content.ContentMeta.GameObjectsModifiers;
                GlobalUIToolKitList.ModifiersPerContent.AddRange(dataModifiers);
                GlobalUIToolKitList.ModifiersPerContent.AddRange(gameObjectfiers);
            }

            // Rebuild makes the list view recreate its rows from the refilled source.
            UIToolkitElements.ModifiersList.Rebuild();
        }
        
        private static void SwitchToShowMelveNexContent(MelveNexContentBase content)
        {
            // Initialize
            if (content != null)
            {
                MelveNexContentType type = content.Type;
                var typeString = type == MelveNexContentType.Surface ? "Surface" : type.ToString();
                UIToolkitElements.InspectorTargetGameObjectType.text = typeString;
                UIToolkitElements.InspectorTargetGameObjectNameTextField.value = content.Name;
                // Sets the icon from the content type.
                UIToolkitElements.ContentIcon.SetIcon(type);
            }

            // Clear previous inspectors
            ChangeContentSpecificInspector(null, null, false, false);

            // The first matching case wins. Type patterns never match null, so null content falls
            // through to default.
            switch (content)
            {
                case MelveNexSpace:
                    ChangeContentSpecificInspector(
                        UIToolkitElements.ProjectInspector, null, true, true);
                    break;
                case MelveNexStaticMeshData:
                    ChangeContentSpecificInspector(
                        UIToolkitElements.StaticMeshInspector, null, true, true);
                    break;
                case MelveNexObject3D:
                    ChangeContentSpecificInspector(
                        UIToolkitElements.Object3DInspector, null, true, true);
                    break;
                case MelveNexGeoModel:
                    ChangeContentSpecificInspector(
                        UIToolkitElements.GeomodelInspector, null, true, true);
                    break;
                // A volume shows exactly one of its two sub-panels, chosen by volume type. Any
                // other enum value throws before the inspector is opened.
                case MelveNexVolume volumeData:
                {
                    // Q returns the first descendant SimplePanel with that name, so both named
                    // panels must exist in the volume inspector's tree.
                    SimplePanel simplePanelSettings =
                        UIToolkitElements.VolumeInspector.Q<SimplePanel>("volume-settings");
                    SimplePanel simplePanelParticles =
                        UIToolkitElements.VolumeInspector.Q<SimplePanel>("volume-particles");

                    // Setup volume inspector
                    switch (volumeData.volumeType)
                    {
                        case MelveNexVolume.VolumeType.Mesh:
                            simplePanelSettings.style.display = DisplayStyle.Flex;
                            simplePanelParticles.style.display = DisplayStyle.None;
                            break;
                        case MelveNexVolume.VolumeType.Particles:
                            simplePanelSettings.style.display = DisplayStyle.None;
                            simplePanelParticles.style.display = DisplayStyle.Flex;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    ChangeContentSpecificInspector(
                        UIToolkitElements.VolumeInspector, null, true, true);
                    break;
                }
                // Cross sections reuse the volume inspector without touching its sub-panels, so
                // the sub-panel visibility left by the last volume shown still applies.
                case MelveNexCrossSection melveNexCrossSection:
                    // Setup volume inspector
                    ChangeContentSpecificInspector(
                        UIToolkitElements.VolumeInspector, null, true, true);
                    break;
                // Wells open nothing further. Only the state from the clearing call above remains:
                // the data frame open and no specific panel.
                case MelveNexWell:
                case MelveNexWellTubes:
                    break;
                case MelveNexAnnotation melveNexAnnotation:
                    throw new System.NotImplementedException("This is obsolete.");
                case MelveNexClippingPrimitive melveNexClippingPrimitive:
                    throw new System.NotImplementedException("This is obsolete.");
                case MelveNexProbe:
                    throw new System.NotImplementedException("This is obsolete.");
                default:
                    // Unknown content gets the same empty inspector, with the type text and name
                    // cleared.
                    ChangeContentSpecificInspector(null, null, false, false);
                    UIToolkitElements.InspectorTargetGameObjectType.text = null;
                    UIToolkitElements.InspectorTargetGameObjectNameTextField.value = null;
                    break;
            }
        }

        /// <summary>
        /// Change the content specific inspector within the inspector panel. Note that this change
        /// should not be include view blocks, and additional quickbar buttons. This is the wrong level
        /// for this, since a project is treated like any other content with respect to changing content
        /// specific inspector panels.
        /// </summary>
        private static void ChangeContentSpecificInspector(
            [CanBeNull] WelveNixVisualElement contentSpecificInspector,
            [CanBeNull] WelveNixVisualElement bottomFrame,
            bool showInspectorContentCommon, bool showBlocks)
        {
            // Hide previous inspector panels.
            UIToolkitInterface.Close(_previousContentSpecificInspector);
            // Everything that may be open is closed first: the remembered panels, the three
            // frames, the last bottom panel, and any panels attached at the bottom. Only then is
            // the new set opened.
            UIToolkitInterface.Close(_previousCollectionInspector);
            
            // Close all inspectors (close only fires if it is open)
            UIToolkitInterface.Close(UIToolkitElements.InspectorDataFrameBlocks);
            UIToolkitInterface.Close(UIToolkitElements.InspectorDataFrameCommon);
            UIToolkitInterface.Close(UIToolkitElements.InspectorDataFrame);
            UIToolkitInterface.Close(_previousBottomInspector);
            WelveNixVisualElementContainer.CloseAllAttachedPanelsIn(
                WelveNixVisualElementContainer.PanelLocation.Bottom);

            
            // Show "new" inspector panels
            // Since the individual ones are flexed, show inspector frame
            if (showInspectorContentCommon)
            {
                UIToolkitInterface.Open(UIToolkitElements.InspectorDataFrameCommon);
            }
            // The data frame is opened on every call, including the clearing call that passes only
            // nulls and false.
            UIToolkitInterface.Open(UIToolkitElements.InspectorDataFrame);
            UIToolkitInterface.Open(contentSpecificInspector);
            if (showBlocks)
            {
                UIToolkitInterface.Open(UIToolkitElements.InspectorDataFrameBlocks);    
            }

            // A null bottom frame does not reset the remembered one.
            if (bottomFrame != null)
            {
                UIToolkitInterface.Open(bottomFrame);
                _previousBottomInspector = bottomFrame;
            }

            // The quickbar is told the new panel, which may be null.
            QuickbarV2.UpdateActiveInspectorItems(contentSpecificInspector);
            
            // Remember the old inspector panels that will need to be closed.
            _previousContentSpecificInspector = contentSpecificInspector;
            
            // Try to update the block panel with the correct active block.
            RefreshSelectedBlock(null);
        }

        /// <summary>
        /// The block container is emptied first, so with nothing selected, or no linked annotation,
        /// it stays empty.
        /// </summary>
        internal static void RefreshInspectorBlocks()
        {
            MelveNexAnnotation activeBlock = GlobalSelector.SelectedContent?.LinkedAnnotation;
            UIToolkitElements.AnnotationInspectorBlocks.Clear();
            if (activeBlock == null)
            {
                return;
            }

            // This static dirty flag is cleared only when there is an annotation to draw.
            MelveNexAnnotation.BlocksGUIIsDirty = false;

            // Sorting happens before the elements are added, so display order follows the sorted
            // block list.
            activeBlock.SortList();

            foreach (AnnotationBaseBlock block in activeBlock.Blocks)
            {
                // Each block's own visual element is added; no new elements are built here.
                UIToolkitElements.AnnotationInspectorBlocks.Add(block.VisualElement);
            }

            QuickbarV2.UpdateVerticalTranslateOfShownQuickControl();
            
            // Both scroll views are moved to the active block's element so it is visible in either
            // one.
            if (activeBlock.ActiveBlock != null)
            {
                UIToolkitHelper.TryToScrollTo(
                    UIToolkitElements.InspectorScrollView, 
                    activeBlock.ActiveBlock.VisualElement);
                UIToolkitHelper.TryToScrollTo(
                    UIToolkitElements.AnnotationInspectorBlocksScrollView, 
                    activeBlock.ActiveBlock.VisualElement);
            }
        }

        /// <summary>
        /// The control last built by RefreshSelectedBlock. Calling that method with null returns
        /// before this is assigned, so the previous control stays here.
        /// </summary>
        internal static BlockControl SelectedBlockControl { get; private set; }
        internal static BlockControl RefreshSelectedBlock(AnnotationBaseBlock annotationBaseBlock)
        {
            // Clear from previous annotation.
            UIToolkitElements.SelectedBlockSimplePanel.Clear();

            // If block annotationBaseBlock is released, we hide the frame.
            if (annotationBaseBlock == null)
            {
                // A null block closes the panel without animation and returns null; no callback is
                // invoked on this path.
                WelveNixVisualElement.CloseWithoutTransition(
                    UIToolkitElements.SelectedBlockSimplePanel);
                QuickbarV2.UpdateActiveInspectorItems(null);
                return null;
            }
            
            // Else (re)show annotation panel
            WelveNixVisualElement.OpenWithoutTransition(
                UIToolkitElements.SelectedBlockSimplePanel, 0, true);
            
            // Picks one control type per block type. An unknown block throws after the panel has
            // already been opened and cleared above.
            BlockControl blockControl;
            switch (annotationBaseBlock)
            {
                case AnnotationNoteBlock:
                    blockControl = new NoteBlockControl();
                    break;
                case AnnotationViewBlock:
                    blockControl = new ViewBlockControl();
                    break;
                case AnnotationClipBlock:
                    blockControl = new ClipBlockControl();
                    break;
                case AnnotationCalloutBlock:
                    blockControl = new CalloutBlockControl();
                    break;
                case AnnotationSketchBlock:
                    blockControl = new SketchBlockControl();
                    break;
                case AnnotationSensorBlock:
                    blockControl = new SensorBlockControl();
                    break;
                default:
                    throw new NotImplementedException($"Block type {annotationBaseBlock} is not implemented.");
            }
            
            // Applies the stored modifications to the new control before it is bound and shown.
            UIToolkitInterface.ApplyModsToGUISubset.Invoke(blockControl);

            SelectedBlockControl = blockControl;
            
            // Using overriding we map the binder to this new visual element that is under construction.
            annotationBaseBlock.TemporaryExchangeOfVisualElementForBindingBecauseOOPIsEvil(blockControl);

            // The callback binds against the temporarily exchanged element. The exchange must wrap
            // exactly this call, and passing null afterwards restores the block's own element.
            _createGUIElementAndBindForSelectedBlock(annotationBaseBlock);

            // Restore the binding map.
            annotationBaseBlock.TemporaryExchangeOfVisualElementForBindingBecauseOOPIsEvil(null);

            // View blocks need one more update from their block data after binding.
            if (blockControl is ViewBlockControl viewBlockControl)
            {
                viewBlockControl.UpdateControl((AnnotationViewBlock) annotationBaseBlock);
            }

            // The panel's image comes from the control's top expansion panel icon.
            UIToolkitElements.SelectedBlockSimplePanel.SetImage(blockControl
                .ExpansionPanelTop.IconAddress);
            UIToolkitElements.SelectedBlockSimplePanel.Add(blockControl);
            
            // The quickbar is updated with null on both paths of this method.
            QuickbarV2.UpdateActiveInspectorItems(null);
            
            return blockControl;
        }
        
        internal static void RefreshContentState()
        {
            // With nothing selected it returns early and leaves the versioning dirty flag set.
            var projectInspector = GlobalSelector.SelectedContent;
            if (projectInspector == null)
            {
                return;
            }
            
            BaseState rootState = projectInspector.Space.RootState;
             // Version ids are read as Unix seconds in the loop below.
             List<long> versionIds = rootState.VersioningDataList
                .Select(item => item.VersionId)
                .ToList();
            
            // Position 0 is always "Root", so each version appears one position later than its
            // index in VersioningDataList.
            List<string> choices = new List<string> { "Root" };
            foreach (var versionId in versionIds)
            {
                // The time is converted from UTC to local time. For example, id 0 shows as
                // 01-01-1970 00:00:00 on a machine set to UTC.
                DateTime dateTime = DateTimeOffset.FromUnixTimeSeconds(versionId).DateTime.ToLocalTime();
                choices.Add(dateTime.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture));
            }

            UIToolkitElements.ChildrenStateList.choices = choices;
            // Adds 1 to step over the "Root" entry: version index 0 selects position 1, and -1
            // would select Root. No change handlers fire for this value.
            UIToolkitElements.ChildrenStateList.SetValueWithoutNotify(rootState.ActiveVersionStateIdx + 1);
            
            // The static flag is cleared only after the choices are rebuilt.
            BaseState.versionStateGUIIsDirty = false;
        }
    }
}
