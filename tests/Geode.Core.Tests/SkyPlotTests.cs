using System;
using System.Linq;
using GARRINIX.Tests.Helpers;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The sky plot shows the satellites the receiver reports in view.
    /// </summary>
    [Collection(AppCollection.Name)]
    public sealed class SkyPlotTests : IDisposable
    {
        private readonly AppFixture _app;
        private readonly TestSerialPort _port;
        private readonly SkyPlotViewModel _skyPlot;

        public SkyPlotTests(AppFixture app)
        {
            _app = app;
            _port = _app.Connect();
            _skyPlot = _app.Container.Get<SkyPlotViewModel>();
            // The plot's view gives the canvas size.
            _skyPlot.CanvasSize = 600;
        }

        [Fact]
        public void SatellitesOfTheGsvSentencesArePlotted()
        {
            // One epoch: three of the five GPS satellites in view are used in the fix; the next
            // epoch's GGA closes it.
            _port.Push(GeodeScripts.Sentence("GPGGA,091500.00,4145.0000,N,11130.0000,W,1,03,0.9,100.0,M,46.9,M,,") +
                       GeodeScripts.Sentence("GPGSA,A,3,04,09,12,,,,,,,,,,2.5,1.3,2.1") +
                       GeodeScripts.Sentence("GPGSV,2,1,05,04,45,120,42,05,30,045,40,09,60,300,45,12,15,200,35") +
                       GeodeScripts.Sentence("GPGSV,2,2,05,24,90,000,") +
                       GeodeScripts.Sentence("GPGGA,091501.00,4145.0000,N,11130.0000,W,1,03,0.9,100.0,M,46.9,M,,"));

            Assert.True(Poll.Until(() => _skyPlot.Satellites?.Count == 5));
            Assert.Equal(new[] { "4", "5", "9", "12", "24" }, _skyPlot.Satellites.Select(s => s.Id));
            Assert.Equal(new[] { "4", "9", "12" }, _skyPlot.Satellites.Where(s => s.UsedInFix == true).Select(s => s.Id));
            Assert.Equal("5", _skyPlot.Data);

            // The zenith is the middle of the canvas; 5, at 45° azimuth, is up and to the right.
            var zenith = _skyPlot.Satellites.Single(s => s.Id == "24");
            Assert.Equal((300d, 300d), (zenith.XPositionFromCanvasLeft, zenith.YPositionFromCanvasTop));
            var northEast = _skyPlot.Satellites.Single(s => s.Id == "5");
            Assert.True(northEast.XPositionFromCanvasLeft > 300 && northEast.YPositionFromCanvasTop < 300);
        }

        public void Dispose()
        {
            _skyPlot.Cleanup();
        }
    }
}
