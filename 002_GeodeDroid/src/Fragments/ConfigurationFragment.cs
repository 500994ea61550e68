/*
 * Shows one configuration group as a list of cards and keeps a save button, a port banner and a
 * profile spinner in step with the view models behind them. A ConfigureReceiverMessage passed to
 * LoadViewModel supplies the ConfigureReceiverViewModel, and its Current group is loaded then and
 * again whenever Current changes. Nested groups become tappable cards that open a new screen for
 * that group, and receiver configurations become ConfigurationContainerView cards. Property and
 * HasChangesChanged events from the view models drive the Update methods, which mostly write to
 * views through MainThread. OnDestroy detaches these handlers.
 */
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Geode.Core.Model;
using Geode.Droid.Adapters;
using Geode.Core.ViewModel;
using Geode.Core.ViewModel.Profiles;
using Geode.Core.Properties;
using Geode.Droid.Fragments.Dialogs;
using Geode.Droid.Views.Configuration;
using SELVEREN.Common;
using SELVEREN.Common.Core.Extensions;
using Mvvm.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.ProgressIndicator;
using Microsoft.Maui.ApplicationModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GARRINIX.Devices.Configurations;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using Geode.Droid.Utilities;

namespace Geode.Droid.Fragments
{
	public class ConfigurationFragment : FragmentBase, AdapterView.IOnItemSelectedListener
	{
		ConfigureReceiverViewModel _configureReceiverViewModel;
		ImageButton _createProfileButton;
		/// <summary>
		/// When false, the next OnItemSelected call is dropped and the flag is set back to true. It
		/// starts false, so the spinner's first selection callback is also ignored. UpdateSelection
		/// clears it before a programmatic SetSelection so that move does not write back to
		/// SelectedProfile.
		/// </summary>
		bool _executeSpinnerItemSelectedListener;
		ImageButton _manageProfilesButton;
		Button _portConfigButton;
		ConstraintLayout _portConfigContainer;
		CircularProgressIndicator _profileBusyIndicator;
		Spinner _profileSpinner;
		CardView _profileSpinnerContainer;
		FloatingActionButton _saveButton;
		/// <summary>
		/// The group whose children are shown. LoadViewModel(ConfigurationGroupViewModel) replaces
		/// it and moves the event handlers from the old group to the new one.
		/// </summary>
		ConfigurationGroupViewModel _viewModel;

		protected override string Title => _viewModel?.Title;

		/// <summary>
		/// Rebuilds every card from _viewModel.Children and then re-syncs all control states. It
		/// does nothing until both a group and a view exist.
		/// </summary>
		void CreateConfigurationViews()
		{
			if (_viewModel == null || View == null)
			{
				return;
			}

			LinearLayout wrapper = View.FindViewById<LinearLayout>(Resource.Id.LinearLayoutScrollView);
			// Clearing first lets each LoadViewModel call rebuild the list without leaving the
			// previous group's cards behind.
			wrapper.RemoveAllViews();

			foreach (ViewModelBase configuration in _viewModel.Children)
			{
				if (configuration is ConfigurationGroupViewModel configurationGroupViewModel)
				{
					View configGroupButton = Activity.LayoutInflater.Inflate(Resource.Layout.Configuration_Group_Card, wrapper, false);
					configGroupButton.FindViewById<TextView>(Resource.Id.TextViewSettingGroup).Text = configurationGroupViewModel.DisplayName;
					// Tapping only runs ShowGroupCommand. Opening the child screen happens in
					// NavigateToGroup, which is reached when SelectedChild becomes non-null.
					configGroupButton.Click += (sender, args) => { configurationGroupViewModel.ShowGroupCommand.Execute(null); };

					MainThread.BeginInvokeOnMainThread(() => wrapper.AddView(configGroupButton));
				}
				else if (configuration is ReceiverConfigurationViewModel receiverConfigurationViewModel)
				{
					ConfigurationContainerView configCardView = new(wrapper.Context, receiverConfigurationViewModel);
					MainThread.BeginInvokeOnMainThread(() => wrapper.AddView(configCardView));
				}
				else
				{
					// A child that is neither a group nor a receiver configuration stops the build
					// here. OnViewCreated catches this and shows it as an error toast.
					throw new NotSupportedException("Unsupported view model " + configuration.GetType().Name);
				}
			}

			// Controls may have been created before any view model arrived, so their state is
			// refreshed from the view models once the cards exist.
			UpdateSaveButtonEnabled();
			UpdatePortConfigContainerVisibilty();
			UpdatePortButtonText();
			// With no receiver view model yet, the profile card stays disabled.
			UpdateProfilesEnabled(_configureReceiverViewModel?.ManageProfilesViewModel.IsEnabled ?? false);
			UpdateProfilesBusy();
		}

