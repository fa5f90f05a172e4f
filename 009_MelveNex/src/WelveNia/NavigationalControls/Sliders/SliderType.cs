/*
 * Three slider types: Normal, Integer and Range; Normal is the default.
 */
namespace WelveNia.NavigationalControls.Sliders
{
    public enum SliderType
    {
        Normal,
        Integer,
        Range
    }
}
