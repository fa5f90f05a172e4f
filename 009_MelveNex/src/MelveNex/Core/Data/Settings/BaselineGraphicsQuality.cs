/*
 * Low is 0, the value of a setting that is never assigned.
 */
namespace MelveNex.Core.Data.Settings
{
    public enum BaselineGraphicsQuality
    {
        Low,
        Medium,
        High
    }
}
