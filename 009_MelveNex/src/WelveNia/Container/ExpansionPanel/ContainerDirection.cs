/*
 * Two sides, Left and Right; Left is zero, the default.
 */
namespace WelveNia.Container.ExpansionPanel
{
    public enum ContainerDirection
    {
        Left,
        Right
    }
}
