/*
 * Data kinds numbered 0 to 5 in order, with User as the unset value.
 */
namespace MelveNex.Core.Data.WelveNix
{
    public enum WelveNixDataType
    {
        User,
        Project,
        Volume,
        Wells,
        StaticMesh,
        WellTubes
    }
}
