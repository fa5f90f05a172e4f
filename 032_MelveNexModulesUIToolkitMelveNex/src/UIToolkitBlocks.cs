/*
 * Builds inspector UI for content blocks and places it in, or removes it from, the inspector.
 * CreateBlockVisualElement instantiates the annotation or probe inspector template according to
 * the block's class and applies mod-dependent filters to it. It then picks the element by
 * BlockType: six types get a newly constructed control, and four return a named child of the
 * template. The add and remove methods move a block's existing VisualElement into or out of the
 * annotation or probe inspector; blocks of any other class are ignored.
 */
using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using WelveNia.Container.Blocks;
using JetBrains.Annotations;
using UnityEngine.UIElements;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    internal static class UIToolkitBlocks
    {
        [Pure]
        public static VisualElement CreateBlockVisualElement(BaseBlock baseBlock)
        {
            // The class check comes first, so a block that is neither an annotation nor a probe
            // throws before its BlockType is examined.
            var visualElement = baseBlock switch
            {
                AnnotationBaseBlock => CustomVisualElements.AnnotationInspectorBlockAsset.Instantiate(),
                ProbeBaseBlock => CustomVisualElements.ProbeInspectorBlockAsset.Instantiate(),
                _ => throw new ArgumentOutOfRangeException(nameof(baseBlock), baseBlock, null)
            };

            // Filters are applied to the whole template before the queries below, so any child
            // returned already carries them.
            ApplyFilters(visualElement);

            return baseBlock.BlockType switch
            {
                BlockType.Tag => new TagBlockControl(),
                BlockType.Image => new ImageBlockControl(),
                BlockType.Note => new NoteBlockControl(),
                BlockType.Sketch2D => new SketchBlockControl(),
                BlockType.Video => new VideoBlockControl(),
                BlockType.ViewPoint3D => new ViewBlockControl(),
                BlockType.Gps => visualElement.Q<VisualElement>("gps-block"),
                BlockType.Magnetometer =>  visualElement.Q<VisualElement>("sensor-block"),
                BlockType.TapeMeasure => visualElement.Q<VisualElement>("tape-measure-block"),
                BlockType.Orientation => visualElement.Q<VisualElement>("orientation-block"),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private static void ApplyFilters(VisualElement visualElement)
        {
            // Only when ConstructionFieldTrip is in AppConfig.Mods: the text fields stop receiving
            // pointer picks, and the capture button is taken out of layout with display None.
            if (AppConfig.Mods.Contains(WelveNixMods.ConstructionFieldTrip))
            {
                UIToolkitUtils.FindAllTextFieldsAndSetPickingMode(visualElement, PickingMode.Ignore);
                visualElement.Q<Button>("capture-button").style.display = DisplayStyle.None;
            }
        }

        /// <summary>
        /// Adds the block to the inspector UI
        /// </summary>
        public static void AddBlockVisualElementToInspector(BaseBlock baseBlock)
        {
            if (baseBlock is AnnotationBaseBlock annotationBaseBlock)
            {
                // Adds the block's VisualElement, which must already be set; this method does not
                // create it.
                UIToolkitElements.AnnotationInspectorBlocks.Add(annotationBaseBlock.VisualElement);
            }
            else if (baseBlock is ProbeBaseBlock probeBaseBlock)
            {
                UIToolkitElements.ProbeInspectorBlocks.Add(probeBaseBlock.VisualElement);
            }
        }

        public static void RemoveBlockVisualElementFromInspector(BaseBlock block)
        {
            if (block is AnnotationBaseBlock annotationBaseBlock)
            {
                // Wherever it is shown: the inspector's list may not hold it (found emptied after a move while the block was selected).
                annotationBaseBlock.VisualElement.RemoveFromHierarchy();
            }
            else if (block is ProbeBaseBlock probeBaseBlock)
            {
                // Removes the element only from the ProbeInspectorBlocks list.
                UIToolkitElements.ProbeInspectorBlocks.Remove(probeBaseBlock.VisualElement);
            }
        }
    }
}
