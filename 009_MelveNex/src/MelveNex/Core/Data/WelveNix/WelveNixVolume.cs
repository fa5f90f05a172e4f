using UnityEngine;

namespace MelveNex.Core.Data.WelveNix
{
    /// <summary>
    /// This WelveNixVolume which contains a WelveNixGridHeader and a WelveNixGrid
    /// </summary>
    public class WelveNixVolume : WelveNixBase
    {
        /// <summary>
        /// meta information for texture visualization
        /// </summary>
        public readonly WelveNixGridHeader Header;
        /// <summary>
        /// container of all computation done to play grid info
        /// </summary>
        public readonly WelveNixGrid Grid;
        /// <summary>
        /// collection of all vizualization parameters
        /// </summary>
        public readonly VizParamCollection VisualizationParamCollection;
        public override WelveNixDataType DataType => WelveNixDataType.Volume;
        
        /// <summary>
        /// Constructor of WelveNixVolume resource, using a header and a grid
        /// </summary>
        public WelveNixVolume(WelveNixGridHeader header, WelveNixGrid grid, string dataId) : base(dataId)
        {
            Header = header;
            Grid = grid;
            // Builds one colourbar entry, keyed "time", from the grid's value range.
            VisualizationParamCollection = new VizParamCollection(grid, header);
        }
        
        /// <summary>
        /// Constructor of WelveNixVolume resource, using a structured grid raw data
        /// </summary>
        public WelveNixVolume(WelveNixStructRawData welveNixStructRawData, string dataId) : base(dataId)
        {
            Header = welveNixStructRawData.Header;
            Grid = welveNixStructRawData.Grid;
            // Reads the header and grid from the raw data, so they are the same instances the raw
            // data holds, and builds the same viz parameters as the other constructor.
            VisualizationParamCollection = new VizParamCollection(Grid, Header);
        }
    }
}
