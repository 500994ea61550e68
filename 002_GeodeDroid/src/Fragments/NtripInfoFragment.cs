using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;
using Geode.Droid.Views;
using Mvvm.Core;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The NTRIP status of the connected receiver (correction age, status, used, bytes received), the button that
    /// starts and stops NTRIP, and the NTRIP status log.
    /// </summary>
    public class NtripInfoFragment : FragmentBase
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private TextView _bytesReceived;
        private TextView _diffAge;
        private TextView _diffStatus;
        private TextView _diffUsed;
        private Button _toggleButton;
        private NtripInfoViewModel _viewModel;

        protected override string Title { get; } = "NTRIP";

        public override void LoadViewModel(ScreenChangeMessage msg)
        {
            base.LoadViewModel(msg);

            _viewModel = (NtripInfoViewModel) msg.GetViewModel();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = inflater.Inflate(Resource.Layout.fragment_ntrip_info, container, false);

            _diffAge = root.FindViewById<TextView>(Resource.Id.ntrip_diff_age);
            _diffStatus = root.FindViewById<TextView>(Resource.Id.ntrip_diff_status);
            _diffUsed = root.FindViewById<TextView>(Resource.Id.ntrip_diff_used);
            _bytesReceived = root.FindViewById<TextView>(Resource.Id.ntrip_bytes_received);
            _toggleButton = root.FindViewById<Button>(Resource.Id.ntrip_toggle_button);

            _bindings.Add(this.SetBinding(() => _viewModel.DiffAge, () => _diffAge.Text, BindingMode.OneWay));
            _bindings.Add(this.SetBinding(() => _viewModel.DiffStatus, () => _diffStatus.Text, BindingMode.OneWay));
            _bindings.Add(this.SetBinding(() => _viewModel.DiffUsed, () => _diffUsed.Text, BindingMode.OneWay));
            _bindings.Add(this.SetBinding(() => _viewModel.BytesReceived, () => _bytesReceived.Text, BindingMode.OneWay));
            _bindings.Add(this.SetBinding(() => _viewModel.NtripButtonText, () => _toggleButton.Text, BindingMode.OneWay));
            _toggleButton.Click += (s, e) => _viewModel.ToggleNtripCommand.Execute(null);

            _viewModel.ConsoleViewModel.LoadTextBox(root.FindViewById<ConsoleTextView>(Resource.Id.ntrip_status_log));

            return root;
        }

        public override void OnDestroyView()
        {
            _bindings.DetachAll();
            _bindings.Clear();
            base.OnDestroyView();
        }
    }
}
