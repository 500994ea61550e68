/*
 * Drives the receiver configuration screen. When the screen is shown, OnLoad stores the message
 * and, on a background task, resets the profile view model's working status, runs Refresh, and
 * then loads the profiles view. Refresh checks that the current receiver is present and enabled,
 * sets up the port picker for Hemisphere receivers, and replaces Current with a new
 * ConfigurationGroupViewModel built from the message's group or from the receiver's root
 * configurations. Saving goes through InternalSave, which runs Current.Save off the calling thread
 * behind a progress message. Back navigation with unsaved changes asks the user to save or
 * discard, and the _exitWithoutSave flag keeps that prompt from reappearing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Geode.Core.Model;
using Geode.Core.Services;
using Geode.Core.ViewModel.Profiles;
using Geode.Core.Properties;
using GalaSoft.MvvmLight.Command;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using AsyncAwaitBestPractices;

namespace Geode.Core.ViewModel
{
    public class ConfigureReceiverViewModel : 
        ScreenViewModel<ConfigureReceiverMessage>, ITitledScreenViewModel, IConfigurationGroupViewModel
    {

        /// <summary>
        /// The constructor subscribes to ProfileApplied so that applying a profile refreshes this
        /// screen; Cleanup removes the handler again.
        /// </summary>
        public ConfigureReceiverViewModel(
            IGnssReceiverHost receiverHost,
            AppSettings settings,
            IApplication application,
            IDataStorage storage,
            ILogger logger,
            IAnalytics analytics, 
            ManageProfilesViewModel manageProfilesViewModel)
        {
            _receiverHost = receiverHost;
            _settings = settings;
            App = application;
            _storage = storage;
            Logger = logger;
            _analytics = analytics;
            ManageProfilesViewModel = manageProfilesViewModel;
            ManageProfilesViewModel.ProfileApplied += OnProfileApplied;
        }

        public IApplication App { get; }

        public Port ConnectedPort
        {
            get => _connectedPort;
            private set { Set(ref _connectedPort, value); }
        }

        public ConfigurationGroupViewModel Current
        {
            get => _current;
            set { Set(ref _current, value); }
        }

        /// <summary>
        /// Gets the name of the current receiver.
        /// </summary>
        /// <value>The name of the current.</value>
        public string CurrentName
        {
            get
            {
                if (Receiver == null)
                {
                    return null;
                }

                return Receiver.ReceiverName;
            }
        }

        public ILogger Logger { get; }

        public ManageProfilesViewModel ManageProfilesViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether the view model can be navigated back to.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can navigate back; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanNavigateBack()
        {
            return true;
        }

        public bool PortConfigurationVisible
        {
            get => _portConfigurationVisible;
            set { Set(ref _portConfigurationVisible, value); }
        }

        public IEnumerable<PortContainer> PortContainersAvailableToConfigure
        {
            get => _portContainersAvailableToConfigure;
            set { Set(ref _portContainersAvailableToConfigure, value); }
        }

        public PortContainer PortContainerToConfigure
        {
            get => _portContainerToConfigure;
            set
            {
                // Ignores null and any container equal to the current one (same Port and
                // Connected, by PortContainer.Equals), so picking the same entry again does not
                // reconfigure the receiver.
                if (value == null || value.Equals(_portContainerToConfigure))
                {
                    return;
                }

                // Read before the backing field changes. A null field means no container has been
                // chosen yet, so no reload follows this first assignment.
                var isCurrentConfigurationSetOnModel = _portContainerToConfigure != null;

                var hemisphereReceiver = Receiver as HemisphereReceiver;
                // The port is written to the receiver before the field is set, and the receiver's
                // configurations are rebuilt for that port, so the reload below reads the chosen
                // port's settings.
                hemisphereReceiver.PortToConfigure = value.Port;
                Set(ref _portContainerToConfigure, value);
                
                hemisphereReceiver.UpdateConfigurations(value.Port);

                // A non-null value indicates that this isn't the initial view model, and a refresh is necessary
                if (isCurrentConfigurationSetOnModel)
                {
                    // Reloads with the stored message, which runs Refresh again and builds a new
                    // Current from the chosen port's configurations.
                    OnLoad(_currentMessage);
                }
            }
        }

        /// <summary>
        /// Read from the host on each access, so it can change or become null between two calls.
        /// </summary>
        public IGnssReceiver Receiver => _receiverHost.Current;

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>The save command.</value>
        public ICommand SaveCommand
        {
            get
            {
                // Created on first access only. The command runs Save on the thread pool and hands
                // the task to SafeFireAndForget, and CanSave decides whether it can execute.
                return _saveCommand
                       ?? (_saveCommand = new RelayCommand(
                                             () =>
                                             Task.Run(Save).SafeFireAndForget(), CanSave));
            }
        }

        public ConfigurationGroupViewModel SelectedChild
        {
            get
            {
                return Current;
            }

            set
            {
                // Setting null hides this screen. Any other value changes nothing and is only
                // logged as an error.
                if (value == null)
                {
                    _currentMessage?.Hide();
                    return;
                }

                Logger.ErrorFormatted("Selected child should not be set on the Configure Receiver ViewModel other than to NULL");
            }
        }

        /// <summary>
        /// Gets the Title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            // Resources.Configure_ is a format string filled with the receiver name, which is null
            // when there is no receiver.
            get { return string.Format(Resources.Configure_, CurrentName); }
        }

        /// <summary>
        /// Called when this ViewModel is cleaned up.
        /// </summary>
        public override void Cleanup()
        {
            // Unsubscribing from ProfileApplied here means an applied profile no longer triggers
            // Refresh on this instance after it is cleaned up.
            Logger.Debug("Cleaning configuration view model");
            base.Cleanup();
            ManageProfilesViewModel.ProfileApplied -= OnProfileApplied;
            ManageProfilesViewModel.Cleanup();
            Current?.Cleanup();
        }

        private void ExitWithoutSave()
        {
            // Reached from the "No" choice of the unsaved-changes prompt. The flag makes the next
            // OnNavigateBack skip the prompt.
            Logger.Info("User selected to exit configuration with unsaved changes.");
            _exitWithoutSave = true;
            _currentMessage?.Hide();
        }

        private async Task<bool> InternalSave()
        {
            // Stays false if Current.Save returns false or throws. An exception is logged and
            // reported to the user after the progress message is hidden.
            bool result = false;
            ProgressMessage msg = ProgressMessage.Show(Resources.Saving, true);

            await Task.Run(() =>
                           {
                               try
                               {
                                   result = Current.Save();
                               }
                               catch (Exception ex)
                               {
                                   Logger.Error("Failed to save configurations");
                                   Logger.Error(ex.Message, ex);
                                   msg.Hide();
                                   UserNotification.SendError(ex.Message, "Error Saving Configurations");
                               }
                           });

            // The catch block may already have hidden the progress message, so it is hidden here
            // only when no hide has been requested yet.
            if (!msg.IsHideRequested)
            {
                msg.Hide();
            }

            return result;
        }

        private bool CanSave()
        {
            // Saving requires a current group that reports itself valid. Changes in that validity
            // reach the command through NotifyHasChangesChanged.
            if (Current == null)
            {
                return false;
            }

            if (!Current.IsValid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines if the current configuration group is the root group or not.
        /// </summary>
        private bool IsRootConfiguration()
        {
            // Uses the message's group when a message exists, otherwise the receiver's root
            // configurations. For example, a message built without a group yields true when the
            // receiver's Configurations carries the root key.
            ConfigurationGroup rootGroup = _currentMessage?.ConfigurationGroup ?? Receiver.Configurations;
            return rootGroup.GroupKey == ConfigurationContainer.RootGroup;
        }

        public void NotifyHasChangesChanged()
        {
            // Does nothing until SaveCommand has been read at least once. Otherwise the CanExecute
            // change is raised through App.BeginInvokeOnUI so that it fires on the UI thread.
            if (_saveCommand == null)
            {
                return;
            }

            App.BeginInvokeOnUI(() =>
            {
                _saveCommand.RaiseCanExecuteChanged();
            });
        }

        public override void OnLoad(ConfigureReceiverMessage message)
        {
            _currentMessage = message;
            // Returns at once while the refresh runs on a background task. Exceptions inside go to
            // SafeFireAndForget and do not reach the caller.
            Task.Run(async () => 
                     {
                         ManageProfilesViewModel.ResetWorkingStatus();
                         await Refresh();
                         ManageProfilesViewModel.OnLoad(null);
                     }).SafeFireAndForget();
        }

        public override void OnNavigateBack(BackNavigationArgs args)
        {
            if (Current == null) { return; }
            // The child group handles back navigation first and may mark the args as handled
            // itself.
            Current.OnNavigateBack(args);

            // Prompts only when the child did not handle the navigation, the group has changes,
            // and the user has not already chosen to discard them.
            if (!args.Handled
                && Current.HasChanges 
                && !_exitWithoutSave)
            {
                args.Handled = true;


                UserNotification.SendWarning(
                    Resources.SaveChangesQuestion,
                    Resources.UnsavedChanges,
                    UserNotificationAction.ForAction(SaveAndExit, Resources.Yes),
                    UserNotificationAction.ForAction(ExitWithoutSave, Resources.No));
            }
            
            // Clears the discard flag once a back navigation passes unhandled, so the next visit
            // prompts again.
            if (!args.Handled && _exitWithoutSave) 
            {
                _exitWithoutSave = false;
            }
        }

        private async void OnProfileApplied(object sender, ProfileAppliedEventArgs e)
        {
            // An async void event handler. Refresh is passed to the event args' HandleAsync to
            // run.
            await e.HandleAsync(Refresh).ConfigureAwait(false);
        }

        private void PopulatePortConfiguration()
        {
            // Receivers that are not Hemisphere receivers have no port selection, so the picker is
            // hidden.
            if (!(Receiver is HemisphereReceiver receiver))
            {
                PortConfigurationVisible = false;
                return;
            }

            // The picker is visible only when the receiver is connected on a port and the screen
            // shows the root group.
            PortConfigurationVisible = receiver.ConnectedPort != null && IsRootConfiguration();
            if (receiver.ConnectedPort == null)
            {
                // With no connected port, the receiver's active configuration is expired and the
                // port list is left unchanged.
                receiver.ExpireActiveConfiguration();
                return;
            }

            // Rebuilds the port list on first load, or when the receiver's PortToConfigure no
            // longer matches the selection. Otherwise the user's chosen port is kept across
            // refreshes.
            if (PortContainerToConfigure == null || PortContainerToConfigure.Port != receiver.PortToConfigure)
            {
                ConnectedPort = receiver.ConnectedPort.Value;
                receiver.PortToConfigure = ConnectedPort;
                receiver.UpdateConfigurations(ConnectedPort);

                // Builds one container per Port enum value, each recording the connected port. The
                // Select is lazy and builds new containers on each enumeration, so matching relies
                // on PortContainer.Equals comparing values.
                PortContainersAvailableToConfigure = Enum.GetValues(typeof(Port)).Cast<Port>().Select(x => new PortContainer(x, ConnectedPort));
                // Writes the field directly so the PortContainerToConfigure setter, which would
                // reconfigure the receiver and reload, does not run. The selection is then
                // announced by hand.
                _portContainerToConfigure = PortContainersAvailableToConfigure.First(x => x.Port == ConnectedPort);
                RaisePropertyChanged(nameof(PortContainerToConfigure));
            }
        }

        public async Task Refresh()
        {
            // A missing or disabled receiver closes the screen with a warning.
            if (Receiver == null
                || !Receiver.IsEnabled)
            {
                UserNotification.SendWarning(
                    Resources.ConfigureDisconnectedWarning, Resources.ReceiverDisconnected);
                _currentMessage.Hide();
                return;
            }

            // With no configurations, only an error toast is shown. The screen stays open and
            // keeps the previous Current.
            if (Receiver.Configurations != null
                && Receiver.TotalConfigurations > 0)
            {
                PopulatePortConfiguration();
                await SetupConfigurationViewModels();
            }
            else
            {
                ToastNotification.SendError(
                    string.Empty,
                    string.Format(
                        Resources.NoConfigurationsError,
                        Receiver.ReceiverName));
            }
        }

        public async Task<bool> Save()
        {
            // The profile view model is notified before and after the save, including when
            // InternalSave returns false.
            ManageProfilesViewModel.NotifyReceiverConfigurationChanging();
            var result = await InternalSave();
            ManageProfilesViewModel.NotifyReceiverConfigurationChanged();
            return result;
        }

        private async void SaveAndExit()
        {
            Logger.Info("Saving unsaved changes and exiting configuration");
            // The save result is ignored, so the screen is hidden even if saving failed.
            await InternalSave();
            _currentMessage?.Hide();
        }

        private Task SetupConfigurationViewModels()
        {
            IAnalytics analytics = null;

            // Analytics are passed only when a message exists and allows them.
            // ConfigureReceiverMessage turns them off for group keys 3 and int.MaxValue.
            if (_currentMessage != null
                && _currentMessage.AnalyticsEnabled)
            {
                analytics = _analytics;
            }

            // The previous group view model is cleaned up before it is replaced.
            Current?.Cleanup();

            Current = new ConfigurationGroupViewModel(
                _currentMessage?.ConfigurationGroup ?? Receiver.Configurations, Receiver, this, _settings, App,
                _storage, Logger, analytics);
            // Returns the new group's refresh task, which Refresh awaits.
            return Current.Refresh();
        }

        /// <summary>
        /// The Receiver Host
        /// </summary>
        private readonly IGnssReceiverHost _receiverHost;

        /// <summary>
        /// The settings of the app
        /// </summary>
        private readonly AppSettings _settings;

        /// <summary>
        /// The storage mechanism
        /// </summary>
        private readonly IDataStorage _storage;

        /// <summary>
        /// The analytics service
        /// </summary>
        private readonly IAnalytics _analytics;

        /// <summary>
        /// Backing field for <see cref="Current"/>
        /// </summary>
        private ConfigurationGroupViewModel _current;

        /// <summary>
        /// Command for <see cref="SaveCommand"/>
        /// </summary>
        private RelayCommand _saveCommand;

        /// <summary>
        /// Backing field for <see cref="ConnectedPort"/>.
        /// </summary>
        private Port _connectedPort;

        /// <summary>
        /// Backing field for <see cref="PortContainersAvailableToConfigure"/>
        /// </summary>
        private IEnumerable<PortContainer> _portContainersAvailableToConfigure;

        /// <summary>
        /// Backing field for <see cref="PortContainerToConfigure"/>
        /// </summary>
        private PortContainer _portContainerToConfigure;

        /// <summary>
        /// Backing field for <see cref="PortConfigurationVisible"/>
        /// </summary>
        private bool _portConfigurationVisible;

        /// <summary>
        /// Value indicating whether or not to exit the config without saving any pending changes.
        /// </summary>
        private bool _exitWithoutSave;

        /// <summary>
        /// Set by OnLoad. It supplies the configuration group and the analytics flag, and the
        /// PortContainerToConfigure setter reuses it for reloads.
        /// </summary>
        private ConfigureReceiverMessage _currentMessage;
    }
}
