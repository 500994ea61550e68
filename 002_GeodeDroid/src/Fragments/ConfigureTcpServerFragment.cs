using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Geode.Core.ViewModel;
using Mvvm.Core;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The TCP server that shares the receiver's data: its address and port, and the switch that turns it on and off.
    /// </summary>
    public class ConfigureTcpServerFragment : FragmentBase
    {
        private TextView _address;
        private SwitchCompat _toggle;
        private ConfigureTcpServerViewModel _viewModel;

        protected override string Title { get; } = "TCP server";

        public override void LoadViewModel(ScreenChangeMessage msg)
        {
            base.LoadViewModel(msg);

            _viewModel = (ConfigureTcpServerViewModel) msg.GetViewModel();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = inflater.Inflate(Resource.Layout.fragment_tcp_server, container, false);

            _address = root.FindViewById<TextView>(Resource.Id.tcp_server_address);
            _toggle = root.FindViewById<SwitchCompat>(Resource.Id.tcp_server_toggle);

            _address.Text = $"{_viewModel.IpAddress}:{_viewModel.Port}";
            // The switch shows the server's state: a click flips it at once, and the command, which runs on a worker
            // thread, then sets it on the main thread to what the service did.
            _toggle.Checked = _viewModel.IsTcpServerEnabled;
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            _toggle.Click += (s, e) => _viewModel.ToggleTcpServerCommand.Execute(null);

            return root;
        }

        public override void OnDestroyView()
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            base.OnDestroyView();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateViewOnMainThread(() => _toggle.Checked = _viewModel.IsTcpServerEnabled);
        }
    }
}
