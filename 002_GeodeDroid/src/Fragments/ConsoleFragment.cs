using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using AsyncAwaitBestPractices;
using GalaSoft.MvvmLight.Helpers;
using Geode.Core.ViewModel;
using Geode.Droid.Adapters;
using Geode.Droid.Utilities;
using Geode.Droid.Views;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The terminal (ConsoleViewModel): the receiver's data as it arrives, in its text box; a
    /// command line whose send button sends what is typed; the capture of the receiver's NMEA to a
    /// file, the captured data page, clear, running, diagnostics and timestamps; and the quick
    /// commands, one of which is run when chosen. The fragment makes its view model when it is
    /// created, shows it data only while resumed and cleans it up when it is destroyed, stopping a
    /// capture it started.
    /// </summary>
    public class ConsoleFragment : FragmentBase
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private EditText _commandText;
        private ListView _quickCommands;
        private ConsoleViewModel _viewModel;

        protected override string Title { get; } = "Terminal";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _viewModel = App.IoC.Get<ConsoleViewModel>();
            _viewModel.QuickCommands.CollectionChanged += OnQuickCommandsChanged;
            foreach (var item in _viewModel.QuickCommands)
            {
                item.PropertyChanged += OnQuickCommandChanged;
            }

            _viewModel.CancelCaptureCallback += OnCaptureCancelled;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = inflater.Inflate(Resource.Layout.fragment_console, container, false);

            _viewModel.LoadTextBox(root.FindViewById<ConsoleTextView>(Resource.Id.console_output));

            _commandText = root.FindViewById<EditText>(Resource.Id.console_command);
            root.FindViewById<Button>(Resource.Id.console_send).Click += (s, e) =>
            {
                _viewModel.SendText = _commandText.Text;
                _viewModel.SendCommand.Execute(null);
                // A sent command clears the view model's text, and so the command line.
                _commandText.Text = _viewModel.SendText;
            };

            var capture = root.FindViewById<CheckBox>(Resource.Id.console_capture);
            var timer = root.FindViewById<TextView>(Resource.Id.console_timer);
            var running = root.FindViewById<CheckBox>(Resource.Id.console_running);
            var diagnostics = root.FindViewById<CheckBox>(Resource.Id.console_diagnostics);
            var timestamps = root.FindViewById<CheckBox>(Resource.Id.console_timestamps);

            _bindings.Add(this.SetBinding(() => _viewModel.CaptureButtonIsChecked, () => capture.Checked, BindingMode.TwoWay));
            _bindings.Add(this.SetBinding(() => _viewModel.CaptureDataButtonText, () => capture.Text, BindingMode.OneWay));
            _bindings.Add(this.SetBinding(() => _viewModel.TimerText, () => timer.Text, BindingMode.OneWay));
            _bindings.Add(this.SetBinding(() => _viewModel.IsRunning, () => running.Checked, BindingMode.OneWay));
            _bindings.Add(this.SetBinding(() => _viewModel.IsPerformanceClocking, () => diagnostics.Checked, BindingMode.OneWay));
            _bindings.Add(this.SetBinding(() => _viewModel.ShowTimestamps, () => timestamps.Checked, BindingMode.TwoWay));

            // The click has already toggled the box: checked starts capturing the receiver's NMEA,
            // unchecked stops the capture.
            capture.Click += (s, e) =>
            {
                if (capture.Checked)
                {
                    _viewModel.CaptureDataStream?.EnableNmea();
                }
                else
                {
                    _viewModel.DisableDataCapture().SafeFireAndForget();
                }
            };
            root.FindViewById<Button>(Resource.Id.console_captured_data).Click += (s, e) => _viewModel.ShowCapturedDataScreen();
            root.FindViewById<Button>(Resource.Id.console_clear).Click += (s, e) => _viewModel.ClearCommand.Execute(null);
            running.Click += (s, e) => _viewModel.ToggleRunningCommand.Execute(null);
            diagnostics.Click += (s, e) => _viewModel.TogglePerformanceClockingCommand.Execute(null);

            _quickCommands = root.FindViewById<ListView>(Resource.Id.console_quick_commands);
            _quickCommands.Adapter = new MenuItemDescriptionAdapter(Context, _viewModel.QuickCommands);
            _quickCommands.ItemClick += (s, e) => _viewModel.QuickCommands[e.Position].SelectedCommand.Execute(null);

            return root;
        }

        public override void OnResume()
        {
            base.OnResume();
            _viewModel.IsVisible = true;
        }

        public override void OnPause()
        {
            _viewModel.IsVisible = false;
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            _bindings.DetachAll();
            _bindings.Clear();
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            _viewModel.QuickCommands.CollectionChanged -= OnQuickCommandsChanged;
            foreach (var item in _viewModel.QuickCommands)
            {
                item.PropertyChanged -= OnQuickCommandChanged;
            }

            _viewModel.CancelCaptureCallback -= OnCaptureCancelled;
            // A capture ends with the terminal that started it; its file is kept.
            if (_viewModel.CaptureDataStream?.IsAttemptingToLogData == true)
            {
                _viewModel.DisableDataCapture().SafeFireAndForget();
            }

            _viewModel.Cleanup();
            base.OnDestroy();
        }

        /// <summary>
        /// A capture that got no data is cancelled by its stream; the capture box is unchecked.
        /// </summary>
        private void OnCaptureCancelled(object sender, EventArgs e)
        {
            _viewModel.CaptureButtonIsChecked = false;
        }

        /// <summary>
        /// Quick commands come with the first Hemisphere receiver and the first command sent; each
        /// one's text and description are followed, and the list is made again.
        /// </summary>
        private void OnQuickCommandsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (MenuItem item in e.NewItems ?? Array.Empty<MenuItem>())
            {
                item.PropertyChanged += OnQuickCommandChanged;
            }

            ShowQuickCommands();
        }

        /// <summary>
        /// A quick command's text changes as it is used (the last command sent, the logging
        /// toggle), and so does its row.
        /// </summary>
        private void OnQuickCommandChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowQuickCommands();
        }

        /// <summary>
        /// The list is made again on the main thread while the fragment has its view.
        /// </summary>
        private void ShowQuickCommands()
        {
            UpdateViewOnMainThread(() =>
                _quickCommands.Adapter = new MenuItemDescriptionAdapter(Context, _viewModel.QuickCommands));
        }
    }
}
