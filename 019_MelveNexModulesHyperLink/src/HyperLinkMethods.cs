/*
 * Turns an "@" typed into a note into a link picker and then into a link in the note text.
 * ProcessTextInput compares the "@" positions before and after each edit to switch the note's
 * search mode on or off and to track which "@" started the search. While search mode is on,
 * NoteBlockListSearch collects the last selected space's content. On its first call it opens the
 * popup with every item, and on later calls it shows only items whose names contain the word typed
 * after the "@". AddHyperLinkInventory fills the popup's list view and wires a selection handler.
 * That handler rewrites the note text with a content reference or a placeholder link, then ends
 * search mode and closes the popup. The "@" position and the handler live in static fields, so all
 * note blocks share one search at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.GUI.WelveNia.Container.Blocks;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Blocks;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Modules.HyperLink
{
    public static class HyperLinkMethods
    {
        /// <summary>
        /// Position in the current note text of the "@" that started the active search. It is set
        /// when an "@" is added, moved along by later edits, and read when a list item is picked.
        /// </summary>
        private static int _indexOfAddSymbol;
        /// <summary>
        /// The selection handler last subscribed by AddHyperLinkInventory, kept so that the next
        /// call can unsubscribe it before adding a new one.
        /// </summary>
        private static Action<IEnumerable<object>> _selectionChangedHandler;

        /// <summary>
        /// Must be called with the text before and after each edit. A rise in the "@" count starts
        /// a search and a drop ends it, and any other edit only refreshes the list while a search
        /// is active.
        /// </summary>
        public static void ProcessTextInput(string oldNoteText, string inputValue, NoteBlockControl noteBlockControl)
        {
            var indicesOfAtSymbolOld = GetIndicesOfCharacter(oldNoteText, '@');
            var indicesOfAtSymbolNew = GetIndicesOfCharacter(inputValue, '@');
            if (indicesOfAtSymbolNew.Length > indicesOfAtSymbolOld.Length)
            {
                noteBlockControl.NoteSearchMode = true;
                // Except yields the positions in the new text that the old text lacked, which is
                // the new "@". For example, old "a@b" [1] and new "a@b@" [1,3] give 3. When an "@"
                // is typed before an existing one, old "x@" [1] and new "@x@" [0,2] give 0 first.
                // A larger count guarantees at least one such position.
                _indexOfAddSymbol = indicesOfAtSymbolNew.Except(indicesOfAtSymbolOld).FirstOrDefault();
            }

            if (indicesOfAtSymbolNew.Length < indicesOfAtSymbolOld.Length)
            {
                noteBlockControl.NoteSearchMode = false;
                // Deleting any "@" ends the search, even if the deleted "@" is not the one being
                // tracked.
                HyperLinkPopUpControl.CloseHyperLinkWindow();
            }

            if (!noteBlockControl.NoteSearchMode) return;

            // With the count unchanged, an edit before the "@" moves it: the stored index follows
            // the same "@" by its place among them.
            if (indicesOfAtSymbolNew.Length == indicesOfAtSymbolOld.Length)
            {
                // If the tracked index no longer matches an old "@" position, the index is kept
                // unchanged.
                var placeOfAddSymbol = Array.IndexOf(indicesOfAtSymbolOld, _indexOfAddSymbol);
                if (placeOfAddSymbol >= 0) _indexOfAddSymbol = indicesOfAtSymbolNew[placeOfAddSymbol];
            }

            NoteBlockListSearch(noteBlockControl, inputValue, _indexOfAddSymbol);
        }

        /// <summary>
        /// Returns the ascending positions of every occurrence, for example "a@b@" with '@' gives
        /// [1,3]. Empty text gives an empty array.
        /// </summary>
        private static int[] GetIndicesOfCharacter(string text, char character)
        {
            return text.Select((c, i) => c == character ? i : -1).Where(i => i != -1).ToArray();
        }

        private static void NoteBlockListSearch(NoteBlockControl noteBlockControl, string inputValue, int indexOfAddSymbol)
        {
            var listOfAllContent = GetListOfAllContent();

            var selectedSpace = GlobalSelector.LastSelectedSpace;
            // Refreshes the space's block dictionary before every list update.
            selectedSpace.loadedBlockDictionary = selectedSpace.GetDictionaryOfAllBlocks();


            // The first call only marks the window open and shows the full list, and every call
            // after that filters by the typed term.
            if (!noteBlockControl.hyperLinkPopUpControl.hyperLinkWindowOpen)
            {
                noteBlockControl.hyperLinkPopUpControl.hyperLinkWindowOpen = true;
                HyperLinkPopUpControl.OpenHyperLinkWindow(noteBlockControl);

                AddHyperLinkInventory(noteBlockControl, listOfAllContent, indexOfAddSymbol);
            }
            else
            {
                var sortedList = DynamicListSorting(inputValue, listOfAllContent, indexOfAddSymbol);
                AddHyperLinkInventory(noteBlockControl, sortedList, indexOfAddSymbol);
            }
        }

        /// <summary>
        /// Filters rather than reorders, so matches keep the GetLogoKey order of the full list.
        /// </summary>
        private static List<object> DynamicListSorting(string inputValue, List<object> listOfAllContent,
            int indexOfAddSymbol)
        {
            // The term ends at the first space or newline after the "@", whichever comes first, or
            // at the end of the text if neither follows.
            var searchStringEnd = inputValue.IndexOf(' ', indexOfAddSymbol);
            var endOfLine = inputValue.IndexOf('\n', indexOfAddSymbol);

            if (endOfLine != -1 && endOfLine < searchStringEnd)
            {
                searchStringEnd = endOfLine;
            }

            if (searchStringEnd == -1 && endOfLine != -1)
            {
                searchStringEnd = endOfLine;
            }

            if (searchStringEnd == -1 && endOfLine == -1)
            {
                searchStringEnd = inputValue.Length;
            }

            // For "see @pum rest" with "@" at 4, the space is at 8 and Substring(5, 3) gives
            // "pum". With nothing typed after the "@" the term is empty, and every name contains
            // it, so all items match.
            var searchString = inputValue.Substring(indexOfAddSymbol + 1, searchStringEnd - indexOfAddSymbol - 1).ToLower();

            var listOfSearchedContentObjects = new List<object>();

            foreach (var item in listOfAllContent)
            {
                if (ReturnItemName(item).ToLower().Contains(searchString))
                {
                    listOfSearchedContentObjects.Add(item);
                }
            }

            return listOfSearchedContentObjects;
        }


        /// <summary>
        /// Lowercased by callers for matching and display. Any type outside these five throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string ReturnItemName(object item)
        {
            string itemName = item switch
            {
                MelveNexStaticMeshData meshData => meshData.Name,
                MelveNexObject3D object3D => object3D.Name,
                AnnotationBaseBlock baseBlock => baseBlock.Name,
                MelveNexSpace melveNexSpace => melveNexSpace.Name,
                VisualElement element => element.name,
                _ => throw new ArgumentOutOfRangeException(nameof(item), item, null)
            };
            return itemName;
        }

        /// <summary>
        /// Has no VisualElement case, so the selection handler sends VisualElement items to
        /// AddEmptyLinkToString instead of to AddHyperLinkToString.
        /// </summary>
        private static string ReturnContentId(object item)
        {
            string contentItem = item switch
            {
                MelveNexStaticMeshData meshData => meshData.MelveNexContentId,
                MelveNexObject3D object3D => object3D.MelveNexContentId,
                AnnotationBaseBlock baseBlock => baseBlock.WelveNixResourceId,
                MelveNexSpace melveNexSpace => melveNexSpace.WelveNixResourceId,
                _ => throw new ArgumentOutOfRangeException(nameof(item), item, null)
            };
            return contentItem;
        }

        private static List<object> GetListOfAllContent()
        {
            var listOfAllContent = new List<object>();

            var selectedSpace = GlobalSelector.LastSelectedSpace;

            var textBlocks = selectedSpace.GetAllBlocks();

            var meshes = selectedSpace.Contents.StaticMeshes;

            var objects3D = GlobalSelector.LastSelectedSpace.Contents.Objects3D;

            // The popup's static elements come first, followed by the space itself, its meshes,
            // its 3D objects and its blocks.
            listOfAllContent.AddRange(HyperLinkPopUpControl.StaticElements);
            
            listOfAllContent.Add(GlobalSelector.LastSelectedSpace);
            listOfAllContent.AddRange(meshes);
            listOfAllContent.AddRange(objects3D);
            listOfAllContent.AddRange(textBlocks);
            

            // OrderBy is stable, so items with the same key keep this insertion order. An item
            // with an unhandled type makes GetLogoKey throw, which aborts the whole list.
            var orderedAllContent = listOfAllContent.OrderBy(GetLogoKey).ToList();
            return orderedAllContent;
        }


        private static void AddHyperLinkInventory(NoteBlockControl noteBlockControl, List<object> listOfAllContent, int indexOfAddSymbol)
        {
            var listView = noteBlockControl.hyperLinkPopUpControl.listView;
            listView.Clear();


            // The bindItem closure below also captures this list, so row indexes refer to the same
            // items as itemsSource.
            listView.itemsSource = listOfAllContent!;

            listView.makeItem = MakeItem;

            // Finds the row's Label and Image by query, because MakeItem creates exactly one of
            // each.
            listView.bindItem = (element, index) =>
            {
                if (listOfAllContent != null)
                {
                    var hyperLinkPopUp = listOfAllContent[index];

                    var label = element.Q<Label>();
                    var icon = element.Q<Image>();

                    label!.text = ReturnItemName(hyperLinkPopUp).ToLower();

                    PaintListViewElement(hyperLinkPopUp, icon);
                }
            };

            listView.destroyItem = DestroyItem;

            // Row height is 26 plus 4 padding. With 1 to 9 items the list fits its contents, for
            // example 3 items give 82. With 10 or more items the height is fixed at 240, and an
            // empty list collapses to zero.
            switch (listOfAllContent.Count)
            {
                case 0:
                    listView.style.height = 0;
                    listView.style.minWidth = 0;
                    break;
                case < 10 when listOfAllContent.Count > 0:
                    listView.style.height = listOfAllContent.Count * 26 + 4;
                    listView.style.minWidth = 210;
                    break;
                default:
                    listView.style.height = 240;
                    listView.style.minWidth = 210;
                    break;
            }

            // Each call captures a new list and "@" index, so the previous handler is removed from
            // this list view to keep a stale one from rewriting the text.
            if (_selectionChangedHandler != null)
            {
                listView.selectionChanged -= _selectionChangedHandler;
            }

            _selectionChangedHandler = selection =>
            {
                var selectedItems = selection.ToList();

                if (!selectedItems.Any()) return;
                // Only the first selected item is used, and an empty selection is ignored.
                var selectedData = selectedItems.First();
                var textFieldContent = noteBlockControl.TextFieldNoteContent.value;
                string newNoteText;
                if (selectedData is VisualElement)
                {
                    newNoteText = AddEmptyLinkToString(indexOfAddSymbol, textFieldContent);
                }
                else
                {
                    newNoteText = AddHyperLinkToString(selectedData, indexOfAddSymbol, textFieldContent);
                }

                // Writing the new text before clearing search mode and closing the window finishes
                // the link in one step.
                noteBlockControl.TextFieldNoteContent.value = newNoteText;
                noteBlockControl.NoteSearchMode = false;
                HyperLinkPopUpControl.CloseHyperLinkWindow();
            };

            listView.selectionChanged += _selectionChangedHandler;

            // Takes the row out of the visual tree when the list view discards it.
            void DestroyItem(VisualElement element)
            {
                element.RemoveFromHierarchy();
            }

            // Each row is a horizontal container holding a 20 by 20 icon and a label that takes
            // the remaining width.
            VisualElement MakeItem()
            {
                var newListEntry = new VisualElement
                {
                    style =
                    {
                        flexDirection = FlexDirection.Row,
                        marginBottom = 5,
                        marginLeft = 5,
                        marginTop = 5
                    }
                };

                // Create the icon Image
                var icon = new Image
                {
                    style =
                    {
                        width = 20,
                        height = 20,
                        marginRight = 5,
                        marginTop = 2
                    }
                };
                newListEntry.Add(icon);

                var newListEntryText = new Label
                {
                    style =
                    {
                        flexGrow = 1,
                        fontSize = 14,
                        flexBasis = 0,
                        marginTop = 2
                    }
                };
                newListEntry.Add(newListEntryText);

                return newListEntry;
            }
        }

        /// <summary>
        /// Builds "[id/name (TypeName)]" and places it right after the "@", replacing the typed
        /// term while keeping the "@" itself.
        /// </summary>
        private static string AddHyperLinkToString(object selectedData, int indexOfAddSymbol, string noteText)
        {
            var contentInfo = "[" + ReturnContentId(selectedData) + "/" + ReturnItemName(selectedData) + " (" +
                              selectedData.GetType().Name + ")]";
            var searchStringEnd = noteText.IndexOf(' ', indexOfAddSymbol);
            var endOfLine = noteText.IndexOf('\n', indexOfAddSymbol);

            // Takes the newline when it comes before the space or when there is no space, and the
            // end of the text when neither is found.
            if (endOfLine != -1 && (searchStringEnd == -1 || endOfLine < searchStringEnd))
            {
                searchStringEnd = endOfLine;
            }

            if (searchStringEnd == -1)
            {
                searchStringEnd = noteText.Length;
            }

            // Check if the character before '@' is a space, and if not, insert a space
            if (indexOfAddSymbol > 0 &&
                noteText[indexOfAddSymbol - 1] != ' ' &&
                noteText[indexOfAddSymbol - 1] != '\n')
            {
                noteText = noteText.Insert(indexOfAddSymbol, " ");
                indexOfAddSymbol++; // Adjust index since we've added a space before '@'
                searchStringEnd++;
            }

            // An "@" at the very start of the text gets no space, because index 0 skips the check.
            return noteText.Remove(indexOfAddSymbol + 1, searchStringEnd - indexOfAddSymbol - 1)
                .Insert(indexOfAddSymbol + 1, contentInfo);
        }

        private static string AddEmptyLinkToString(int indexOfAddSymbol, string noteText)
        {
            var contentInfo = "[Link text Here](https://link-url-here.org)";

            if (indexOfAddSymbol > 0 &&
                noteText[indexOfAddSymbol - 1] != ' ' &&
                noteText[indexOfAddSymbol - 1] != '\n')
            {
                noteText = noteText.Insert(indexOfAddSymbol, " ");
                indexOfAddSymbol++; // Re-adjust index since we've added a space before '@'
            }

            return noteText.Remove(indexOfAddSymbol, 1)
                .Insert(indexOfAddSymbol, contentInfo);
        }

        /// <summary>
        /// Cases are tested in order, and a type matched by none of them leaves the icon unchanged.
        /// The texture is still resolved when icon is null, but it is not applied.
        /// </summary>
        private static void PaintListViewElement(object contentObject, VisualElement icon)
        {
            Texture2D texture2DIcon;
            switch (contentObject)
            {
                // Content items are tinted yellow. A MelveNexContentBase subtype other than these
                // three throws.
                case MelveNexContentBase:
                {
                    switch (contentObject)
                    {
                        case MelveNexSpace:
                            texture2DIcon = MelveNexLoader.SpaceIcon;
                            break;
                        case MelveNexStaticMeshData:
                            texture2DIcon = MelveNexLoader.MeshIcon;
                            break;
                        case MelveNexObject3D:
                            texture2DIcon = MelveNexLoader.Object3DIcon;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(contentObject), contentObject, null);
                    }

                    if (icon != null)
                        icon.style.unityBackgroundImageTintColor = WelveNixColors.Yellow;
                    if (icon != null)
                        icon.style.backgroundImage = texture2DIcon;

                    break;
                }
                // Blocks are tinted blue and get their icon by BlockType. Image and View share the
                // camera icon, and Note and Sketch share the pen-tool icon.
                case AnnotationBaseBlock block:
                {
                    switch (block.BlockType)
                    {
                        case BlockType.Text:
                            texture2DIcon =
                                MelveNexLoader.Addressable<Texture2D>("icons-white/file-text.png");

                            break;
                        case BlockType.Image:
                            texture2DIcon =
                                MelveNexLoader.Addressable<Texture2D>("icons-white/camera.png");
                            break;
                        case BlockType.Clip:
                            texture2DIcon =
                                MelveNexLoader.Addressable<Texture2D>("icons-white/crop.png");
                            break;
                        case BlockType.Label:
                            texture2DIcon =
                                MelveNexLoader.Addressable<Texture2D>("icons-white/tag.png");
                            break;
                        case BlockType.Note:
                            texture2DIcon =
                                MelveNexLoader.Addressable<Texture2D>("icons-white/pen-tool.png");
                            break;
                        case BlockType.View:
                            texture2DIcon =
                                MelveNexLoader.Addressable<Texture2D>("icons-white/camera.png");
                            break;
                        case BlockType.Sketch:
                            texture2DIcon =
                                MelveNexLoader.Addressable<Texture2D>("icons-white/pen-tool.png");
                            break;
                        case BlockType.Sensor:
                            texture2DIcon =
                                MelveNexLoader.Addressable<Texture2D>("icons-white/command.png");
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(block), block, null);
                    }

                    if (icon != null)
                        icon.style.unityBackgroundImageTintColor = WelveNixColors.Blue2;
                    if (icon != null)
                        icon.style.backgroundImage = texture2DIcon;

                    break;
                }
                // Popup static elements get the white link icon.
                case VisualElement:
                    texture2DIcon = MelveNexLoader.Addressable<Texture2D>("icons-white/link.png");
                    if (icon != null)
                        icon.style.unityBackgroundImageTintColor = WelveNixColors.White;
                    if (icon != null)
                        icon.style.backgroundImage = texture2DIcon;
                    break;
            }
        }

        /// <summary>
        /// Sort key for the popup list: static elements 0, the space 1, meshes 2, 3D objects 3, and
        /// blocks 4 to 11 in the BlockType order listed. Any other type or block type throws.
        /// </summary>
        private static int GetLogoKey(object item)
        {
            int icon;

            switch (item)
            {
                case AnnotationBaseBlock block:
                {
                    switch (block.BlockType)
                    {
                        case BlockType.Text:
                            icon = 4;
                            break;
                        case BlockType.Image:
                            icon = 5;
                            break;
                        case BlockType.Clip:
                            icon = 6;
                            break;
                        case BlockType.Label:
                            icon = 7;
                            break;
                        case BlockType.Note:
                            icon = 8;
                            break;
                        case BlockType.View:
                            icon = 9;
                            break;
                        case BlockType.Sketch:
                            icon = 10;
                            break;
                        case BlockType.Sensor:
                            icon = 11;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(block), block, null);
                    }

                    break;
                }
                case MelveNexSpace:
                    icon = 1;
                    break;
                case MelveNexStaticMeshData:
                    icon = 2;
                    break;
                case MelveNexObject3D:
                    icon = 3;
                    break;
                case VisualElement:
                    icon = 0;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(item), item, null);
            }

            return icon;
        }

    }
}
