using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Modules.SelectionHistory
{
    public static class SelectionHistory
    {
        public static void AddToHistory(MelveNexContentBase content)
        {
            // Null selections are ignored and leave the history unchanged.
            if (content == null) return;

            // If nothing was ever selected, add the current selection to the history list and make its index to 0.
            if (SelectionHistoryData.CurrentIndex == -1)
            {
                SelectionHistoryData.SelectionHistoryList.Add(content);
                // The index moves from -1 to 0, the first entry.
                SelectionHistoryData.CurrentIndex++;
                return;
            }

            // Remove the oldest entry from the history so that the maximum allowed size is not exceeded.
            if (SelectionHistoryData.SelectionHistoryList.Count == SelectionHistoryData.MaxHistorySize)
            {
                // Dropping the oldest entry shifts every later entry down by one, so the index is
                // lowered, when above zero, to keep pointing at the same entry. This runs before the repeat check,
                // so reselecting the current item on a full list still drops the oldest entry.
                SelectionHistoryData.SelectionHistoryList.RemoveAt(0);
                if (SelectionHistoryData.CurrentIndex > 0) SelectionHistoryData.CurrentIndex--;
            }

            // A repeat is judged against the entry at the current index, not against the last
            // entry in the list.
            var lastElement = SelectionHistoryData.SelectionHistoryList[SelectionHistoryData.CurrentIndex];

            // If the new content is the same as the last selection, just exit the method.
            if (content == lastElement) return;

            // Add the new content to the history list and move the current index forward.
            SelectionHistoryData.SelectionHistoryList.Add(content);
            // The new entry is added at the end of the list, and the index moves to that entry.
            SelectionHistoryData.CurrentIndex = SelectionHistoryData.SelectionHistoryList.Count - 1;
        }

        public static void ClearHistory()
        {
            SelectionHistoryData.SelectionHistoryList.Clear();
            // An index of -1 marks an empty history, which is what AddToHistory checks for.
            SelectionHistoryData.CurrentIndex = -1;
        }

        /// <summary>
        /// The checks run in this order on purpose. A single entry has index 0, which also equals
        /// Count - 1, so the end-of-list check must come after the index-0 checks or it would
        /// enable the backward button.
        /// </summary>
        public static void UpdateSelectionHistoryButtonStyle()
        {
            // If nothing was selected, disable the buttons.
            if (SelectionHistoryData.SelectionHistoryList.Count == 0)
            {
                UIToolkitElements.DeselectAllButton.SetEnabledAndChildren(false);
                UIToolkitElements.BackwardButton.SetEnabledAndChildren(false);
                UIToolkitElements.ForwardButton.SetEnabledAndChildren(false);
                return;
            }

            // If only something was selected, enable only the deselect all button.
            if (SelectionHistoryData.CurrentIndex == 0 && SelectionHistoryData.SelectionHistoryList.Count == 1)
            {
                UIToolkitElements.DeselectAllButton.SetEnabledAndChildren(true);
                UIToolkitElements.BackwardButton.SetEnabledAndChildren(false);
                UIToolkitElements.ForwardButton.SetEnabledAndChildren(false);
                return;
            }

            // If the selection index is at the top and some other selections are there, enable the deselect and forward buttons.
            if (SelectionHistoryData.CurrentIndex == 0 && SelectionHistoryData.SelectionHistoryList.Count > 1)
            {
                UIToolkitElements.DeselectAllButton.SetEnabledAndChildren(true);
                UIToolkitElements.BackwardButton.SetEnabledAndChildren(false);
                UIToolkitElements.ForwardButton.SetEnabledAndChildren(true);
                return;
            }

            // If the selection index is at the end, enable the deselect and backward buttons.
            if (SelectionHistoryData.CurrentIndex == SelectionHistoryData.SelectionHistoryList.Count - 1)
            {
                UIToolkitElements.DeselectAllButton.SetEnabledAndChildren(true);
                UIToolkitElements.BackwardButton.SetEnabledAndChildren(true);
                UIToolkitElements.ForwardButton.SetEnabledAndChildren(false);
                return;
            }

            // Otherwise, enable both the backward and forward buttons.
            UIToolkitElements.BackwardButton.SetEnabledAndChildren(true);
            UIToolkitElements.ForwardButton.SetEnabledAndChildren(true);
        }
    }
}
