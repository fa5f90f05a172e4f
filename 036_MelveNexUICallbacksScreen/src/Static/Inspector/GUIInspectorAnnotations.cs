/*
 * Drives the annotation inspector's add-block flow. One button reveals a row of block-type
 * buttons, and cancel hides that row again. Each type button creates a block of its type on the
 * last selected annotation and then selects it. These handlers always leave the type picker and
 * the add button in opposite display states, so one of them is shown and the other hidden.
 */
using System.Threading.Tasks;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.API.Selection;
using MelveNex.UI.UIActions;
using UnityEngine.UIElements;
using System;
using UnityEngine;

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    internal static class GUIInspectorAnnotations
    {
        public static void RegisterAnnotationsCallbacks()
        {
            UIToolkitElements.AnnotationInspectorAddBlockButton.Button.clicked += () =>
            {
                UIToolkitElements.AnnotationInspectorAddBlockByType.style.display = DisplayStyle.Flex;
                UIToolkitElements.AnnotationInspectorAddBlockButton.style.display = DisplayStyle.None;
            };

            UIToolkitElements.AnnotationInspectorAddBlockCancelButton.Button.clicked += () =>
            {
                UIToolkitElements.AnnotationInspectorAddBlockByType.style.display = DisplayStyle.None;
                UIToolkitElements.AnnotationInspectorAddBlockButton.style.display = DisplayStyle.Flex;
                
            };

            // Each button creates the block type it names.
            UIToolkitElements.AnnotationInspectorAddNoteBlockButton.Button.clicked += async () =>
            {     await AddNoteToAnnotationInspector(BlockType.Note);
            };

            UIToolkitElements.AnnotationInspectorAddViewBlockButton.Button.clicked += async () =>
            {
                await AddNoteToAnnotationInspector(BlockType.AnnotationView);
            };
      
            UIToolkitElements.AnnotationInspectorAddClipBlockButton.Button.clicked += async () =>
            {
                await AddNoteToAnnotationInspector(BlockType.Clipping);
            };
            UIToolkitElements.AnnotationInspectorAddCalloutBlockButton.Button.clicked += async () =>
            {
                await AddNoteToAnnotationInspector(BlockType.Callout);
            }; 
            UIToolkitElements.AnnotationInspectorAddSketchButton.Button.clicked += async () =>
            {
                await AddNoteToAnnotationInspector(BlockType.Sketch);
            };
            UIToolkitElements.AnnotationInspectorAddSensorBlockButton.Button.clicked += async () =>
            {
                 await AddNoteToAnnotationInspector(BlockType.Sensor);
            };
            UIToolkitElements.AnnotationInspectorAddImageBlockButton.Button.clicked += async () =>
            {
                await AddNoteToAnnotationInspector(BlockType.Image);
            };

            // The video block has no handler here. Its button is hidden at registration, so that
            // type cannot be chosen.
            UIToolkitElements.AnnotationInspectorAddVideoBlockButton.style.display = DisplayStyle.None;
            
        }

        /// <summary>
        /// The picker is closed and the add button restored before the await, so the picker is
        /// already gone while the block is being created. A view block is captured and made visible
        /// before it is selected. Every other type goes straight to SelectBlock with the block that
        /// was returned.
        /// </summary>
        internal static async Task AddNoteToAnnotationInspector(BlockType annotationType)
        {
            UIToolkitElements.AnnotationInspectorAddBlockByType.style.display = DisplayStyle.None;
            UIToolkitElements.AnnotationInspectorAddBlockButton.style.display = DisplayStyle.Flex;

            var block = await UIActionsInterface.AddNEWBlockToLastSelectedAnnotation(annotationType);
            if (block is AnnotationViewBlock viewBlock)
            {
                AnnotationsBlocksActionsAPI.Capture(viewBlock);
                viewBlock.Visible = true;
            }

            await SelectionAPI.SelectBlock(block);
        }
        
    }
}
