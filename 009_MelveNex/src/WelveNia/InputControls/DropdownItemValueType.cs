/*
 * Four kinds a dropdown item value may take: string, int, float, enum.
 */
namespace WelveNia.InputControls
{
    public enum DropdownItemValueType
    {
        String,
        Int,
        Float,
        Enum
    }
}
