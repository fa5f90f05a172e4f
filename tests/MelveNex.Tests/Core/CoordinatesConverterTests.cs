/*
 * Checks the latitude and longitude to UTM conversion on one southern-hemisphere point, and on a
 * latitude north of the UTM bands.
 */
using System;
using MelveNex.Core;
using Xunit;

namespace MelveNex.Tests.Core
{
    public class CoordinatesConverterTests
    {
        [Fact]
        public void LatLongGivesUtmZoneBandAndHemisphere()
        {
            var converter = new CoordinatesConverter();

            // Zone is floor((-70.66 + 180) / 6) + 1 = 19. The 8-degree band index is floor((-33.45
            // + 80) / 8) = 5, which is letter H. The negative latitude gives hemisphere S.
            converter.ConvertLatLongToUTM(-33.45, -70.66);

            Assert.Equal(19, converter.utm_zone);
            Assert.Equal("H", converter.utm_zone_letter);
            Assert.Equal("S", converter.utm_hemisphere);
            Assert.Equal(-33.45, converter.latitude_decimal_degrees, 9);
        }

        [Fact]
        public void LatitudeOutsideUtmBandsThrows()
        {
            // 85 lies past the northern limit of the UTM bands, so the conversion throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new CoordinatesConverter().ConvertLatLongToUTM(85, 10));
        }
    }
}
