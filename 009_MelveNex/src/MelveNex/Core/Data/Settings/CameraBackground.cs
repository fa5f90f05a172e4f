/*
 * SolidColor is 0, and Default and Simple name that same value; the other aliases reuse 2 and 3.
 */
namespace MelveNex.Core.Data.Settings
{
    public enum CameraBackground
    {
        SolidColor,
        Skybox,
        SkyboxWithMountains,
        Passthrough,
        Default = SolidColor,
        Simple = SolidColor,
        SkyboxMountains = SkyboxWithMountains,
        CameraFeed = Passthrough,
    }
}
