/*
 * Builds each value in one unit, as metres or metres per second given to the constructor or a unit
 * property set, and asserts its other properties against reference figures within the tolerance
 * given.
 */
using System;
using GARRINIX.Devices;
using GARRINIX.Units;
using SELVEREN.Common.Units;
using Xunit;

namespace GARRINIX.Tests
{
    /// <summary>
    /// Conversions of GeoDistance, Speed and receiver update rates.
    /// </summary>
    public class UnitTests
    {
        [Fact]
        public void GeoDistanceConvertsBetweenLengthUnits()
        {
            // 1852 metres is one nautical mile, so 1852 / 1609.344 gives about 1.150779 miles and
            // 1852 / 0.3048 about 6076.1155 feet.
            var nauticalMile = new GeoDistance(1852);

            Assert.Equal(1, nauticalMile.NauticalMiles, 1e-6);
            Assert.Equal(1.852, nauticalMile.Kilometers, 1e-9);
            Assert.Equal(1.150779, nauticalMile.Miles, 1e-6);
            Assert.Equal(2025.3718, nauticalMile.Yards, 1e-4);
            Assert.Equal(6076.1155, nauticalMile.Feet, 1e-4);

            var distance = new GeoDistance { Miles = 1 };
            Assert.Equal(1609.344, distance.Meters, 1e-3);
            // Setting one unit property replaces the whole distance, so Meters follows only the
            // last one set.
            distance.Feet = 1;
            Assert.Equal(0.3048, distance.Meters, 1e-6);
            distance.Yards = 1;
            Assert.Equal(0.9144, distance.Meters, 1e-6);
        }

        [Fact]
        public void AnUpdateRatesPeriodIsOneSecondOverItsFrequency()
        {
            foreach (ReceiverUpdateRates rate in Enum.GetValues(typeof(ReceiverUpdateRates)))
            {
                // Zero is skipped; for every other rate a 5 Hz rate, say, would need a 200 ms
                // period.
                if (rate != ReceiverUpdateRates.Zero)
                {
                    Assert.Equal(1000 / rate.ToHz(), rate.ToMilliseconds(), 1e-9);
                }
            }
        }

        [Fact]
        public void SpeedConvertsBetweenSpeedUnits()
        {
            // 10 m/s times 3.6 gives 36 km/h, and 10 / 0.514444 about 19.438445 knots.
            var speed = new Speed(10);

            Assert.Equal(36, speed.KilometersPerHour, 1e-9);
            Assert.Equal(19.438445, speed.Knots, 1e-6);
            Assert.Equal(22.369363, speed.MilesPerHour, 1e-6);
            Assert.Equal(32.808399, speed.FeetPerSecond, 1e-6);
            Assert.Equal(36, speed.ToUnit(Unit.KilometersPerHour), 1e-9);

            speed.Knots = 1;
            Assert.Equal(0.514444, speed.MetersPerSecond, 1e-6);

            // Asking a speed for a length unit throws rather than converting.
            Assert.Throws<InvalidOperationException>(() => speed.ToUnit(Unit.Meter));
        }
    }
}
