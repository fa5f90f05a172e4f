/*
 * Re-exposes the global selector's selected space metadata, content, world interactable and block
 * as read-only properties. Each property is read live on every access, not cached.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;

namespace MelveNex.AppState
{
    public static class SelectionState
    {
        public static SpaceMetaData SelectedSpaceMeta => GlobalSelector.SelectedSpaceMeta;
        public static MelveNexContentBase SelectedContent => GlobalSelector.SelectedContent;
        public static MelveNexWorldInteractableData SelectedWorldInteractable => GlobalSelector.SelectedWorldInteractable;
        public static BaseBlock SelectedBlock => GlobalSelector.SelectedBlock;
    }
}
