namespace MelveNex.Core.Data.GeoReferencing
{
    /// <summary>
    /// The coordinate reference system a space's data is given in, built up one part at a time
    /// (datum, projection, and for UTM the zone and hemisphere).
    /// </summary>
    public class CoordinateReferenceSystem
    {
        public enum Datum
        {
            None,
            WGS84,
            SWEREF99
        }

        public enum Projection
        {
            None,
            UTM,
            WebMercator,
            SWEREF99_TM
        }

        public enum NorthSouth
        {
            North,
            South
        }

        public Datum datum = Datum.None;
        public Projection projection = Projection.None;

        /// <summary>UTM zone, 1 to 60; negative while unset.</summary>
        public int Zone = -1;

        /// <summary>'N' or 'S'; any other value while unset.</summary>
        public char Hemisphere = ' ';

        /// <summary>
        /// A datum and a projection are chosen; UTM also needs a zone from 1 to 60 and a hemisphere.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (datum == Datum.None || projection == Projection.None)
                {
                    return false;
                }
                if (projection != Projection.UTM)
                {
                    return true;
                }
                return Zone >= 1 && Zone <= 60 && (Hemisphere == 'N' || Hemisphere == 'S');
            }
        }
    }
}
