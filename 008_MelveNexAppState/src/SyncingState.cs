/*
 * Tracks flags for posting and syncing available spaces and for refreshing metadata. Setting
 * RefreshingMetaData to true adds the "unity-disabled" class to the load-space button, and setting
 * it to false removes that class. Assigning the value it already holds returns early and leaves
 * the button untouched.
 */
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.AppState
{
    public static class SyncingState
    {
        public static bool PostingAvailableSpaces;
        public static bool SyncingAvailableSpaces;

        private static bool _refreshingMetaData;
        public static bool RefreshingMetaData { 
            get => _refreshingMetaData; 
            set {

                if (value == _refreshingMetaData) return;
                _refreshingMetaData = value;

                if (value)
                {
                    UIToolkitElements.LoadSpaceButton.Button.AddToClassList("unity-disabled");
                    return;
                }

                UIToolkitElements.LoadSpaceButton.Button.RemoveFromClassList("unity-disabled");
            }
        }
    }

}