		/// <summary>
		/// Only a ConfigureReceiverMessage sets up the receiver view model. Any other message just
		/// goes to the base class.
		/// </summary>
		public override void LoadViewModel(ScreenChangeMessage msg)
		{
			base.LoadViewModel(msg);

			if (msg is ConfigureReceiverMessage configureReceiverMessage)
			{
				_configureReceiverViewModel = configureReceiverMessage.ViewModel;
				_configureReceiverViewModel.PropertyChanged += OnConfigureReceiverViewModelPropertyChanged;
				_configureReceiverViewModel.ManageProfilesViewModel.PropertyChanged += OnManageProfilesViewModelPropertyChanged;

				// Current can still be null here. In that case
				// OnConfigureReceiverViewModelPropertyChanged loads the group once Current is set.
				if (_configureReceiverViewModel.Current != null)
				{
					LoadViewModel(_configureReceiverViewModel.Current);
				}
			}
		}

		public void LoadViewModel(ConfigurationGroupViewModel viewModel)
		{
			if (_viewModel != null)
			{
				_viewModel.PropertyChanged -= OnViewModelPropertyChanged;

				// Unhooking the old group's configurations keeps their change events from
				// recomputing the save button for a group that is no longer shown.
				_viewModel.Configurations.ForEach(x => x.Configuration.HasChangesChanged -= OnConfigurationHasChangesChanged);
			}

			_viewModel = viewModel;
			_viewModel.PropertyChanged += OnViewModelPropertyChanged;

			_viewModel.Configurations.ForEach(x => x.Configuration.HasChangesChanged += OnConfigurationHasChangesChanged);

			if (View != null)
			{
				MainThread.BeginInvokeOnMainThread(CreateConfigurationViews);
			}
		}

		/// <summary>
		/// Opens a separate configuration screen for the child group by showing a new
		/// ConfigureReceiverMessage built from its ConfigurationGroup.
		/// </summary>
		void NavigateToGroup(ConfigurationGroupViewModel viewModel)
		{
			ConfigureReceiverMessage msg = new(viewModel.ConfigurationGroup);
			// When the child group screen closes, the selection is cleared so picking the same
			// group again raises a change; the parent, shown again, refreshes itself (OnLoad) to
			// pick up edits made there.
			msg.Hidden += delegate
			{
				_viewModel.SelectedChild = null;
			};
			msg.Show();
		}

		/// <summary>
		/// A change flag flipping on any configuration of the current group re-evaluates whether
		/// saving is possible.
		/// </summary>
		void OnConfigurationHasChangesChanged(object sender, HasChangesArgs e) => UpdateSaveButtonEnabled();

		/// <summary>
		/// Only a non-null Current is acted on. Setting it to null leaves the shown group in place.
		/// </summary>
		void OnConfigureReceiverViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is ConfigureReceiverViewModel configureReceiverViewModel)
			{
				switch (e.PropertyName)
				{
					case nameof(configureReceiverViewModel.Current):
						if (configureReceiverViewModel.Current != null)
						{
							LoadViewModel(configureReceiverViewModel.Current);
						}
						break;
				}
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.Configuration_Container, container, false);

			_saveButton = view.FindViewById<FloatingActionButton>(Resource.Id.FabSave);
			// The save button always targets whichever group is loaded when it is tapped.
			_saveButton.Click += (sender, args) => { _viewModel.SaveCommand.Execute(null); };

			_portConfigContainer = view.FindViewById<ConstraintLayout>(Resource.Id.config_container_fragment_port_configured);
			_portConfigButton = view.FindViewById<Button>(Resource.Id.config_fragment_port_config);
			_portConfigButton.Click += delegate { ShowPortConfigurationAlert(); };

			TextView profileHeader = view.FindViewById<TextView>(Resource.Id.profile_header);
			profileHeader.Text = Geode.Core.Properties.Resources.Profiles;

			_profileSpinnerContainer = view.FindViewById<CardView>(Resource.Id.card_profile_container);
			// The profile card starts disabled until the IsEnabled state is known.
			// CreateConfigurationViews and the IsEnabled handler set its real state later.
			UpdateProfilesEnabled(false);

			_profileBusyIndicator = view.FindViewById<CircularProgressIndicator>(Resource.Id.profile_busy);
			_profileBusyIndicator.Indeterminate = true;
			UpdateProfilesBusy();

			_profileSpinner = view.FindViewById<Spinner>(Resource.Id.profile_spinner);
			// The fragment itself receives spinner selections through OnItemSelected.
			_profileSpinner.OnItemSelectedListener = this;

