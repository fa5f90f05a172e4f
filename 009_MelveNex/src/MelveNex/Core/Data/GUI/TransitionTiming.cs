namespace MelveNex.Core.Data.GUI
{
    /// <summary>
    /// Trigger numbers of the CSS transition timings, as taken by WelveNixVisualElement.Open and
    /// the transition-trigger class helpers ("transition-trigger" for 0, "transition-trigger-1"
    /// for 1).
    /// </summary>
    public static class TransitionTiming
    {
        public const int Default = 0;
    }
}
