using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI.Dropdown
{
    /// <summary>
    /// Chained setters for building the rows of a dropdown, e.g.
    /// new Label().WithClass(Dropdown.itemTextClassname).WithName("text").
    /// </summary>
    public static class VisualElementBuilderExtensions
    {
        public static T WithClass<T>(this T element, string className) where T : VisualElement
        {
            element.AddToClassList(className);
            return element;
        }

        public static T WithName<T>(this T element, string name) where T : VisualElement
        {
            element.name = name;
            return element;
        }
    }
}
