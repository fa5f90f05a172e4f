/*
 * Binds Unity UI Toolkit ListViews to a space's content collections or to an annotation's blocks,
 * and sends list selections to SelectionAPI. The public setup methods clear the ListView's make
 * and bind callbacks, set its itemsSource, then install row callbacks that match the requested
 * list type. Rows with buttons are ExplorerItem elements. Each shows a truncated name, a
 * visibility toggle kept in sync both ways with the content's BaseState.IsActive, and a button
 * that selects the content and opens the inspector. Rows without buttons, and block rows, are
 * plain Labels sized so the whole list fits without scrolling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.Content.Modification;
using MelveNex.API.Selection;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.Space;
using MelveNex.Modules.UIToolkitMelveNex;
using WelveNia.Advanced;
using WelveNia.InputControls.Buttons;
using UnityEngine.UIElements;
using Image = UnityEngine.UIElements.Image;
using Object = UnityEngine.Object;
using Toggle = UnityEngine.UIElements.Toggle;

namespace MelveNex.UI.UIActions.Dynamic
{
    public static class DynamicLists
    {
        /// <summary>
        /// Filled by AddItemsToThePool: the static constructor queues MaxPoolSize entries, and each
        /// with-buttons setup queues three more.
        /// </summary>
        private static List<ExplorerItem> _explorerGroupPool;
        private static int _poolCount;
        private const int MaxPoolSize = 500;
        /// <summary>
        /// Each read builds a new ExplorerItem titled "Not Set" and does not take an entry from the
        /// pool.
        /// </summary>
        private static ExplorerItem NextExplorerGroup => new ExplorerItem("Not Set");

        /// <summary>
        /// Yields before every addition, so adding n items is spread over n continuations; the
        /// caller gets control back at the first await.
        /// </summary>
        private static async void AddItemsToThePool(int nNewItems)
        {
            for (var i = 0; i < nNewItems; i++)
            {
                await Task.Yield();
                _explorerGroupPool.Add(new ExplorerItem("Not Set"));
            }
        }

        /// <summary>
        /// The list is created before the fill starts because AddItemsToThePool appends to it.
        /// </summary>
        static DynamicLists()
        {
            _explorerGroupPool = new List<ExplorerItem>();
            AddItemsToThePool(MaxPoolSize);
        }

        public static void SetupContentList(
            MelveNexSpaceContents spaceContents,
            ListView  listView, 
            MelveNexContentType contentType, 
            ExplorerListTypes explorerListTypes = ExplorerListTypes.ItemWithButtons)
        {
            SetupExplorerLists(spaceContents, listView, contentType, explorerListTypes);
        }

        public static void SetupBlocksList(
            MelveNexAnnotation annotation,
            ListView  listView)
        {
            SetupExplorerListsForBlock(annotation, listView);
        }

        private static void SetupExplorerListsForBlock(MelveNexAnnotation annotation, ListView listView)
        {
            // Both callbacks are reset before the new source is set, so a reused ListView does not
            // keep the callbacks from its previous setup.
            listView.bindItem = null;
            listView.makeItem = null;
            var contentList = annotation.Blocks;

            // The height fits every row plus 5 units. For example, 4 blocks with an itemHeight of
            // 22 give 93.
            listView.style.height = contentList.Count * listView.itemHeight + 5;
            
            listView.bindItem = (item, i) =>
            {
                var castedItem = contentList[i];
                ((Label)item).text = castedItem.Name;
            };

            listView.makeItem = MakeExplorerItem;
            listView.itemsSource = contentList;

            listView.selectionChanged += async chosenItem =>
            {
                // Only the last selected entry counts. An empty selection or a non-block entry
                // returns without selecting anything.
                if (chosenItem.LastOrDefault() is not BaseBlock block) return;
                await SelectionAPI.SelectBlock(block);
            };

            VisualElement MakeExplorerItem() => new Label();
        }
        
        private static void SetupExplorerLists(
            MelveNexSpaceContents spaceContents,
            ListView listView, 
            MelveNexContentType contentType,
            ExplorerListTypes explorerListTypes)
        {
            listView.bindItem = null;
            listView.makeItem = null;

            // Maps each supported content type to its collection on spaceContents; Surface reads
            // StaticMeshes. Any other type throws before the ListView is touched.
            var contentList = contentType switch
            {
                MelveNexContentType.Objects3D        => spaceContents.Objects3D        as IList,
                MelveNexContentType.Space2D      => spaceContents.Spaces          as IList,
                MelveNexContentType.Volume      => spaceContents.Volumes         as IList,
                MelveNexContentType.Well      => spaceContents.Well         as IList,
                MelveNexContentType.GeoModel      => spaceContents.GeoModels         as IList,
                MelveNexContentType.Surface     => spaceContents.StaticMeshes           as IList,
                _ => throw new ArgumentOutOfRangeException(nameof(contentType), contentType, "Not a valid content type for SetupExplorerLists")
            };
            
            // This must come before the Instance methods, because they read listView.itemsSource
            // rather than taking the list as a parameter.
            listView.itemsSource = contentList;
            
            switch (explorerListTypes)
            {
                case ExplorerListTypes.ItemWithButtons:
                    InstanceExplorerListWithButtons(listView);
                    break;
                case ExplorerListTypes.ItemWithoutButtons:
                    InstanceExplorerListWithoutButtons(listView);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(explorerListTypes), explorerListTypes, null);
            }

            listView.selectionChanged += async chosenItem =>
            {
                // An empty selection, or an entry that is not a MelveNexContentBase, is ignored.
                if (chosenItem.LastOrDefault() is not MelveNexContentBase content) return;

                await SelectionAPI.SelectContent(content);
            };
        }
        
        private static void InstanceExplorerListWithButtons(ListView listView)
        {
            AddItemsToThePool(3);
            var contentList = listView.itemsSource;

            // Every entry must be a MelveNexContentBase, or this cast throws. Each item keeps a
            // reference to the list view that shows it.
            foreach (MelveNexContentBase content in listView.itemsSource)
            {
                content.ExplorerListView = listView;
            }
            
            // The list is capped at 800 in height and scrolls beyond that, unlike the fixed-height
            // lists.
            listView.style.maxHeight = 800;
            listView.style.width = new StyleLength(Length.Percent(97));

            listView.bindItem = (itemVe, i) =>
            {
                var explorerItemVe = (ExplorerItem)itemVe;
                var castedItem = (MelveNexContentBase)contentList[i]!;
                // Rows are recycled, so this reference points at whichever row is currently
                // showing the content.
                castedItem.ExplorerItem = explorerItemVe;

                var labelVe = explorerItemVe.TitleText;
                var hideShow = explorerItemVe.VisibilityToggle;
                var openInspector = explorerItemVe.OpenInspector;

                var fileName = castedItem!.Name;
                // A 25-character name becomes its first 20 characters plus "...", which is 23
                // characters; names of 20 or fewer are unchanged.
                if (fileName.Length > 20)
                {
                    fileName = fileName[..20] + "...";
                }
                
                labelVe.text = fileName;

                // A recycled row still carries the handler and timer from the content it showed
                // before. Both are detached here so the toggle does not keep driving the old
                // content.
                if (explorerItemVe.Callback is not null)
                {
                    hideShow.UnregisterCallback<ChangeEvent<bool>>(explorerItemVe.Callback);
                }

                explorerItemVe.Update?.Pause();

                hideShow.RegisterValueChangedCallback(OnVisibilityChanged);
                // Every 500 ms the toggle is refreshed from IsActive, but only while the toggle is
                // enabled in the hierarchy. When the value changes, UI Toolkit raises a
                // ChangeEvent, which passes the same state back to ChangeIsActive.
                var hideShowUpdate = hideShow.schedule.Execute(UpdateVisibility);
                hideShowUpdate.Every(500);

                // The handler and timer are stored on the row so the next bind can remove them.
                explorerItemVe.Callback = OnVisibilityChanged;
                explorerItemVe.Update = hideShowUpdate;
                openInspector.Button.ReplaceClickHandler(OnOpenInspectorClicked);
                return;

                void OnVisibilityChanged(ChangeEvent<bool> evt)
                {
                    StateModifierAndServerSync.ChangeIsActive(castedItem.BaseState, evt.newValue);
                }

                void UpdateVisibility()
                {
                    if (!hideShow.enabledInHierarchy) return;
                    var isToggled = castedItem.BaseState.IsActive;
                    hideShow.value = isToggled;
                }

                void OnOpenInspectorClicked()
                {
                    // The selection call is not awaited, so the inspector opens as soon as the
                    // call returns.
                    SelectionAPI.SelectContent(castedItem);
                    UIToolkitInterface.OpenInspector();
                }
            };

            listView.makeItem = MakeExplorerItem;
            return;

            VisualElement MakeExplorerItem()
            {
                // Detaching from any current parent lets the ListView place the element itself.
                var itemVe = NextExplorerGroup;
                itemVe.RemoveFromHierarchy();
                return itemVe;
            }
        }
        
        private static void InstanceExplorerListWithoutButtons(ListView listView)
        {
            var contentList = listView.itemsSource;

            foreach (MelveNexContentBase content in listView.itemsSource)
            {
                content.ExplorerListView = listView;
            }

            // Same fit-all-rows height as the block list: the row count times itemHeight, plus 5.
            listView.style.height = contentList.Count * listView.itemHeight + 5;

            listView.bindItem = (item, i) =>
            {
                var castedItem = (MelveNexContentBase)contentList[i];
                ((Label)item).text = castedItem.Name;
            };

            listView.makeItem = MakeExplorerItem;

            return;

            VisualElement MakeExplorerItem() => new Label();
        }
    }
}
