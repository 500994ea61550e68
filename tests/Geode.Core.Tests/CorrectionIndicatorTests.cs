using GARRINIX.Tests.Helpers;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The main view model's correction indicator follows the receiver's correction source and fix.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class CorrectionIndicatorTests
    {
        private readonly AppFixture _app;

        public CorrectionIndicatorTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// The receiver reports the source through the JDIFF poll and the fix in its GGA.
        /// </summary>
        [Theory]
        [InlineData("SBAS", 0, "SBAS", GeodeIcon.Gnss, ColorCodes.MaterialRed)]
        [InlineData("SBAS", 2, "SBAS", GeodeIcon.Gnss, ColorCodes.MaterialBlue)]
        [InlineData("RTCM3", 5, "RTCM3", GeodeIcon.CpsBaseStationOn, ColorCodes.Amber)]
        [InlineData("RTCM3", 4, "RTCM3", GeodeIcon.CpsBaseStationOn, ColorCodes.Green)]
        public void IndicatorShowsTheSourceInTheColourOfTheFix(string source, int fixQuality, string text, GeodeIcon icon, string color)
        {
            var port = new TestSerialPort();
            port.AnswerWith("$JDIFF", $"$>JDIFF,{source},{source}\r\n");
            _app.Connect(port);
            var main = _app.Container.Get<MainViewModel>();

            Assert.NotNull(_app.PushFix(41.75, -111.5, fixQuality: fixQuality));

            Assert.True(Poll.Until(() => main.CorrectionIndicatorText == text && main.CorrectionIndicatorColor == color),
                $"{main.CorrectionIndicatorText} {main.CorrectionIndicatorColor}");
            Assert.Equal(icon, main.CorrectionIndicatorIcon);
        }
    }
}
