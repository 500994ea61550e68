using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Adapters;
using Geode.Droid.Fragments.Dialogs.LocationSaveFragment;
using Geode.Droid.ViewModels;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The saved waypoints (MapViewModel): tapping a row selects or unselects it; the buttons save
    /// the current position, delete the selected waypoints, export them all and open the captured
    /// data page. MapViewModel is no screen of the view host, so the menu opens this fragment
    /// itself; the fragment makes its view model and cleans it up when it is destroyed.
    /// </summary>
    public class WaypointsFragment : FragmentBase, IWayPointListListener
    {
        private WayPointListAdapter _adapter;
        private MapViewModel _viewModel;

        protected override string Title { get; } = "Waypoints";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _viewModel = App.IoC.Get<MapViewModel>();
            _viewModel.Load();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = inflater.Inflate(Resource.Layout.fragment_waypoints, container, false);

            _adapter = new WayPointListAdapter(this);
            var list = root.FindViewById<RecyclerView>(Resource.Id.waypoint_list);
            list.SetLayoutManager(new LinearLayoutManager(Context));
            list.SetAdapter(_adapter);
            UpdateWaypoints();

            root.FindViewById<Button>(Resource.Id.button_save_waypoint).Click += (s, e) =>
                SaveLocationDialog.ShowSaveWaypointDialog(_viewModel, UpdateWaypoints);
            root.FindViewById<Button>(Resource.Id.button_delete_waypoints).Click += (s, e) =>
                DeleteWaypointsDialog.ShowWaypointDeleteDialog(_adapter._items.Where(w => w.IsSelected).ToList(), _viewModel, UpdateWaypoints);
            root.FindViewById<Button>(Resource.Id.button_export_waypoints).Click += (s, e) =>
                _viewModel.ExportGeometryCommand.Execute(null);
            root.FindViewById<Button>(Resource.Id.button_captured_data).Click += (s, e) =>
                _viewModel.OpenFilesPageCommand.Execute(null);

            return root;
        }

        public override void OnDestroy()
        {
            _viewModel.Cleanup();
            base.OnDestroy();
        }

        public void OnWaypointSelection(SelectableWaypointViewModel waypoint)
        {
            waypoint.IsSelected = !waypoint.IsSelected;
        }

        private void UpdateWaypoints()
        {
            _adapter.UpdateItems(_viewModel.ScreenGeometry.Select(g => new SelectableWaypointViewModel(g)).ToList());
        }
    }
}
