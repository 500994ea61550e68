/*
 * Builds a view model tree for a configuration group. Each configuration becomes a
 * ReceiverConfigurationViewModel and each child group a nested instance of this class, all sharing
 * one receiver, storage, logger and analytics. The parent is either another group or the top-level
 * receiver screen. Saving, navigation and change notifications walk up that parent chain. Refresh
 * reloads every configuration on a background task, while a polling watcher keeps IsWorking set
 * until none is busy. Back navigation goes first to the selected child, then offers to save
 * unsaved changes.
 */
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Ntrip;
using Geode.Core.Model;
using Geode.Core.Properties;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using SimpleInjector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELVEREN.Common.Logging;
using Geode.Core.Services;

namespace Geode.Core.ViewModel
{
    public class ConfigurationGroupViewModel : UIDispatcherViewModelBase, ITitledScreenViewModel, IConfigurationGroupViewModel
    {
        /// <summary>
        /// OnNavigateBack cancels this source to stop the working watcher, and Cleanup disposes it.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly IDataStorage _storage;
        /// <summary>
        /// Filled at the end of the constructor, configurations first and then groups, so Cleanup
        /// reaches every child.
        /// </summary>
        private readonly List<ViewModelBase> _children = new List<ViewModelBase>();
        private CancellationToken _cancellationToken;
        private bool _isWorking;
        private ConfigurationGroupViewModel _selectedChild;
        private bool _showIsLoadingDialog;
        private ICommand _showGroupCommand;
        private bool _wasSaved;

        public IList<ReceiverConfigurationViewModel> Configurations { get; } =
            new List<ReceiverConfigurationViewModel>();

        public IList<ConfigurationGroupViewModel> Groups { get; } = new List<ConfigurationGroupViewModel>();

        public ConfigurationGroupViewModel(ConfigurationGroup configurationGroup, IGnssReceiver receiver,
            IConfigurationGroupViewModel parent, AppSettings settings, IApplication application,
            IDataStorage storage,
            ILogger logger, IAnalytics analytics)
        {
            Settings = settings;
            App = application;
            _storage = storage;
            Logger = logger;
            ConfigurationGroup = configurationGroup;
            Receiver = receiver;
            Parent = parent;

            foreach (var configuration in ConfigurationGroup.Configurations)
            {
                var configurationViewModel = new ReceiverConfigurationViewModel(configuration, Settings, this,
                    application, analytics);
                Configurations.Add(configurationViewModel);
                //We only want the most top level NTrip Client to trigger a save when we
                //preview data.  All other lower-level NTrip Clients will be used as master
                if (configuration is INtripConfiguration ntrip && !(Parent is ConfigurationGroupViewModel))
                {
                    ntrip.PreviewButtonClick += PreviewNtripButtonClicked;
                }
            }

            // Child groups get this instance as their parent, so they never subscribe to NTrip
            // preview clicks themselves.
            foreach (var configurationGroupChild in ConfigurationGroup.Children)
                Groups.Add(new ConfigurationGroupViewModel(configurationGroupChild, Receiver, this, settings, App,
                    _storage, Logger, analytics));

            _children.AddRange(Configurations);
            _children.AddRange(Groups);

            _cancellationTokenSource = new CancellationTokenSource();
        }

        public IApplication App { get; }

        public IList<ViewModelBase> Children => _children;

        public ConfigurationGroup ConfigurationGroup { get; }

        public string DisplayName => ConfigurationGroup.DisplayName;

        public bool HasChanges
        {
            get
            {
                // An edited sub-group reports changes even though only this group's own
                // configurations are checked below.
                if (SelectedChild != null && SelectedChild.HasChanges)
                    return true;
                return Configurations.Any(configuration => configuration.HasChanges);
            }
        }

        /// <summary>
        /// Group keys 2 and int.MaxValue count as checkbox groups, which skip the busy state in
        /// Refresh and end the watcher at once.
        /// </summary>
        public bool IsCheckbox => ConfigurationGroup.GroupKey == 2 ||
                                                ConfigurationGroup.GroupKey == int.MaxValue;
        public bool IsValid
        {
            get
            {
                if (SelectedChild != null && !SelectedChild.IsValid)
                    return false;
                // A disabled or hidden configuration never makes the group invalid.
                return Configurations.All(item => item.IsValid || !item.IsEnabled || !item.IsVisible);
            }
        }

        public bool IsWorking
        {
            get => _isWorking;
            // Unlike the other setters, this one raises PropertyChanged even when the value is
            // unchanged.
            set
            {
                _isWorking = value;
                RaisePropertyChanged(() => IsWorking);
            }
        }

        public ILogger Logger { get; }

        public ICommand NavigateNextCommand => null;

        public IConfigurationGroupViewModel Parent { get; }

