/*
 * Loads the explorer group UXML template once, in the static constructor on first use of the
 * class, and keeps it in a read-only field for reuse.
 */
using MelveNex.Core.PrimalRoutines;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI
{
    public static class UIToolkitTemplates
    {
        public static readonly VisualTreeAsset ExplorerGroupControl;

        static UIToolkitTemplates()
        {
            ExplorerGroupControl = 
                MelveNexLoader
                    .Addressable<VisualTreeAsset>("UXML_Templates/AdvancedControls/explorer-group.uxml");
        }
    }
}
