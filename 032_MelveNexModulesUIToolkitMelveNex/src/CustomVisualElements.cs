/*
 * Loads five UXML visual tree assets by addressable key when the class is first used, and builds
 * named template containers from them. Callers pass one of these fields, or any other asset, to
 * InstantiateTemplateContainer, which instantiates it, sizes it to fill its parent and hides it
 * unless asked otherwise.
 */
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    public static class CustomVisualElements
    {
        public static VisualTreeAsset AnnotationInspectorBlockAsset;
        public static VisualTreeAsset ProbeInspectorBlockAsset;
        public static VisualTreeAsset VisualTreeTextFieldWithButton;
        public static VisualTreeAsset VisualTreeFoldoutWithList;
        public static VisualTreeAsset GenericListItemWithSelectAndDeleteButton;

        /// <summary>
        /// Runs once, before the class is first used, so every caller reads the same five asset
        /// references.
        /// </summary>
        static CustomVisualElements()
        {
            AnnotationInspectorBlockAsset = MelveNexLoader.Addressable<VisualTreeAsset>("annotation-inspector-block");
            ProbeInspectorBlockAsset = MelveNexLoader.Addressable<VisualTreeAsset>("probe-inspector-block");
            VisualTreeTextFieldWithButton = MelveNexLoader.Addressable<VisualTreeAsset>("text-field-with-button.uxml");
            VisualTreeFoldoutWithList = MelveNexLoader.Addressable<VisualTreeAsset>("foldout-with-list.uxml");
            GenericListItemWithSelectAndDeleteButton = MelveNexLoader.Addressable<VisualTreeAsset>("list-item-label-with-select-delete-buttons.uxml");
        }

        public static TemplateContainer InstantiateTemplateContainer(VisualTreeAsset visualTreeAsset, string templateName, bool isActive = false)
        {
            var templateContainer = visualTreeAsset.Instantiate();

            templateContainer.name = templateName;
            // Percent sizing makes the container fill its parent, and relative position keeps it
            // in normal layout flow.
            templateContainer.style.height = new StyleLength(Length.Percent(100));
            templateContainer.style.width = new StyleLength(Length.Percent(100));
            templateContainer.style.position = new StyleEnum<Position>(Position.Relative);

            // By default the container is returned hidden, taking no layout space until a caller
            // sets its display back to flex.
            if (!isActive)
            {
                templateContainer.style.display = DisplayStyle.None;
            }

            return templateContainer;
        }
    }
}
