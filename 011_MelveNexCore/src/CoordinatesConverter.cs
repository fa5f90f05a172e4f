/*
 * Converts a latitude and longitude in decimal degrees into UTM coordinates and several derived
 * forms, and stores every result in public fields instead of returning it. ConvertLatLongToUTM
 * splits the input into degrees, minutes and seconds and records the hemisphere signs. It then
 * picks the 6-degree zone, passes the latitude and longitude with that zone to ProjectToUTM, and
 * asks GetUTMLetterDesignator for the latitude band. Results stay in the fields until the next
 * call overwrites them, so one instance holds one conversion at a time.
 */
using System;

namespace MelveNex.Core
{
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

        /// <summary>
        /// Fields are written in order and the band lookup comes last, so a latitude outside -80 to
        /// 84 throws only after the other results for that call have been stored.
        /// </summary>
        public void ConvertLatLongToUTM(double latitude, double longitude)
        {
            latitude_decimal_degrees = latitude;
            longitude_decimal_degrees = longitude;

            // Casting truncates toward zero, so negative inputs keep their sign in every part:
            // -33.5 gives degrees -33, minutes -30 and seconds 0.
            latitude_degrees = (int)latitude_decimal_degrees;
            longitude_degrees = (int)longitude_decimal_degrees;
            latitude_minutes = (latitude_decimal_degrees - latitude_degrees) * 60;
            longitude_minutes = (longitude_decimal_degrees - longitude_degrees) * 60;
            latitude_seconds = (latitude_minutes - (int)latitude_minutes) * 60;
            longitude_seconds = (longitude_minutes - (int)longitude_minutes) * 60;
            latitude_decimal_degrees = latitude_degrees + latitude_minutes / 60 + latitude_seconds / 3600;
            longitude_decimal_degrees = longitude_degrees + longitude_minutes / 60 + longitude_seconds / 3600;

            // These fields are doubles, so the character is stored as its numeric code; the text
            // form of the hemisphere goes into utm_hemisphere below.
            latitude_hemisphere = latitude >= 0 ? 'N' : 'S';
            longitude_hemisphere = longitude >= 0 ? 'E' : 'W';
            latitude_hemisphere_decimal = latitude >= 0 ? 1 : -1;
            longitude_hemisphere_decimal = longitude >= 0 ? 1 : -1;

            // Example: a longitude of 13.5 gives 193.5 / 6 = 32.25, truncated to 32, plus 1, so
            // zone 33; adding 180 first keeps the quotient non-negative for longitudes from -180
            // up.
            utm_zone = (int)((longitude_decimal_degrees + 180) / 6) + 1;
            // ProjectToUTM receives the latitude and longitude arguments as passed in, not the
            // values rebuilt above.
            ProjectToUTM(latitude, longitude, utm_zone, out utm_easting, out utm_northing);
            utm_hemisphere = latitude >= 0 ? "N" : "S";
            utm_zone_letter = GetUTMLetterDesignator(latitude);
        }

        /// <summary>
        /// Transverse Mercator projection on the WGS84 ellipsoid, giving easting and northing in metres.
        /// </summary>
        private static void ProjectToUTM(double lat, double lon, double zone, out double east, out double north)
        {
            const double a = 6378137.0;
            const double f = 1 / 298.257223563;
            const double k0 = 0.9996;
            double e2 = f * (2 - f);
            double e4 = e2 * e2;
            double e6 = e4 * e2;
            double ep2 = e2 / (1 - e2);
            double phi = lat * Math.PI / 180;
            // Central meridian of the zone, 3 degrees east of its western edge; zone 33 gives 32 *
            // 6 - 180 + 3 = 15.
            double lon0 = (zone - 1) * 6 - 180 + 3;
            double sinPhi = Math.Sin(phi);
            double cosPhi = Math.Cos(phi);
            double tanPhi = Math.Tan(phi);
            double N = a / Math.Sqrt(1 - e2 * sinPhi * sinPhi);
            double T = tanPhi * tanPhi;
            double C = ep2 * cosPhi * cosPhi;
            // Longitude offset from the central meridian in radians, scaled by cos(phi); the
            // easting and northing series below are built from powers of this value.
            double A = cosPhi * (lon - lon0) * Math.PI / 180;
            double M = a * ((1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi
                - (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
                + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi)
                - (35 * e6 / 3072) * Math.Sin(6 * phi));
            east = k0 * N * (A + (1 - T + C) * Math.Pow(A, 3) / 6
                + (5 - 18 * T + T * T + 72 * C - 58 * ep2) * Math.Pow(A, 5) / 120) + 500000.0;
            north = k0 * (M + N * tanPhi * (A * A / 2
                + (5 - T + 9 * C + 4 * C * C) * Math.Pow(A, 4) / 24
                + (61 - 58 * T + T * T + 600 * C - 330 * ep2) * Math.Pow(A, 6) / 720));
            // Southern latitudes get a 10,000,000 m offset so northing stays positive, just as
            // easting carries 500,000 m so points west of the central meridian stay positive.
            if (lat < 0)
                north += 10000000.0;
        }

        /// <summary>
        /// Example: latitude 48.5 gives 128.5 / 8 = 16.06, index 16, band U; latitude 84 gives
        /// index 20, which Math.Min clamps to 19, band X.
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
