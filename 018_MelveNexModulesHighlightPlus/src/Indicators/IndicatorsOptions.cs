namespace MelveNex.Modules.Indicators
{
    /// <summary>
    /// Tunable values of the indicators.
    /// </summary>
    public class IndicatorsOptions
    {
        /// <summary>
        /// How long the zoom indicator stays on a focused object before it is cleared.
        /// </summary>
        public int zoomIndicatorDurationMS = 1500;
    }
}
