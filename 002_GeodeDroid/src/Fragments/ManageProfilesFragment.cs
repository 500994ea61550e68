/*
 * Lists the configuration profiles of a ManageProfilesViewModel and routes user actions to its
 * commands. The view model is subscribed in LoadViewModel and released in OnDestroy, so
 * notifications cover the whole life of the fragment, not just its view. A tap stores the tapped
 * profile in _chosenProfile, and the popup menu's callback later passes it to the chosen command.
 */
using System.ComponentModel;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Geode.Core.Model;
using Geode.Core.ViewModel.Profiles;
using Geode.Droid.Adapters;
using Mvvm.Core;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The saved profiles (ManageProfilesViewModel): tapping one opens its menu, to apply, export or
    /// delete it; the import button imports a profile from a picked file. The list is made again
    /// whenever the view model reports a change of the profiles.
    /// </summary>
    public class ManageProfilesFragment : FragmentBase, PopupMenu.IOnMenuItemClickListener
    {
        /// <summary>
        /// Set by each list tap before the menu opens; the menu callback reads whatever the last
        /// tap stored.
        /// </summary>
        private ConfigurationProfileModel _chosenProfile;
        private ListView _profiles;
        private ManageProfilesViewModel _viewModel;

        protected override string Title => _viewModel?.Title;

        public override void LoadViewModel(ScreenChangeMessage msg)
        {
            base.LoadViewModel(msg);

            _viewModel = (ManageProfilesViewModel)msg.GetViewModel();
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = inflater.Inflate(Resource.Layout.fragment_manage_profiles, container, false);

            _profiles = root.FindViewById<ListView>(Resource.Id.profile_list);
            _profiles.ItemClick += (s, e) =>
            {
                // The list position indexes ConfigurationProfiles directly. This matches only
                // because the adapter is built from that same collection in the same order.
                _chosenProfile = _viewModel.ConfigurationProfiles[e.Position];
                var menu = new PopupMenu(Context, e.View);
                menu.Inflate(Resource.Menu.profile_options_menu);
                menu.SetOnMenuItemClickListener(this);
                menu.Show();
            };
            // Called directly here because OnCreateView runs on the UI thread.
            UpdateProfiles();

            root.FindViewById<Button>(Resource.Id.button_import_profile).Click += (s, e) =>
                _viewModel.ImportProfileCommand.Execute(null);

            return root;
        }

        public override void OnDestroy()
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            base.OnDestroy();
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.MenuActionApplyProfile:
                    _viewModel.ApplyProfileCommand.Execute(_chosenProfile);
                    break;

                case Resource.Id.MenuActionExportProfile:
                    _viewModel.ExportProfileCommand.Execute(_chosenProfile);
                    break;

                case Resource.Id.MenuActionDeleteProfile:
                    _viewModel.DeleteProfileCommand.Execute(_chosenProfile);
                    break;

                default:
                    // Returning false leaves an unknown menu item unhandled for Android; returning
                    // true marks it as consumed.
                    return false;
            }

            return true;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ManageProfilesViewModel.ConfigurationProfiles))
            {
                // The notification may arrive on any thread, but Android views may only be changed
                // on the main thread, so the rebuild is posted through UpdateViewOnMainThread.
                UpdateViewOnMainThread(UpdateProfiles);
            }
        }

        private void UpdateProfiles()
        {
            // ToList copies the profiles. Later changes to the collection reach the list only
            // after the next ConfigurationProfiles notification builds a new adapter.
            _profiles.Adapter = new ConfigurationProfileSpinnerAdapter(Context, _viewModel.ConfigurationProfiles.ToList());
        }
    }
}
