using MelveNex.API.User;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.UIActions.Dynamic
{
    public enum ExplorerListTypes
    {
        /// <summary>
        /// Values are compared by name only. Reordering them does not change behaviour.
        /// </summary>
        ItemWithButtons,
        ItemWithoutButtons,
        Space,
        /// <summary>
        /// The breadcrumb sidebar lists siblings as plain rows.
        /// </summary>
        Sidebar = ItemWithoutButtons
    }


}
