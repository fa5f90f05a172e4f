/*
 * Checkbox direction: Left, the zero default, or Right.
 */
namespace WelveNia.InputControls.SelectionToggles
{
    public enum CheckboxDirection
    {
        Left,
        Right
    }
}
