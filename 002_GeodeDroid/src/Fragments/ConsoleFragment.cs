using System.Collections.Specialized;
using Android.OS;
using Android.Views;
using Android.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Adapters;
using Geode.Droid.Views;
using Microsoft.Maui.ApplicationModel;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The terminal (ConsoleViewModel): the receiver's data as it arrives, in its text box; a
    /// command line whose send button sends what is typed; and the quick commands, one of which is
    /// run when chosen. The fragment makes its view model when it is created, shows it data only
    /// while resumed and cleans it up when it is destroyed.
    /// </summary>
    public class ConsoleFragment : FragmentBase
    {
        private EditText _commandText;
        private ListView _quickCommands;
        private ConsoleViewModel _viewModel;

        protected override string Title { get; } = "Terminal";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _viewModel = App.IoC.Get<ConsoleViewModel>();
            _viewModel.QuickCommands.CollectionChanged += OnQuickCommandsChanged;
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

        public override void OnDestroy()
        {
            _viewModel.QuickCommands.CollectionChanged -= OnQuickCommandsChanged;
            _viewModel.Cleanup();
            base.OnDestroy();
        }

        /// <summary>
        /// Quick commands come with the first Hemisphere receiver and the first command sent; the
        /// list is made again on the main thread while the fragment has its view.
        /// </summary>
        private void OnQuickCommandsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (View != null)
                {
                    _quickCommands.Adapter = new MenuItemDescriptionAdapter(Context, _viewModel.QuickCommands);
                }
            });
        }
    }
}
