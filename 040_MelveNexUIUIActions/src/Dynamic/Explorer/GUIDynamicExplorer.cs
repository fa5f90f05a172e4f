/*
 * Builds the explorer tree in UIToolkitElements.ExplorerList for one space. Each space gets a
 * collapsible ExplorerGroup titled with its shortened name, and one ExplorerList per content
 * category is nested inside it. InstantiateExplorerGUI creates the group, wires its inspector
 * button and visibility toggle, then asks ConstructExplorerListForContent for each category. That
 * helper returns null for volumes, wells and geo models when the space has none, so those rows are
 * skipped. Each list that is built has its ListView recorded in space.ExplorerLists under its
 * content type and passed to DynamicLists.SetupContentList to be filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelveNia.Advanced;
using WelveNia.Container;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalRoutines;
using MelveNex.API;
using MelveNex.API.App.Routines.Mods;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.API.Selection;
using MelveNex.Core.MelveNexRoutines.UIToolkitControlsExtensions;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.API.App.Routines;
using MelveNex.API.Content.Modification;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.UIActions.Dynamic.Explorer
{
    public static class GUIDynamicExplorer
    {
        #region Vars

        private const int SCHEDULE_TIMER = 200;
        public static MelveNexSpace SelectedParentSpace = null;
        /// <summary>
        /// Title used for the static-mesh list built in ConstructExplorerListForContent.
        /// </summary>
        public  const string SurfaceExplorerListName = "Surfaces";
        
        public static readonly Dictionary<string, VisualElement> SpaceCollections = new Dictionary<string, VisualElement>();
        
        #endregion


        #region Explorer List

        /// <summary>
        /// Adds the new group to the explorer list before returning it, so callers get an element
        /// that is already attached. The order of the Add calls below fixes the order of the
        /// category rows: surfaces, objects, volumes, wells, geo models.
        /// </summary>
        public static ExplorerGroup InstantiateExplorerGUI(MelveNexSpace space)
        {
            var spaceName = space.Name;
            // Names longer than 12 characters keep their first 12 plus "...", so a 20-character
            // name shows as 15 characters; names of 12 or fewer stay whole.
            if (spaceName.Length > 12)
            {
                spaceName = spaceName.Substring(0, 12) + "...";
            }
            // Rich-text tags colour, bold and size the title; only the shortened name goes inside
            // them.
            var spaceTitle="<color=#E0AB4CFF><b><size=14>"+spaceName+"</size></b></color>";
            // Each depth level indents by 3, so depth 2 gives 6. Child lists use the same value
            // plus 1 (7 here) so they sit just inside their group.
            var indentation = space.SpaceDepth * 3;
            var parent = UIToolkitElements.ExplorerList;
            var spaceExplorer = new ExplorerGroup(spaceTitle, true, MelveNexLoader.SpaceIcon, indentation);
            parent.Add(spaceExplorer);               
            
            
            // Selection is awaited before the inspector opens, so the inspector shows this space
            // rather than whatever was selected before.
            spaceExplorer.RegisterTaskOnOpenInspectorButtonClicked(async () =>
            {
                await SelectionAPI.SelectContent(space);
                UIToolkitInterface.OpenInspector();
            });
            // The group toggle changes only the space's own active state, through
            // StateModifierAndServerSync; the category lists have their own toggles.
            spaceExplorer.RegisterActionToVisibilityToggle((evt)=> StateModifierAndServerSync.ChangeIsActive(space.BaseState, evt.newValue));
            // Building each list also records its ListView in space.ExplorerLists, so this happens
            // for every non-empty category before the group holds it.
            var staticMeshesExplorerList = ConstructExplorerListForContent(space, MelveNexContentType.StaticMesh);
            var geoObjects3DExplorerList = ConstructExplorerListForContent(space, MelveNexContentType.GeoObject3D);
            var volumeExplorerList = ConstructExplorerListForContent(space, MelveNexContentType.Volume);
            var wellsExplorerList = ConstructExplorerListForContent(space, MelveNexContentType.Well);
            var geoModelsExplorerList = ConstructExplorerListForContent(space, MelveNexContentType.GeoModel);
            spaceExplorer.Add(staticMeshesExplorerList);
            spaceExplorer.Add(geoObjects3DExplorerList);
            // A null list means the space has no volumes, so no empty row is added.
            if (volumeExplorerList != null)
            {
                spaceExplorer.Add(volumeExplorerList);
            }
            if(wellsExplorerList!= null)
            {
                spaceExplorer.Add(wellsExplorerList);
            }
            
            if (geoModelsExplorerList != null)
            {
                spaceExplorer.Add(geoModelsExplorerList);
                // The Red mod is set on the geo-model list and then applied to it straight away
                // with ModsAPI.
                geoModelsExplorerList.WelveNixMods = WelveNixMods.Red;
                ModsAPI.ApplyModsToVisualElement(geoModelsExplorerList);
            }

            return spaceExplorer;
        }
        
        /// <summary>
        /// Returns null only for Volume, Well and GeoModel when the space has none of that type.
        /// StaticMesh and GeoObject3D lists are always built, even when empty, and any other type
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static ExplorerList ConstructExplorerListForContent( MelveNexSpace space, MelveNexContentType melveNexContentType)
        {
            ExplorerList explorerList;
            EventCallback<ChangeEvent<bool>> switchButtonCallback;
            switch (melveNexContentType)
            {
                case MelveNexContentType.StaticMesh:
                    explorerList = new ExplorerList(SurfaceExplorerListName,MelveNexLoader.MeshIcon, (space.SpaceDepth * 3)+1);
                    // Static meshes are toggled with SetIsActive directly, while volumes and
                    // objects go through StateModifierAndServerSync.ChangeIsActive.
                    switchButtonCallback = (evt)=>space.Contents.StaticMeshes.ForEach(data=>data.BaseState.SetIsActive(evt.newValue));
                    break;
                case MelveNexContentType.Volume:
                    if (space.Contents.Volumes.Count <= 0)
                    {
                        return null;
                    }
                    explorerList = new ExplorerList("Volumes", MelveNexLoader.VolumeIcon, (space.SpaceDepth * 3) + 1);
                    switchButtonCallback = (evt)=>space.Contents.Volumes.ForEach(
                        data=> StateModifierAndServerSync.ChangeIsActive(data.BaseState, evt.newValue)
                    );
                    break;
                case MelveNexContentType.GeoObject3D:
                    explorerList = new ExplorerList("Objects", MelveNexLoader.AnnotationIcon, (space.SpaceDepth * 3) + 1);
                    switchButtonCallback = (evt)=>space.Contents.Objects3D.ForEach(
                        data=>StateModifierAndServerSync.ChangeIsActive(data.BaseState, evt.newValue)
                        );
                    break;
                case MelveNexContentType.Well:
                    if (space.Contents.Well.Count <= 0)
                    {
                        return null;
                    }

                    explorerList = new ExplorerList("Wells", MelveNexLoader.WellsIcon, (space.SpaceDepth * 3) + 1);
                    // Wells are toggled in batches, yielding after items 0, 50, 100 and so on, so
                    // 120 wells yield three times. Because the lambda is async, the callback
                    // returns to its caller at the first yield and the rest of the loop continues
                    // later.
                    switchButtonCallback = async (evt) =>
                    {
                        var melveNexData = space.Contents.Well;
                        var baseStateIsActive = evt.newValue;
                        for (int i = 0; i < melveNexData.Count; i++)
                        {
                            melveNexData[i].BaseState.SetIsActive(baseStateIsActive);
                            if (i % 50 == 0)
                            {
                                await Task.Yield();
                            }
                        }
                    };
                    break;
                case MelveNexContentType.GeoModel:
                    if (space.Contents.GeoModels.Count <= 0)
                    {
                        return null;
                    }

                    explorerList = new ExplorerList("GeoModels", MelveNexLoader.VolumeIcon, (space.SpaceDepth * 3) + 1);
                    // Same batched toggling as wells, yielding after every 50th item starting at
                    // index 0.
                    switchButtonCallback = async (evt) =>
                    {
                        var melveNexData = space.Contents.GeoModels;
                        var baseStateIsActive = evt.newValue;
                        for (int i = 0; i < melveNexData.Count; i++)
                        {
                            melveNexData[i].BaseState.SetIsActive(baseStateIsActive);
                            if (i % 50 == 0)
                            {
                                await Task.Yield();
                            }
                        }
                    };
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Keyed by content type, so building the same type again for this space replaces the
            // earlier ListView.
            space.ExplorerLists[melveNexContentType] = explorerList.ListView;
            explorerList.RegisterActionToVisibilityToggle(switchButtonCallback);
            //Remove open inspector button as we won't be registering any callback to it
            explorerList.OpenInspector.parent.RemoveFromHierarchy();
            // Filling comes last, after the toggle has been wired and the inspector button
            // removed.
            DynamicLists.SetupContentList(space.Contents, explorerList.ListView, melveNexContentType);
            return explorerList;
        }

        #endregion

    }
}