        public IGnssReceiver Receiver { get; }
        public ICommand SaveCommand
        {
            //return the most top level command
            get
            {
                // Recursion climbs to the topmost group, whose parent is the receiver screen that
                // owns the command; any other parent gives null.
                if (Parent is ConfigurationGroupViewModel cg)
                    return cg.SaveCommand;
                if (Parent is ConfigureReceiverViewModel cr)
                    return cr.SaveCommand;
                return null;
            }
        }

        public ConfigurationGroupViewModel SelectedChild
        {
            get => _selectedChild;
            set
            {
                // While a refresh is in progress, selection is refused and a loading dialog is
                // requested instead.
                if (IsWorking)
                {
                    ShowIsLoadingDialog = true;
                    return;
                }

                Set(ref _selectedChild, value, nameof(SelectedChild));
            }
        }

        public ICommand SelectOkCommand => null;

        public AppSettings Settings { get; }
        /// <summary>
        /// Created once on first access; CanShowGroup disables it for a group with no parent.
        /// </summary>
        public ICommand ShowGroupCommand => _showGroupCommand ?? (_showGroupCommand =
                                                new RelayCommand(ShowGroup, CanShowGroup));

        public bool ShowIsLoadingDialog
        {
            get => _showIsLoadingDialog;
            set => Set(ref _showIsLoadingDialog, value, nameof(ShowIsLoadingDialog));
        }

        public string Title => ConfigurationGroup.DisplayName;
        public bool WasSaved
        {
            get => _wasSaved;
            set => Set(ref _wasSaved, value, nameof(WasSaved));
        }

        public bool CanNavigateBack()
        {
            // True in exactly the two cases OnNavigateBack acts on: closing a selected child, or
            // asking about unsaved changes.
            if (SelectedChild != null || HasChanges)
                return true;
            return false;
        }
        private bool CanShowGroup()
        {
            if (Parent == null) return false;
                return true;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            foreach (var configuration in Configurations)
            {
                if (configuration.Configuration is INtripConfiguration ntrip)
                {
                    ntrip.PreviewButtonClick -= PreviewNtripButtonClicked;
                }
            }

            foreach (var child in Children)
            {
                child.Cleanup();
            }

            _cancellationTokenSource.Dispose();
        }

        public Port? ConnectedPort()
        {
            return GetConfigureReceiverViewModel()?.ConnectedPort;
        }

        public ConfigurationGroupViewModel Current()
        {
                return GetConfigureReceiverViewModel()?.Current;
        }

        /// <summary>
        /// Looks at most two levels up: at the parent itself, or at the grandparent when the parent
        /// is a group with a parent. A group nested deeper gets null.
        /// </summary>
        private ConfigureReceiverViewModel GetConfigureReceiverViewModel()
        {
            if (Parent is ConfigurationGroupViewModel parentConfigurationGroup && parentConfigurationGroup.Parent != null)
            {
                if (parentConfigurationGroup.Parent is ConfigureReceiverViewModel configureReceiverViewModel)
                {
                    return configureReceiverViewModel;
                }
            }
            else
            {
                if (Parent is ConfigureReceiverViewModel configureReceiverViewModel)
                {
                    return configureReceiverViewModel;
                }
            }

            return null;
        }

        private void NavigateBackWithoutSave()
        {
            // Clearing the parent's selection returns the view to the parent without saving
            // anything.
            if (Parent != null)
                Parent.SelectedChild = null;
        }

        /// <summary>
        /// The call repeats up the parent chain so every ancestor re-evaluates HasChanges.
        /// </summary>
        public void NotifyHasChangesChanged()
        {
            RaisePropertyChanged(nameof(HasChanges));
            if (Parent != null)
                Parent.NotifyHasChangesChanged();
        }

        public void OnNavigateBack(BackNavigationArgs args)
        {
            // Every back navigation cancels this group's watcher, whichever branch runs below.
            _cancellationTokenSource.Cancel();
            if (SelectedChild != null)
            {
                // The selected child handles the back press first; only if it leaves it unhandled
                // does this group close that child.
                SelectedChild.OnNavigateBack(args);
                if (!args.Handled)
                {
                    var child = SelectedChild;
                    SelectedChild = null;
                    // If the child saved, this group reloads its configurations and then resets
                    // the child's flag.
                    if (child.WasSaved)
                    {
                        Refresh();
                        child.WasSaved = false;
                    }

                    args.Handled = true;
                }
            }
            else if (HasChanges)
            {
                // Offers Yes to save and then leave, No to leave without saving, and Cancel to
                // stay. Marking the event handled stops further back handling in every case.
                UserNotification.SendWarning(string.Format(Resources.DoYouWantToSaveChangesQuestion, DisplayName),
                    Resources.UnsavedChanges, UserNotificationAction.ForAction(SaveAndNavigateBack, Resources.Yes),
                    UserNotificationAction.ForAction(NavigateBackWithoutSave, Resources.No),
                    UserNotificationAction.NoOp(Resources.Cancel));
                args.Handled = true;
            }
        }

