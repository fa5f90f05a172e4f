namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    /// <summary>
    /// Unset differs from None: not yet chosen versus no pen.
    /// </summary>
    public enum PenMode
    {
        Unset,
        None,
        FreeHand,
        PointWise,
        StraightLine,
        Eraser
    }
}
