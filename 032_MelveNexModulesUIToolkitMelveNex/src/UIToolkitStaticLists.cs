/*
 * Binds the GUI's list views: the explorer's project list uses pooled rows, while lobby and
 * lobby-member lists use plain labels. The static constructor loads assets and starts filling a
 * pool of 40 project rows, one per yield, that makeItem draws from. A project row shows the name,
 * a parsed creation date, the owner email's local part and a thumbnail; a missing thumbnail is
 * downloaded and applied only if the row still shows that item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.SpacesHelper;
using WelveNia;
using WelveNia.Container.Lists;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UIElements;
using Label = UnityEngine.UIElements.Label;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    public static class UIToolkitStaticLists
    {
        private static readonly VisualTreeAsset AnnotationListItem;

        private static readonly Texture2D DefaultThumbnail;

        //----------------------
        private static readonly List<ListElement3> _projectItemPool;

        /// <summary>
        /// The number of rows the constructor queues; rows made later by NextProjectItem are not
        /// added to the pool.
        /// </summary>
        const int MaxPoolSize = 40;

        static UIToolkitStaticLists()
        {
            _projectItemPool = new List<ListElement3>();
            
            
            AnnotationListItem = MelveNexLoader.Addressable<VisualTreeAsset>("annotation-list-item.uxml");
            DefaultThumbnail = MelveNexLoader.Addressable<Texture2D>("Icons/custom-icons/space2.png");

            // Fire and forget: the pool fills over several frames, one row per yield.
            _ = AddItemsToThePool(MaxPoolSize);
        }

        static ListElement3 NextProjectItem
        {
            get
            {
                // A pooled row is handed out only while no list holds it; when every pooled row is in use
                // (the pool still filling, or more rows than it holds), a new row is made, so no row is shared.
                return _projectItemPool.FirstOrDefault(row => row.parent == null) ?? new ListElement3();
            } 
        }

        static async Task AddItemsToThePool(int nNewItems)
        {
            // One row per yield, so the rows are built across several turns rather than all at
            // once.
            for (var i = 0; i < nNewItems; i++)
            {
                await Task.Yield();
                _projectItemPool.Add(new ListElement3());
            }
        }
        //------------------------------------
        #region Initialization


            internal static void InitializeListsBinding(List<AvailableProjectItem> availableProjectItems) 
                => BindProjectsList(availableProjectItems, UIToolkitElementsQueries.UIToolkitElements.ExplorerAvailableProjectsList);

            static void BindProjectsList(List<AvailableProjectItem> availableProjectItems, ListView listView)
            {
                VisualElement MakeItem() => NextProjectItem;


                var scollView = listView.Q<ScrollView>();
                // Clamped touch scrolling stops at the ends of the list instead of overshooting.
                scollView.touchScrollBehavior = ScrollView.TouchScrollBehavior.Clamped;

                // A fixed 72-pixel row height for every project row.
                listView.fixedItemHeight = 72;
                // ListView does not await this async lambda. Everything after the first await runs
                // later, when the row may already be bound to another item, hence the item.Element
                // check before the thumbnail is set.
                listView.bindItem = async (e, i) =>
                {
                    var item = availableProjectItems[i];
                    var element = (ListElement3) e;
                    // Records which row currently shows this item; the thumbnail step compares
                    // against it.
                    item.Element = element;
                    
                    // The row is marked invalid when not all space metadata passed, and is active
                    // while the space is loaded.
                    element.SetInvalid(!item.AllSpaceMetaDataPassed);
                    
                    element.SetActive(LoadedSpaces.IsLoaded(item), false, WelveNixVisualElement.TabDirection.Right);

                    var label1    = element.Label1;
                    var label2    = element.LabelMeta1;
                    var label3    = element.LabelMeta2;
                    var imageElement = element.Icon;

                    label1.text = item.Name;

                    //    LABEL 2
                    var creationDate = item.ClonedDate ?? item.CreationDate;

                    // The exact "dd/MM/yyyy" form is tried first, then a general parse in the
                    // current culture. A parsed date is shown in the short "d" format, and
                    // otherwise the raw string is shown unchanged.
                    bool parsed = DateTime.TryParseExact(creationDate, "dd/MM/yyyy", new CultureInfo("en-US"), DateTimeStyles.None, out DateTime date);
                    if(!parsed) parsed = DateTime.TryParse(creationDate, out date);

                    label2.text = parsed ? date.ToString("d") : creationDate;

                    //    LABEL 3
                    string email = item.CurrentOwnerEmail;
                    // Only the text before the first "@" is shown; a value without "@" is shown
                    // whole.
                    if (email.Contains("@")) 
                        email = email.Split('@')[0];
                    label3.text = email;
                    
                    
                    var thumbnail = SpaceThumbnails.GetThumbnail(item);
                    // Unity's object truth test treats a missing texture as false, so the default
                    // thumbnail is used.
                    imageElement.style.backgroundImage = thumbnail ? thumbnail : DefaultThumbnail;
                    // A picture the server holds for the space and not yet here is shown once GrabTexture has
                    // downloaded (and stored) it, while the row still shows this space.
                    if (!thumbnail && item.ThumbnailId != null && await SpacesHelperInterface.GrabTexture(item.ThumbnailId, item.SpaceId, ImageType.SpaceMetaThumbnail) is { } grabbed && item.Element == element)
                        imageElement.style.backgroundImage = grabbed;

                    await Task.Yield();
                };

                // The rows come from the same list that bindItem indexes into.
                listView.itemsSource = availableProjectItems;
                listView.makeItem = MakeItem;
            }
        private static void HackScrollSpeedForLists(ScrollView s) => 
            s.GetType().GetField("m_SingleLineHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s, 500);

        #endregion

        #region Public SetupLists
        /// <summary>
        /// Each row is a Label showing the lobby's "MelveNexLobbyName" data value. A missing key,
        /// or a blank or whitespace value, shows "No Name".
        /// </summary>
        internal static void SetupContentList(List<Lobby> contentList, ListView listView)
        {
            listView.itemsSource = contentList;
            
            // Bind the data
            BindItemsToList(listView, (e, i) => 
                { (e as Label).text = !contentList[i].Data.TryGetValue("MelveNexLobbyName", out var name) ? "No Name" : string.IsNullOrWhiteSpace(name.Value) ? "No Name" : name.Value; });

            return;

            void BindItemsToList(ListView s, Action<VisualElement, int> bindItem)
            {
                s.bindItem = bindItem;
                s.makeItem = MakeItem;
            }

            VisualElement MakeItem() => new Label();
        }
        /// <summary>
        /// Each row is a Label showing the member's player name in that player's colour.
        /// </summary>
        internal static void SetupContentList(List<LobbyMember> contentList, ListView listView)
        {
            listView.itemsSource = contentList;

            // Bind the data
            BindItemsToList(listView, (e, i) =>
            {
                (e as Label).text = contentList[i].playerName;
                (e as Label).style.color = contentList[i].playerColor;
            });

            return;

            void BindItemsToList(ListView c, Action<VisualElement, int> bindItem)
            {
                c.bindItem = bindItem;
                c.makeItem = MakeItem;
            }

            VisualElement MakeItem() => new Label();
        }
        #endregion
    }
}