        private async void PreviewNtripButtonClicked(object sender, HandledAsyncEventArgs args)
        {
            await args.HandleAsync(async () =>
            {
                // A failed save marks the preview event through SetHandled.
                if (!await SaveFromParent())
                {
                    args.SetHandled();
                }
            }).ConfigureAwait(false);
        }

        public Task Refresh()
        {
            // Checkbox groups never enter the busy state.
            IsWorking = !IsCheckbox;
            _cancellationToken = _cancellationTokenSource.Token;
            // The watcher is started but not awaited, so it polls alongside the background work
            // below.
            StartIsWorkingWatcher(_cancellationToken);
            return Task.Run(() =>
            {
                // Every configuration view model stays disabled and marked working for the whole
                // reload.
                foreach (var configurationViewModel in Configurations)
                {
                    configurationViewModel.IsWorking = true;
                    configurationViewModel.IsEnabled = false;
                }

                // Persistable configurations reload from storage first, then each view model reads
                // from the receiver. Failures are logged and shown as a toast per configuration,
                // so the rest still refresh.
                foreach (var configuration in ConfigurationGroup.Configurations)
                {
                    var persistableConfiguration = configuration as IPersistableConfiguration;
                    try
                    {
                        persistableConfiguration?.OnRefresh(_storage);
                    }
                    catch (Exception e)
                    {
                        Logger.ErrorFormatted( Resources.FailedToRefresh__, configuration.DisplayName, e);
                        ToastNotification.SendWarning(e.Message, string.Format(Resources.Refresh_Failed, configuration.DisplayName));
                    }
                }

                foreach (var configurationViewModel in Configurations)
                {
                    try
                    {
                        configurationViewModel.Refresh(Receiver);
                    }
                    catch (Exception e)
                    {
                        Logger.ErrorFormatted(Resources.FailedToRefresh__, configurationViewModel.DisplayName, e);
                        ToastNotification.SendWarning(e.Message, string.Format(Resources.Refresh_Failed, configurationViewModel.DisplayName));
                    }
                    // The flags are cleared even after a failure, which lets the watcher see the
                    // group as idle.
                    configurationViewModel.IsWorking = false;
                    configurationViewModel.IsEnabled = true;
                }
            });
        }

        /// <summary>
        /// Saves the selected child first, then calls OnPreviewSave, saves each configuration to
        /// the receiver and persists the receiver to storage. A false result from any save makes
        /// the return false but does not stop later saves.
        /// </summary>
        public bool Save()
        {
            var success = true;
            if (SelectedChild != null)
            {
                // WasSaved is set before the child saves, so it stays true even if that save
                // fails; the parent reads it to decide whether to refresh.
                WasSaved = true;
                if (!SelectedChild.Save())
                    success = false;
            }

            Receiver.OnPreviewSave();
            foreach (var configuration in Configurations)
            {
                if (configuration.HasChanges)
                    WasSaved = true;
                if (!configuration.Save(Receiver))
                    success = false;
            }
            Receiver.Save(_storage);

            return success;
        }

        private async void SaveAndNavigateBack()
        {
            // Runs Save off the UI thread behind a progress message, then leaves whatever the
            // result was.
            var msg = ProgressMessage.Show(string.Format(Resources.Saving_, DisplayName), true);
            await Task.Run(() => Save());
            msg.Hide();
            NavigateBackWithoutSave();
        }

        /// <summary>
        /// Saves this configuration even if it's never been refreshed and goes back and saves all parent configurations
        /// </summary>
        public async Task<bool> SaveFromParent()
        {
            // The recursion reaches the topmost group, whose receiver-screen parent does the
            // actual save; with neither parent type, nothing is saved and true is returned.
            if (Parent is ConfigurationGroupViewModel vm)
            {
                return await vm.SaveFromParent();
            }

            if (Parent is ConfigureReceiverViewModel cr)
            {
                return await cr.Save();
            }

            return true;
        }

        private void ShowGroup()
        {
            // Selecting this group in its parent opens it.
            Parent.SelectedChild = this;
        }

        //This is necessary since some children might still be working with the current refresh pending
        private async Task StartIsWorkingWatcher(CancellationToken cancellationToken)
        {
            // Polls every 200 ms until no configuration is working. Cancellation makes Task.Delay
            // throw, which ends the watcher and clears the working flag.
            while (IsWorking)
            {
                // Checkbox groups end the watch on the first pass.
                if (cancellationToken.IsCancellationRequested || IsCheckbox)
                {
                    IsWorking = false;
                    return;
                }

                try
                {
                    await Task.Delay(200, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    IsWorking = false;
                    return;
                }
                // Only this group's own configuration view models are polled; nested groups are
                // not consulted.
                IsWorking = Configurations.Any(item => item.IsWorking);
            }
        }
    }
}
