using System;
using System.Linq;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Core.Properties;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using SELVEREN.Common.Core.Units;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The location panel shows the receiver's fix in the position format and units chosen.
    /// </summary>
    [Collection(AppCollection.Name)]
    public sealed class LocationInfoTests : IDisposable
    {
        private readonly AppFixture _app;
        private readonly UnitSystem _units;
        private readonly string _positionFormat;
        private readonly LocationInfoViewModel _panel;

        public LocationInfoTests(AppFixture app)
        {
            _app = app;
            _units = _app.Settings.CurrentUnits;
            _positionFormat = _app.Settings.GnssSettings.PositionStringFormat;
            _app.Connect();
            _panel = _app.Container.Get<LocationInfoViewModel>();
        }

        [Fact]
        public void ItemsShowTheFixInTheChosenFormatAndUnits()
        {
            _app.Settings.GnssSettings.PositionStringFormat = PositionFormat.DecimalDegrees;
            _app.Settings.CurrentUnits = UnitSystem.Metric;
            var latitude = Item<LatitudeLocationItem>();
            var altitude = Item<AltitudeLocationItem>();
            var fix = Item<FixQualityLocationItem>();

            Assert.NotNull(_app.PushFix(41.75, -111.5, 1234.5));

            // The items take the position in their order, the fix item after the others.
            Assert.True(Poll.Until(() => fix.Data == Resources.GPS), fix.Data);
            Assert.Equal("41.7500° N", latitude.Data);
            Assert.Equal("111.5000° W", Item<LongitudeLocationItem>().Data);
            Assert.Equal("1234.50", altitude.Data);
            Assert.Equal("meters", altitude.Units);

            // A change of units shows the last fix again, without waiting for the next.
            _app.Settings.CurrentUnits = UnitSystem.Imperial;
            Assert.Equal("4050.20", altitude.Data);
            Assert.Equal("feet", altitude.Units);

            // Less than a degree west of Greenwich is still west.
            Assert.NotNull(_app.PushFix(51.5, -0.1246));
            Assert.True(Poll.Until(() => Item<LongitudeLocationItem>().Data == "0.1246° W"), Item<LongitudeLocationItem>().Data);

            // A fraction that rounds up to a whole degree carries into the degrees.
            Assert.NotNull(_app.PushFix(41.999999, -111.5));
            Assert.True(Poll.Until(() => latitude.Data == "42.0000° N"), latitude.Data);
        }

        public void Dispose()
        {
            _panel.Cleanup();
            _app.Settings.CurrentUnits = _units;
            _app.Settings.GnssSettings.PositionStringFormat = _positionFormat;
        }

        private T Item<T>() where T : LocationItemViewModel
        {
            return _panel.LocationItems.OfType<T>().Single();
        }
    }
}
