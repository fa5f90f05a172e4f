/*
 * Builds the inspector's visual elements for every block of an annotation or a probe. For each
 * block, UIToolkitInterface creates an element that is stored on the block before the block's
 * actions are bound, so the binding call sees the new element.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Modules.UIToolkitMelveNex;

namespace MelveNex.UI.UIActions.Dynamic.Inspector
{
    public static class GUIDynamicInspector
    {
        public static void SetupInspectorForBlockAnnotations(MelveNexAnnotation annotation)
        {
            foreach (var block in annotation.Blocks)
            {
                block.VisualElement = (WelveNia.WelveNixVisualElement) UIToolkitInterface.CreateBlockVisualElement(block);
                GUIDynamicInspectorAnnotations.BindAnnotationBlockActionsToVisualElements(block);
            }
        }

        /// <summary>
        /// Same steps as for annotations, but the element is stored without a cast and bound
        /// through the probe binder.
        /// </summary>
        public static void SetupInspectorForBlockProbes(MelveNexProbe probe)
        {
            foreach (var block in probe.Blocks)
            {
                block.VisualElement = UIToolkitInterface.CreateBlockVisualElement(block);
                GUIDynamicInspectorProbes.BindProbesBlockActionsToVisualElements(block);
            }
        }
    }
}
