/*
 * Drives the profiles screen by listing the configuration profiles stored in the application
 * settings and capturing the current receiver, display and NTRIP settings as a new profile. It
 * also applies, imports, exports and deletes profiles. A profile is built by running every
 * converter's LoadIntoProfile on an empty model, and it is applied by running every converter's
 * ApplyProfile in list order and then saving the receiver and the settings. Selection is kept
 * twice, in each profile's IsSelected flag and in SelectedProfile, and SetProfileAsSelected
 * updates both together. Most commands start their work with Task.Run, and a failed apply
 * re-selects whichever saved profile matches the receiver's present state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using GalaSoft.MvvmLight.Command;
using Geode.Core.Model;
using Geode.Core.Properties;
using Geode.Core.Services;
using Geode.Core.ViewModel.Profiles.Converters;
using Geode.Core.ViewModel.Profiles.Converters.ApplicationSettings;
using Geode.Core.ViewModel.Profiles.Converters.NtripCredentials;
using Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration;
using SELVEREN.Common.Core.IO;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using Newtonsoft.Json;

namespace Geode.Core.ViewModel.Profiles
{
    public class ManageProfilesViewModel : ScreenViewModel<ManageProfilesMessage>, ITitledScreenViewModel
    {
        #region Fields

        private readonly AppSettings _appSettings;
        private readonly IFileExportService _fileExportService;
        private readonly IFilePickerService _filePickerService;
        private readonly ILogger _logger;
        /// <summary>
        /// Built once in the constructor; its order is the order in which settings are written to
        /// the receiver and read back from it.
        /// </summary>
        private readonly IReadOnlyList<IProfileConverter> _profileConverters;
        private readonly IGnssReceiverHost _receiverHost;
        private readonly IStorageManager _storageManager;
        /// <summary>
        /// Command fields are created on the first access of their properties and reused
        /// afterwards.
        /// </summary>
        private RelayCommand<ConfigurationProfileModel> _applyProfileCommand;
        private RelayCommand<string> _createProfileCommand;
        private RelayCommand<ConfigurationProfileModel> _deleteProfileCommand;
        private RelayCommand<ConfigurationProfileModel> _exportProfileCommand;
        private RelayCommand _importProfileCommand;
        private bool _isEnabled;
        private bool _isWorking;
        private RelayCommand _manageProfilesCommand;
        /// <summary>
        /// Set by OnLoad and cleared by OnHidden; a non-null value marks the profile screen as
        /// shown when a profile is applied.
        /// </summary>
        private ManageProfilesMessage _message;
        /// <summary>
        /// While true, OnLoad keeps the current selection instead of re-matching it;
        /// NotifyReceiverConfigurationChanged clears it.
        /// </summary>
        private bool _receiverConfigurationChanging;
        /// <summary>
        /// Kept so the reset handler can be detached from the old configuration before subscribing
        /// to the one returned on the next load.
        /// </summary>
        private ResetReceiverConfiguration _resetReceiverConfiguration;
        private ConfigurationProfileModel _selectedProfile;
        /// <summary>
        /// True only while SetProfileAsSelected assigns SelectedProfile, so that assignment does
        /// not start an apply.
        /// </summary>
        private bool _suppressApplyProfile;

        #endregion

        #region Events

        /// <summary>
        /// Raised when a profile is applied.
        /// </summary>
        public event EventHandler<ProfileAppliedEventArgs> ProfileApplied;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the manage profiles view model.
        /// </summary>
        /// <param name="receiverHost">The receiver host.</param>
        /// <param name="appSettings">The application settings.</param>
        /// <param name="storageManager">The storage manager.</param>
        /// <param name="filePickerService">The file picker service.</param>
        /// <param name="fileExportService">The file export service.</param>
        /// <param name="logger">The logger.</param>
        public ManageProfilesViewModel(
            IGnssReceiverHost receiverHost,
            AppSettings appSettings,
            IStorageManager storageManager,
            IFilePickerService filePickerService,
            IFileExportService fileExportService,
            ILogger logger)
        {
            _receiverHost = receiverHost;
            _appSettings = appSettings;
            _storageManager = storageManager;
            _filePickerService = filePickerService;
            _fileExportService = fileExportService;
            _logger = logger;

            // The converters are given _receiverHost, _appSettings and _storageManager, so those
            // fields must be assigned before this call.
            _profileConverters = CreateProfileConverters();

            // The view starts busy and disabled until OnLoad finishes.
            ResetWorkingStatus();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the apply profile command.
        /// </summary>
        public RelayCommand<ConfigurationProfileModel> ApplyProfileCommand =>
            _applyProfileCommand ?? (_applyProfileCommand = new RelayCommand<ConfigurationProfileModel>(
                profile =>
                {
                    // Runs off the UI thread; exceptions are shown to the user.
                    Task.Run(() => ApplyProfile(profile))
                        .SafeFireAndForget(WhenApplyingProfileFails);
                }));

        /// <summary>
        /// Gets the available configuration profiles.
        /// </summary>
        public IReadOnlyList<ConfigurationProfileModel> ConfigurationProfiles =>
            _appSettings.ConfigurationProfiles?.ToList() ??
            new List<ConfigurationProfileModel>();

        /// <summary>
        /// Gets the create profile command.
        /// </summary>
        public RelayCommand<string> CreateProfileCommand =>
            _createProfileCommand ?? (_createProfileCommand = new RelayCommand<string>(
                profileName =>
                {
                    // No error handler is passed here, unlike the apply command.
                    Task.Run(() => CreateProfile(profileName))
                        .SafeFireAndForget();
                }));

        /// <summary>
        /// Gets the delete profile command.
        /// </summary>
        public RelayCommand<ConfigurationProfileModel> DeleteProfileCommand =>
            _deleteProfileCommand ?? (_deleteProfileCommand = new RelayCommand<ConfigurationProfileModel>(
                DeleteProfile));

        /// <summary>
        /// Gets the export profile command.
        /// </summary>
        public RelayCommand<ConfigurationProfileModel> ExportProfileCommand =>
            _exportProfileCommand ?? (_exportProfileCommand = new RelayCommand<ConfigurationProfileModel>(
                profile =>
                {
                    Task.Run(() => ExportProfile(profile))
                        .SafeFireAndForget();
                }));

        /// <summary>
        /// Gets the import profile command.
        /// </summary>
        public RelayCommand ImportProfileCommand =>
            _importProfileCommand ?? (_importProfileCommand = new RelayCommand(() =>
            {
                Task.Run(ImportProfile)
                    .SafeFireAndForget();
            }));

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set => Set(ref _isEnabled, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is working.
        /// </summary>
        public bool IsWorking
        {
            get => _isWorking;
            set => Set(ref _isWorking, value);
        }

        /// <summary>
        /// Gets the navigate to manage profiles view command.
        /// </summary>
        public RelayCommand ManageProfilesCommand =>
            _manageProfilesCommand ?? (_manageProfilesCommand = new RelayCommand(NavigateToManageProfiles));

        /// <summary>
        /// Gets or sets the selected profile.
        /// </summary>
        public ConfigurationProfileModel SelectedProfile
        {
            get => _selectedProfile;
            set
            {
                // An apply starts only when Set reports a change and the change did not come from
                // SetProfileAsSelected.
                if (Set(ref _selectedProfile, value) && !_suppressApplyProfile)
                {
                    Task.Run(() => ApplyProfile(value))
                        .SafeFireAndForget(WhenApplyingProfileFails);
                }
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title => Resources.Profiles;

        #endregion

        #region Public Methods

        /// <summary>
        /// Applies the profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        private async Task ApplyProfile(ConfigurationProfileModel profile)
        {
            if (profile == null)
            {
                // A null profile clears every IsSelected flag and the selection without touching
                // the receiver.
                SetProfileAsSelected(profile);
                return;
            }

            // Checked before anything is written, so an incompatible profile changes nothing on
            // the receiver and the selection falls back to the profile that matches the current
            // configuration.
            if (!IsCompatible(profile, out string incompatibleReason))
            {
                _logger.Info("Incompatible profile: " + incompatibleReason);
                UserNotification.SendWarning(incompatibleReason, "Incompatible profile");
                SelectMatchingProfile();
                return;
            }

            var applyingProfileMessage = ProgressMessage.Show(
                string.Format(Resources.ApplyingProfileProgressMessage, profile.ProfileName),
                indeterminant: true);

            try
            {
                // If a converter throws, the remaining converters do not run and nothing is saved.
                // The exception then reaches the caller, which for the command and the setter is
                // WhenApplyingProfileFails.
                foreach (var profileConverter in _profileConverters)
                {
                    profileConverter.ApplyProfile(profile);
                }

                // Saves the receiver state to local storage only after all converters have written
                // their settings.
                _receiverHost.Current.Save(_storageManager.Local);

                // Selection is set before the settings are saved, so the saved IsSelected flags
                // include the new profile.
                SetProfileAsSelected(profile);

                _appSettings.Save(_storageManager);

                // Handlers are awaited before the list is refreshed. The flag is true when OnLoad
                // has run and OnHidden has not cleared _message since.
                await ProfileApplied.InvokeAsync(this, new ProfileAppliedEventArgs(appliedInManageProfilesView: _message != null));

                RaisePropertyChanged(nameof(ConfigurationProfiles));
            }
            finally
            {
                // The progress message is hidden on success and on failure alike.
                applyingProfileMessage.Hide();
            }
        }

        /// <summary>
        /// Creates the profile.
        /// </summary>
        /// <param name="profileName">The name of the new profile.</param>
        public void CreateProfile(string profileName)
        {
            // The captured model holds only what the converters load; the name comes from the
            // caller.
            var profile = CreateProfileModelFromCurrentConfiguration();
            profile.ProfileName = profileName;
            // Relies on OnLoad having replaced a null profile list with an empty one.
            _appSettings.ConfigurationProfiles.Add(profile);
            RaisePropertyChanged(nameof(ConfigurationProfiles));
            // Going through SetProfileAsSelected marks the new profile without applying it, since
            // it was just captured from the receiver.
            SetProfileAsSelected(profile);
            _appSettings.Save(_storageManager);
        }

        /// <summary>
        /// Notifies the view model that a configuration has changed. Use this
        /// to update the view model's configuration when the user makes no
        /// changes apparent to this view model (i.e. nothing is applied from
        /// this view).
        /// </summary>
        public void NotifyReceiverConfigurationChanged()
        {
            // Clears the flag set by NotifyReceiverConfigurationChanging, so the next OnLoad
            // matches profiles again.
            _receiverConfigurationChanging = false;

            // With nothing selected, the current configuration is matched against saved profiles
            // instead of being written into one.
            if (SelectedProfile == null)
            {
                SelectMatchingProfile();
                return;
            }

            // Re-captures the whole configuration and copies it into the selected profile under
            // its existing name, so that profile follows changes made outside this view.
            var profile = CreateProfileModelFromCurrentConfiguration();
            profile.ProfileName = SelectedProfile.ProfileName;
            SelectedProfile.UpdateInPlace(profile);
            _appSettings.Save(_storageManager);
        }

        /// <summary>
        /// Notifies the view model that a configuration is going to change. Use
        /// this to disable updates to the view model's configuration while the
        /// user has an active window (i.e. the NMEA Strings page open) that
        /// will update a configuration's properties.
        /// </summary>
        public void NotifyReceiverConfigurationChanging()
        {
            _receiverConfigurationChanging = true;
        }

        /// <inheritdoc />
        public void OnHidden()
        {
            _message = null;
        }

        /// <inheritdoc />
        public override void OnLoad(ManageProfilesMessage message)
        {
            // IsWorking is cleared in finally, but IsEnabled stays false if loading throws.
            IsWorking = true;
            IsEnabled = false;

            try
            {
                _message = message;

                // Unsubscribing first keeps a repeated OnLoad from attaching the handler twice or
                // leaving it attached to an old configuration.
                if (_resetReceiverConfiguration != null)
                {
                    _resetReceiverConfiguration.OnResetCompleted -= OnReceiverResetCompleted;
                }

                // The cast throws if another configuration type comes back, and a null result
                // makes the next line throw; both end in the catch below.
                _resetReceiverConfiguration =
                    (ResetReceiverConfiguration)_receiverHost.Current.GetConfiguration((int)ConfigurationType.ResetReceiver);
                _resetReceiverConfiguration.OnResetCompleted += OnReceiverResetCompleted;

                // Later code adds to and iterates this list, so it must not be null after loading.
                if (_appSettings.ConfigurationProfiles == null)
                {
                    _appSettings.ConfigurationProfiles = new List<ConfigurationProfileModel>();
                }

                // While another screen is changing the configuration, the current selection is
                // kept rather than re-matched.
                if (_receiverConfigurationChanging)
                {
                    IsEnabled = true;
                    return;
                }

                SelectMatchingProfile();

                IsEnabled = true;
            }
            catch (Exception ex)
            {
                ToastNotification.SendError(
                    string.Format(Resources.LoadingProfilesErrorMessage, ex.Message),
                    Resources.LoadingProfilesErrorCaption);
                _logger.Error("Error loading profiles", ex);
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <inheritdoc />
        public void ResetWorkingStatus()
        {
            IsWorking = true;
            IsEnabled = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the profile converters.
        /// </summary>
        private List<IProfileConverter> CreateProfileConverters() =>
            new()
            {
                // Receiver configuration
                new NmeaTalkersProfileConverter(_receiverHost),
                new CorrectionSourceProfileConverter(_receiverHost),
                new NmeaStringsProfileConverter(_receiverHost),
                new NmeaPrecisionProfileConverter(_receiverHost),
                new UpdateRateProfileConverter(_receiverHost),
                new BaudRateProfileConverter(_receiverHost),
                new MaskAngleProfileConverter(_receiverHost),
                new SbasProfileConverter(_receiverHost),
                new JModeProfileConverter(_receiverHost),
                new BatteryReportRateProfileConverter(_receiverHost),

                // Application settings
                new PositionFormatProfileConverter(_appSettings),
                new ShowHemisphereProfileConverter(_appSettings),
                new UnitsProfileConverter(_appSettings),

                // NTRIP credentials
                new NtripRtkProfileConverter(_receiverHost, _storageManager.Local),
                new NtripConfigurationProfileConverter(_receiverHost, _storageManager.Local),
                new NtripDirectIpProfileConverter(_receiverHost, _storageManager.Local),
                new NtripUseTlsProfileConverter(_receiverHost, _storageManager.Local),
                new NtripProxyServerProfileConverter(_receiverHost, _storageManager.Local)
            };

        /// <summary>
        /// Creates the profile model from the current configuration.
        /// </summary>
        private ConfigurationProfileModel CreateProfileModelFromCurrentConfiguration()
        {
            var profile = new ConfigurationProfileModel();

            // Every converter fills its own fields of the same model, in list order.
            foreach (var profileConverter in _profileConverters)
            {
                profileConverter.LoadIntoProfile(profile);
            }

            return profile;
        }

        /// <summary>
        /// Deletes the profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        private void DeleteProfile(ConfigurationProfileModel profile) => UserNotification.SendWarning(
            string.Format(Resources.ConfirmDeleteMessage, profile.ProfileName),
            Resources.DeleteProfile,
            UserNotificationAction.ForAction(() =>
            {
                // Runs only if the user picks the Delete action; the Cancel action does nothing.
                _appSettings.ConfigurationProfiles?.Remove(profile);
                _appSettings.Save(_storageManager);
                RaisePropertyChanged(nameof(ConfigurationProfiles));
        }, Resources.Delete),
            UserNotificationAction.NoOp(Resources.Cancel));

        /// <summary>
        /// Exports the profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        private Task ExportProfile(ConfigurationProfileModel profile)
        {
            // The model is serialized with Json.NET and handed to the export service as UTF-8
            // bytes, named after the profile and filtered as JSON.
            var json = JsonConvert.SerializeObject(profile);

            return _fileExportService.ExportFile(
                profile.ProfileName,
                Encoding.UTF8.GetBytes(json),
                FilePickerFilter.Json);
        }

        /// <summary>
        /// Imports the profile.
        /// </summary>
        private async Task ImportProfile()
        {
            // Shown before the file picker opens, and it stays up until the import and the apply
            // finish.
            var importProgressMessage = ProgressMessage.Show(
                Resources.ImportingProfileProgressMessage,
                indeterminant: true);

            try
            {
                var filePath = await _filePickerService.PickFile(Resources.ImportProfile, FilePickerFilter.Json);
                // A null path ends the import without an error or a change.
                if (filePath == null)
                {
                    return;
                }

                // File read and JSON errors are caught below and shown as a toast, and a file
                // without a profile name is rejected the same way.
                var profile = JsonConvert.DeserializeObject<ConfigurationProfileModel>(File.ReadAllText(filePath));
                if (profile.ProfileName == null)
                {
                    throw new InvalidOperationException("Imported file is not a valid profile");
                }

                // The profile joins the list before the compatibility check, and the settings are
                // saved only if ApplyProfile succeeds.
                _appSettings.ConfigurationProfiles.Add(profile);

                if (!IsCompatible(profile, out string incompatibleReason))
                {
                    _logger.Info("Incompatible profile: " + incompatibleReason);
                    UserNotification.SendWarning(incompatibleReason, "Incompatible profile");
                    SelectMatchingProfile();
                    return;
                }

                // The same progress message is reused, and its text switches to the applying
                // status.
                importProgressMessage.Status = string.Format(Resources.ApplyingProfileProgressMessage, profile.ProfileName);
                // Awaited directly, so an apply failure is caught here as an import error rather
                // than handled by WhenApplyingProfileFails.
                await ApplyProfile(profile);
            }
            catch (Exception ex)
            {
                ToastNotification.SendWarning(
                    message: string.Format(Resources.ImportProfileErrorMessage, ex.Message),
                    caption: Resources.ImportProfileErrorCaption);
                _logger.Warn("Error importing profile", ex);
            }
            finally
            {
                importProgressMessage.Hide();
            }
        }

        /// <summary>
        /// Determines whether the specified profile is a compatible profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        /// <param name="incompatibleReason">
        /// The reason that the profile is incompatible.
        /// </param>
        private bool IsCompatible(ConfigurationProfileModel profile, out string incompatibleReason)
        {
            // Stops at the first converter that rejects the profile and returns that converter's
            // reason.
            foreach (var profileConverter in _profileConverters)
            {
                if (!profileConverter.IsCompatible(profile, out incompatibleReason))
                {
                    return false;
                }
            }

            incompatibleReason = null;
            return true;
        }

        /// <summary>
        /// Navigates to manage profiles view.
        /// </summary>
        private void NavigateToManageProfiles() => new ManageProfilesMessage().Show();

        /// <summary>
        /// Called when [receiver reset completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnReceiverResetCompleted(object sender, EventArgs e)
        {
            // A completed receiver reset is treated as an outside configuration change, so the
            // selected profile is updated or a match is chosen.
            NotifyReceiverConfigurationChanged();
        }

        private void WhenApplyingProfileFails(Exception ex)
        {
            // A configuration warning keeps its own caption and actions, while any other exception
            // shows its message under a generic caption.
            if (ex is ConfigurationWarningException warning)
            {
                UserNotification.SendWarning(
                    warning.Message, 
                    warning.Caption,
                    actions: warning.Actions.ToUserNotificationActions());
            }
            else
            {
                UserNotification.SendWarning(ex.Message, "An error occurred applying profile");
            }

            // After a failed or partial apply, the selection moves to the profile that matches
            // what the receiver now holds.
            SelectMatchingProfile();
        }

        /// <summary>
        /// Selects the matching profile.
        /// </summary>
        private void SelectMatchingProfile()
        {
            // Captures the receiver's present settings to compare against each saved profile.
            var currentConfiguration = CreateProfileModelFromCurrentConfiguration();

            var matchingProfiles = ConfigurationProfiles
                .Where(currentConfiguration.Matches);

            // Example: with saved profiles A, B and C, where B and C match, B is kept if it is
            // already flagged selected, otherwise C, the last match, is chosen. If none match, the
            // selection is cleared.
            var matchingProfile =
                matchingProfiles.FirstOrDefault(profile => profile.IsSelected) ??
                matchingProfiles.LastOrDefault();
            SetProfileAsSelected(matchingProfile);

            RaisePropertyChanged(nameof(ConfigurationProfiles));
        }

        /// <summary>
        /// Sets the profile as selected.
        /// </summary>
        /// <param name="profileToSelect">The profile to select.</param>
        private void SetProfileAsSelected(ConfigurationProfileModel profileToSelect)
        {
            // Every flag is cleared first, so at most one listed profile stays flagged.
            foreach (var availableProfile in _appSettings.ConfigurationProfiles)
            {
                availableProfile.IsSelected = false;
            }

            if (profileToSelect != null)
            {
                profileToSelect.IsSelected = true;
            }

            // The flag stops the SelectedProfile setter from starting an apply for a selection
            // that reflects state already on the receiver.
            _suppressApplyProfile = true;
            SelectedProfile = profileToSelect;
            _suppressApplyProfile = false;
        }

        #endregion
    }
}
