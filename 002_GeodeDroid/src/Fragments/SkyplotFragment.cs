using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Adapters;
using Geode.Droid.Views.Skyplot;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The satellites in view of a SkyPlotViewModel made with the view: a marker each on the plot, placed by azimuth
    /// and elevation, and the signal graphs of the tracked ones.
    /// </summary>
    public class SkyplotFragment : FragmentBase
    {
        /// <summary>
        /// The markers on the plot by the number they show; a marker stays while its satellite is in view.
        /// </summary>
        private readonly Dictionary<string, SkyplotPointTextView> _markers = new Dictionary<string, SkyplotPointTextView>();
        private SkyplotPointGraphAdapter _graphAdapter;
        private FrameLayout _plot;
        private SkyPlotViewModel _viewModel;

        protected override string Title { get; } = "Skyplot";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _viewModel = App.IoC.Get<SkyPlotViewModel>();

            var root = inflater.Inflate(Resource.Layout.fragment_skyplot, container, false);
            // The plot is the canvas the view model places the satellites on.
            _plot = root.FindViewById<FrameLayout>(Resource.Id.skyplot_plot);
            _plot.LayoutParameters = new ViewGroup.LayoutParams((int) _viewModel.CanvasSize, (int) _viewModel.CanvasSize);

            _graphAdapter = new SkyplotPointGraphAdapter();
            var graphs = root.FindViewById<RecyclerView>(Resource.Id.skyplot_graphs);
            graphs.SetLayoutManager(new LinearLayoutManager(Context));
            graphs.SetAdapter(_graphAdapter);

            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            UpdateSatellites();

            return root;
        }

        public override void OnDestroyView()
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            _viewModel.Cleanup();
            _markers.Clear();
            base.OnDestroyView();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SkyPlotViewModel.Satellites))
            {
                UpdateSatellites();
            }
        }

        /// <summary>
        /// Moves and recolours the markers of the satellites still in view, adds those of new ones and removes the
        /// others; the graphs follow the same satellites.
        /// </summary>
        private void UpdateSatellites()
        {
            var satellites = _viewModel.Satellites ?? new List<SatelliteData>();

            foreach (var marker in _markers.Values)
            {
                marker.FlaggedForRemoval = true;
            }

            foreach (var satellite in satellites.Where(satellite => satellite.HasSkyPlotData))
            {
                if (_markers.TryGetValue(satellite.DisplayNumber, out var marker))
                {
                    marker.UpdateSatellite(satellite);
                }
                else
                {
                    marker = new SkyplotPointTextView(Context, satellite);
                    _markers[satellite.DisplayNumber] = marker;
                    _plot.AddView(marker);
                }

                marker.FlaggedForRemoval = false;
                marker.SetCenterPosition((float) satellite.XPositionFromCanvasLeft, (float) satellite.YPositionFromCanvasTop);
            }

            foreach (var number in _markers.Where(pair => pair.Value.FlaggedForRemoval).Select(pair => pair.Key).ToList())
            {
                _plot.RemoveView(_markers[number]);
                _markers.Remove(number);
            }

            _graphAdapter.SatelliteDataCache = satellites;
            _graphAdapter.NotifyDataSetChanged();
        }
    }
}
