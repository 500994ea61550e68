using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Views;
using Mvvm.Core;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The NTRIP status of the connected receiver (correction age, status, used, bytes received), the button that
    /// starts and stops NTRIP, and the NTRIP status log. The view model raises its changes on the receiver's and the
    /// NTRIP client's threads; the views follow them on the main thread.
    /// </summary>
    public class NtripInfoFragment : FragmentBase
    {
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

            ShowStatus();
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            _toggleButton.Click += (s, e) => _viewModel.ToggleNtripCommand.Execute(null);

            _viewModel.ConsoleViewModel.LoadTextBox(root.FindViewById<ConsoleTextView>(Resource.Id.ntrip_status_log));

            return root;
        }

        public override void OnDestroyView()
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            base.OnDestroyView();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateViewOnMainThread(ShowStatus);
        }

        private void ShowStatus()
        {
            _diffAge.Text = _viewModel.DiffAge;
            _diffStatus.Text = _viewModel.DiffStatus;
            _diffUsed.Text = _viewModel.DiffUsed;
            _bytesReceived.Text = _viewModel.BytesReceived.ToString();
            _toggleButton.Text = _viewModel.NtripButtonText;
        }
    }
}
