/*
 * Controller is 0, and QController names the same value.
 */
namespace MelveNex.Core.Data
{
    public enum SketchingPointSource
    {
        Controller,
        Cursor,
        QController = Controller,
    }
}
