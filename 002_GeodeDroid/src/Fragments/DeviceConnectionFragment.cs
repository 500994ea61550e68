/*
 * Shows the device list of a DeviceConnectionViewModel and hands a tapped device back to it as the
 * selection. LoadViewModel has to run before OnCreateView, which reads _viewModel to fill the
 * adapter and to subscribe. The subscription lasts from view creation to OnDestroyView, and every
 * change of Devices runs ShowDevices again.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Geode.Core.Model;
using Geode.Core.ViewModel;
using Mvvm.Core;

using View = Android.Views.View;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// Device setup: lists the devices discovery finds and sets up the one chosen.
    /// </summary>
    public class DeviceConnectionFragment : FragmentBase, IDeviceListInterface
    {
        private DeviceListAdapter _adapter;
        private DeviceConnectionViewModel _viewModel;

        /// <summary>
        /// Null until LoadViewModel has set the view model.
        /// </summary>
        protected override string Title => _viewModel?.Title;

        public override void LoadViewModel(ScreenChangeMessage msg)
        {
            base.LoadViewModel(msg);

            _viewModel = (DeviceConnectionViewModel) msg.GetViewModel();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = (RecyclerView) inflater.Inflate(Resource.Layout.fragment_geode_list, container, false);

            _adapter = new DeviceListAdapter(this);
            root.SetAdapter(_adapter);
            root.SetLayoutManager(new LinearLayoutManager(root.Context));

            ShowDevices();
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;

            return root;
        }

        public override void OnDestroyView()
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            base.OnDestroyView();
        }

        public void OnDeviceListInteraction(IConnectedDevice deviceItem)
        {
            // The cast throws InvalidCastException for any IConnectedDevice that is not a
            // ConnectedDeviceViewModel.
            _viewModel.SelectedItem = (ConnectedDeviceViewModel) deviceItem;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DeviceConnectionViewModel.Devices))
            {
                ShowDevices();
            }
        }

        private void ShowDevices()
        {
            // Adds each device with its current IsConnected flag; items already in the adapter are
            // not removed here.
            foreach (var device in _viewModel.Devices)
            {
                _adapter.AddItem(device, device.IsConnected);
            }
        }
    }
}
