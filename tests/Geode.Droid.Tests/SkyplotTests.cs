using System;
using System.Linq;
using System.Threading;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Droid.Fragments;
using Geode.Droid.Resources.Views;
using Geode.Droid.Tests.Helpers;
using Geode.Droid.Views.Skyplot;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// The skyplot: a marker per satellite in view of the connected Geode, placed by azimuth and elevation, and a
    /// signal graph per tracked satellite; an empty plot while the Geode sends nothing.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class SkyplotTests
    {
        /// <summary>
        /// The satellites in view of the receiver stand-in's NMEA file (GSV): number, elevation, azimuth, SNR.
        /// </summary>
        private static readonly (string Number, int Elevation, int Azimuth, int Snr)[] InView =
        {
            ("2", 12, 150, 33), ("5", 34, 48, 41), ("10", 71, 310, 47), ("12", 22, 205, 37), ("13", 58, 95, 45),
            ("15", 45, 262, 44), ("18", 16, 330, 35), ("23", 63, 180, 46), ("24", 29, 120, 40), ("29", 8, 20, 30)
        };

        private readonly DroidApp _app;

        public SkyplotTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
            _app.ConnectGeode();
        }

        [Fact]
        public void Skyplot_ShowsAMarkerAndASignalGraphPerSatellite()
        {
            _app.ChooseFromHome("Skyplot");
            var screen = _app.WaitForScreen<SkyplotFragment>();
            Assert.True(Poll.Until(() => _app.OnMain(() => Markers(screen).Length == InView.Length && Graphs(screen).Length == InView.Length), 10000));

            _app.OnMain(() =>
            {
                // Elevation 90 is the plot's centre and 0 its edge; azimuth 0 is up, turning clockwise.
                var half = screen.View.FindViewById<FrameLayout>(Resource.Id.skyplot_plot).LayoutParameters.Width / 2.0;
                foreach (var marker in Markers(screen))
                {
                    var satellite = InView.Single(s => s.Number == marker.Text);
                    var distance = (90 - satellite.Elevation) / 90.0 * half;
                    var azimuth = satellite.Azimuth * Math.PI / 180;
                    Assert.InRange(marker.GetX() + marker.LayoutParameters.Width / 2.0 - (half + distance * Math.Sin(azimuth)), -2, 2);
                    Assert.InRange(marker.GetY() + marker.LayoutParameters.Height / 2.0 - (half - distance * Math.Cos(azimuth)), -2, 2);
                }

                // Each graph's bar is the signal as a share of 70 dB-Hz.
                var graphs = Graphs(screen).Select(g => (((TextView)g.GetChildAt(1)).Text, ((ProgressBar)g.GetChildAt(0)).Progress));
                Assert.Equal(InView.Select(s => (s.Number, s.Snr * 100 / 70)).OrderBy(s => s.Number), graphs.OrderBy(g => g.Text));
            });
        }

        [Fact]
        public void Plot_IsEmpty_WhileTheGeodeIsDisconnected()
        {
            try
            {
                _app.TapConnectButton();
                Assert.True(Poll.Until(() => _app.OnMain(() => !_app.Main.ConfiguredDeviceInfo.IsConnected), 10000));

                _app.ChooseFromHome("Skyplot");
                var screen = _app.WaitForScreen<SkyplotFragment>();

                // The stand-in would have sent its satellites twice by now.
                Thread.Sleep(2500);
                Assert.Empty(_app.OnMain(() => Markers(screen)));
                Assert.Empty(_app.OnMain(() => Graphs(screen)));
            }
            finally
            {
                _app.ConnectGeode();
            }
        }

        private static SkyplotPointTextView[] Markers(SkyplotFragment screen)
        {
            var plot = screen.View.FindViewById<FrameLayout>(Resource.Id.skyplot_plot);
            return Enumerable.Range(0, plot.ChildCount).Select(i => (SkyplotPointTextView)plot.GetChildAt(i)).ToArray();
        }

        private static SkyplotPointGraphView[] Graphs(SkyplotFragment screen)
        {
            var graphs = screen.View.FindViewById<RecyclerView>(Resource.Id.skyplot_graphs);
            return Enumerable.Range(0, graphs.ChildCount).Select(i => (SkyplotPointGraphView)graphs.GetChildAt(i)).ToArray();
        }
    }
}
