using System;

namespace MelveNex.Core
{
    /// <summary>
    /// Holds the results of ConvertLatLongToUTM in public fields, and each call overwrites them.
    /// </summary>
    public class CoordinatesConverter
    {
        public int zone;
        public double x;
        public double y;
        public string hemisphere;
        public double easting;
        public double northing;
        public double latitude;
        public double longitude;
        public double latitude_degrees;
        public double latitude_minutes;
        public double latitude_seconds;
        public double longitude_degrees;
        public double longitude_minutes;
        public double longitude_seconds;
        public double latitude_decimal_degrees;
        public double longitude_decimal_degrees;
        public double longitude_hemisphere;
        public double latitude_hemisphere;
        public double latitude_hemisphere_decimal;
        public double longitude_hemisphere_decimal;
        public double utm_easting;
        public double utm_northing;
        public double utm_zone;
        public string utm_hemisphere;
        public string utm_zone_letter;

        public void ConvertLatLongToUTM(double latitude, double longitude)
        {
            latitude_decimal_degrees = latitude;
            longitude_decimal_degrees = longitude;

            // The int cast truncates toward zero, so for negative input the degrees, minutes and
            // seconds all keep the minus sign. For example, -12.5 gives -12 degrees and -30
            // minutes.
            latitude_degrees = (int)latitude_decimal_degrees;
            longitude_degrees = (int)longitude_decimal_degrees;
            latitude_minutes = (latitude_decimal_degrees - latitude_degrees) * 60;
            longitude_minutes = (longitude_decimal_degrees - longitude_degrees) * 60;
            latitude_seconds = (latitude_minutes - (int)latitude_minutes) * 60;
            longitude_seconds = (longitude_minutes - (int)longitude_minutes) * 60;
            // Putting degrees, minutes and seconds back together gives the input value again, up
            // to floating-point rounding.
            latitude_decimal_degrees = latitude_degrees + latitude_minutes / 60 + latitude_seconds / 3600;
            longitude_decimal_degrees = longitude_degrees + longitude_minutes / 60 + longitude_seconds / 3600;

            // The hemisphere character is stored as its numeric code, because the field is a
            // double.
            latitude_hemisphere = latitude >= 0 ? 'N' : 'S';
            longitude_hemisphere = longitude >= 0 ? 'E' : 'W';
            latitude_hemisphere_decimal = latitude >= 0 ? 1 : -1;
            longitude_hemisphere_decimal = longitude >= 0 ? 1 : -1;

            utm_easting = longitude_decimal_degrees * longitude_hemisphere_decimal;
            utm_northing = latitude_decimal_degrees * latitude_hemisphere_decimal;
            // Zones are 6 degrees wide and start at -180. For example, longitude 3 gives 183 / 6 =
            // 30, plus 1, which is zone 31.
            utm_zone = (int)((longitude_decimal_degrees + 180) / 6) + 1;
            utm_hemisphere = latitude >= 0 ? "N" : "S";
            utm_zone_letter = GetUTMLetterDesignator(latitude);
        }

        /// <summary>
        /// Throws ArgumentException for latitudes below -80 or above 84.
        /// </summary>
        private string GetUTMLetterDesignator(double latitude)
        {
            if (latitude < -80 || latitude > 84)
                throw new ArgumentException("Latitude out of range");

            // UTM Latitude bands: C(-80), D, E, F, G, H, J, K, L, M, N, P, Q, R, S, T, U, V, W(64), X(72) to 84
            string[] letters = { "C", "D", "E", "F", "G", "H", "J", "K", "L", "M", "N", "P", "Q", "R", "S", "T", "U", "V", "W", "X" };

            // each band is 8 degrees. The bands start at -80 degrees and the last one runs from 72 to 84 degrees.
            int index = Math.Min((int)((latitude + 80) / 8), letters.Length - 1);

            // Returns a character representing the UTM latitude band.
            return letters[index];
        }
    }
}