			_createProfileButton = view.FindViewById<ImageButton>(Resource.Id.button_create_profile);
			_createProfileButton.Click += (_,_) => CreateProfileDialog.ShowCreateProfileDialog(_configureReceiverViewModel.ManageProfilesViewModel);

			_manageProfilesButton = view.FindViewById<ImageButton>(Resource.Id.button_manage_profile);
			_manageProfilesButton.Click += (_,_)
				=> _configureReceiverViewModel.ManageProfilesViewModel.ManageProfilesCommand.Execute(null);

			return view;
		}

		/// <summary>
		/// Removes every handler that LoadViewModel attached, so later view model events no longer
		/// reach this fragment.
		/// </summary>
		public override void OnDestroy()
		{
			if (_configureReceiverViewModel != null)
			{
				_configureReceiverViewModel.PropertyChanged -= OnConfigureReceiverViewModelPropertyChanged;
				_configureReceiverViewModel.ManageProfilesViewModel.PropertyChanged
					-= OnManageProfilesViewModelPropertyChanged;
			}

			if (_viewModel != null)
			{
				_viewModel.PropertyChanged -= OnViewModelPropertyChanged;

				_viewModel.Configurations.ForEach(x => x.Configuration.HasChangesChanged
					-= OnConfigurationHasChangesChanged);
			}

			// Clearing the adapter and listener stops the spinner from calling back into the
			// fragment while it is torn down.
			_profileSpinner.Adapter = null;
			_profileSpinner.OnItemSelectedListener = null;

			base.OnDestroy();
		}

		/// <summary>
		/// Copies the user's spinner choice into SelectedProfile. Calls caused by the fragment
		/// itself are filtered out through _executeSpinnerItemSelectedListener.
		/// </summary>
		public void OnItemSelected(AdapterView parent, View view, int position, long id)
		{
			if (!_executeSpinnerItemSelectedListener)
			{
				_executeSpinnerItemSelectedListener = true;
				return;
			}

			// Positions past the profile list belong to the blank entry that UpdateAdapter adds.
			// For example, with 3 profiles, position 3 is that entry and changes nothing.
			if (position >= _configureReceiverViewModel.ManageProfilesViewModel.ConfigurationProfiles.Count)
			{
				return;
			}

			ConfigurationProfileModel configProfile
				= _configureReceiverViewModel.ManageProfilesViewModel.ConfigurationProfiles[position];

			// The profile is assigned only when it differs, so choosing the profile already shown
			// writes nothing to the view model.
			if (_configureReceiverViewModel.ManageProfilesViewModel.SelectedProfile != configProfile)
			{
				_configureReceiverViewModel.ManageProfilesViewModel.SelectedProfile = configProfile;
			}
		}

		/// <summary>
		/// Each handled property schedules its view update through MainThread, because these
		/// updates touch Android views.
		/// </summary>
		void OnManageProfilesViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(ManageProfilesViewModel.SelectedProfile):
					MainThread.BeginInvokeOnMainThread(UpdateSelection);
					break;

				case nameof(ManageProfilesViewModel.ConfigurationProfiles):
					MainThread.BeginInvokeOnMainThread(UpdateAdapter);
					break;

				case nameof(ManageProfilesViewModel.IsEnabled):
					MainThread.BeginInvokeOnMainThread(
						() => { UpdateProfilesEnabled(_configureReceiverViewModel.ManageProfilesViewModel.IsEnabled); });
					break;

				case nameof(ManageProfilesViewModel.IsWorking):
					MainThread.BeginInvokeOnMainThread(UpdateProfilesBusy);
					break;
			}
		}

		public void OnNothingSelected(AdapterView parent)
		{
		}

		/// <summary>
		/// Each resume rebuilds the spinner adapter from the current profile list. This needs
		/// _configureReceiverViewModel to be loaded beforehand, because UpdateAdapter dereferences
		/// it.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			UpdateAdapter();
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// The cards are built on the main thread, as LoadViewModel builds them, so the two never
			// fill the list at once; failures are shown as an error toast instead of crashing the app.
			MainThread.BeginInvokeOnMainThread(() =>
			{
				try
				{
					CreateConfigurationViews();
				}
				catch (Exception ex)
				{
					ToastNotification.SendError($"Caught exception: {ex}", "Failed to load configuration screen");
				}
			});
		}

		/// <summary>
		/// Only a non-null SelectedChild navigates. The null written by NavigateToGroup's Hidden
		/// handler is ignored here.
		/// </summary>
		void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is ConfigurationGroupViewModel configGroupViewModel)
			{
				switch (e.PropertyName)
				{
					case nameof(configGroupViewModel.SelectedChild):
						if (configGroupViewModel.SelectedChild != null)
						{
							NavigateToGroup(configGroupViewModel.SelectedChild);
						}
						break;
				}
			}
		}

		void ShowPortConfigurationAlert()
		{
			FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
			ConfiguringPortDialogFragment configuringPortDialogFragment = new(_configureReceiverViewModel);
			// The tag names the dialog within the activity's fragment manager.
			configuringPortDialogFragment.Show(ft, "configuring_port_dialog");
		}

		/// <summary>
		/// Builds a new adapter from a copy of the profiles followed by one blank entry, then
		/// reapplies the view model's selection to it. It does nothing while no Context is
		/// attached.
		/// </summary>
		void UpdateAdapter()
		{
			if (Context == null)
			{
				return;
			}

			ConfigurationProfileModel addProfileOption = new(); // no profile to be used for creating new profiles
			List<ConfigurationProfileModel> configurationProfiles = _configureReceiverViewModel.ManageProfilesViewModel.ConfigurationProfiles.ToList();
			configurationProfiles.Add(addProfileOption);
			_profileSpinner.Adapter = new ConfigurationProfileSpinnerAdapter(Context, configurationProfiles);

			UpdateSelection();
		}

		void UpdatePortButtonText()
		{
			if (_portConfigButton != null)
			{
				// The button shows the description of the port that PortContainerToConfigure
				// currently points at.
				string activePort = _configureReceiverViewModel.PortContainerToConfigure.Port.GetDescription();

				MainThread.BeginInvokeOnMainThread(() => { _portConfigButton.Text = "Configuring Port: " + activePort; });
			}
		}

		void UpdatePortConfigContainerVisibilty()
		{
			if (_configureReceiverViewModel != null && _portConfigContainer != null)
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					// The banner takes up no space when PortConfigurationVisible is false.
					_portConfigContainer.Visibility = _configureReceiverViewModel.PortConfigurationVisible
						? ViewStates.Visible
						: ViewStates.Gone;
				});
			}
		}

		void UpdateProfilesBusy()
		{
			if (_profileBusyIndicator == null)
			{
				return;
			}

			if (_configureReceiverViewModel == null)
			{
				// Invisible rather than Gone keeps the indicator's space, so the layout does not
				// shift when it appears.
				_profileBusyIndicator.Visibility = ViewStates.Invisible;
				return;
			}

			_profileBusyIndicator.Visibility = _configureReceiverViewModel.ManageProfilesViewModel.IsWorking
				? ViewStates.Visible
				: ViewStates.Invisible;
		}

		void UpdateProfilesEnabled(bool enabled)
		{
			if (_profileSpinnerContainer == null)
			{
				return;
			}

			MainThread.BeginInvokeOnMainThread(() =>
			{
				// Enabling goes through SetEnabledAndOpacity on the whole profile card, not only
				// on the spinner.
				_profileSpinnerContainer.SetEnabledAndOpacity(enabled);
			});
		}

		/// <summary>
		/// Saving is allowed when at least one configuration is changed, valid and not working. For
		/// example, one changed but invalid configuration plus an unchanged one leaves the button
		/// disabled.
		/// </summary>
		void UpdateSaveButtonEnabled()
		{
			if (_saveButton == null)
			{
				return;
			}

			if (_viewModel.Configurations.Any(x => x.HasChanges && x.IsValid && !x.IsWorking))
			{
				MainThread.BeginInvokeOnMainThread(() => _saveButton.Enabled = true);
			}
			else
			{
				MainThread.BeginInvokeOnMainThread(() => _saveButton.Enabled = false);
			}
		}

		/// <summary>
		/// Maps SelectedProfile to a spinner position. A null profile selects the blank entry at
		/// index Count.
		/// </summary>
		private void UpdateSelection()
		{
			List<ConfigurationProfileModel> configurationProfiles
				= _configureReceiverViewModel.ManageProfilesViewModel.ConfigurationProfiles.ToList();

			ConfigurationProfileModel configurationProfileModel
				= _configureReceiverViewModel.ManageProfilesViewModel.SelectedProfile;

			if (configurationProfileModel != null)
			{
				int profileIndex = configurationProfiles.IndexOf(configurationProfileModel);

				// The spinner moves only when it is not already at that index. The flag is cleared
				// so that the resulting OnItemSelected does not reassign the profile. For example,
				// with 3 profiles, the second selected and the spinner on 3, it moves to 1.
				if (profileIndex != _profileSpinner.SelectedItemPosition)
				{
					_executeSpinnerItemSelectedListener = false;
					_profileSpinner.SetSelection(configurationProfiles.IndexOf(configurationProfileModel));
				}
			}
			else
			{
				// The flag is left set here. The callback for the blank entry still reaches
				// OnItemSelected, where the position check stops it.
				_profileSpinner.SetSelection(configurationProfiles.Count);
			}
		}
	}
}
