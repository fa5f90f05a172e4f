using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Settings;
using UnityEngine;

namespace MelveNex.Modules.HighlightPlus
{
    /// <summary>
    /// Public entry point to the outline highlight. The highlighted content and block are kept
    /// apart: a highlighted block is outlined in place of its content, and clearing the block
    /// outlines the content again.
    /// </summary>
    public static class HighlightPlusInterface
    {
        private static readonly Dictionary<HighlightReason, MelveNexContentBase> HighlightedContents =
            new Dictionary<HighlightReason, MelveNexContentBase>();

        private static readonly Dictionary<HighlightReason, BaseBlock> HighlightedBlocks =
            new Dictionary<HighlightReason, BaseBlock>();

        public static void ApplyQuality(BaselineGraphicsQuality quality)
            => HighlightPlusModule.ApplyQuality(quality);

        public static void ApplySelectionHighlightMode(SelectionHighlightMode mode)
            => HighlightPlusModule.ApplyMode(mode);

        /// <summary>
        /// Outlines the content's renderers; null clears it.
        /// </summary>
        public static void HighlightContent(MelveNexContentBase content, HighlightReason reason)
        {
            HighlightedContents[reason] = content;
            Retarget();
        }

        /// <summary>
        /// Outlines the block's renderers; null clears it.
        /// </summary>
        public static void HighlightBlock(BaseBlock block, HighlightReason reason)
        {
            HighlightedBlocks[reason] = block;
            Retarget();
        }

        /// <summary>
        /// Outlines the target of the first reason (in enum order) that has one, so clearing the
        /// guide's target outlines the selection again.
        /// </summary>
        private static void Retarget()
        {
            List<Renderer> renderers = null;
            foreach (HighlightReason reason in System.Enum.GetValues(typeof(HighlightReason)))
            {
                HighlightedBlocks.TryGetValue(reason, out var block);
                HighlightedContents.TryGetValue(reason, out var content);

                if (block != null && block.WorldInteractable != null)
                    renderers = block.WorldInteractable.renderersToHighlight;
                else if (content != null && content.WorldInteractableData != null)
                    renderers = HighlightPlusModule.OptimizeHighlightForLargeMesh(content.WorldInteractableData);

                if (renderers != null)
                    break;
            }

            HighlightPlusModule.TargetRenderers(renderers);
        }
    }
}
