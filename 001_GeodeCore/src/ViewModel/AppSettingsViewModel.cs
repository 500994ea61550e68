/*
 * Backs the preferences screen, which holds one child view model per setting and saves them
 * together. A property change in any child re-evaluates on the UI thread whether Save is enabled,
 * and Save stays enabled only while some child has unsaved edits. Leaving with pending edits is
 * intercepted with a prompt to save, discard or cancel. The message passed to OnLoad is kept so
 * the screen can hide itself.
 */
using Geode.Core.Model;
using Geode.Core.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using Mvvm.Core;
using Mvvm.Core.ViewModel;
using Mvvm.Core.Notification;
using SimpleInjector;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Geode.Core.ViewModel
{
    public class AppSettingsViewModel : ScreenViewModel<AppSettingsMessage>, ITitledScreenViewModel
    {
        #region Fields
        private readonly IApplication _app;
        private readonly AppSettings _appSettings;
        private readonly IStorageManager _storage;
        private AppSettingsMessage _currentMessage;
        private RelayCommand _saveCommand;
        #endregion

        #region Constructor(s)

        public AppSettingsViewModel(AppSettings appSettings, IStorageManager storage, IApplication app)
        {
            _appSettings = appSettings;
            _storage = storage;
            _app = app;
            Settings.Add(new ApplicationUnitsSettingViewModel(_appSettings));
            Settings.Add(new PositionFormatSettingViewModel(_appSettings));

            // Subscribed so that Save's enabled state tracks edits; Cleanup removes the same
            // handler.
            foreach (var settingViewModel in Settings)
            {
                settingViewModel.PropertyChanged += WhenChildPropertyChanges;
            }
        }
        #endregion

        #region Properties

        public ObservableCollection<SettingViewModel> Settings { get; } = new ObservableCollection<SettingViewModel>();

        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(Save, CanSave));

        public string Title => Resources.Preferences;

        #endregion

        #region Method(s)


        public override bool CanNavigateBack() => true;

        private bool CanSave()
        {
            foreach (var setting in Settings)
            {
                if (setting.HasChanges)
                {
                    return true;
                }
            }

            return false;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            foreach (var settingViewModel in Settings)
            {
                settingViewModel.PropertyChanged -= WhenChildPropertyChanges;
            }
        }

        private void ExitWithoutSave()
        {
            _currentMessage?.Hide();
        }

        public override void OnLoad(AppSettingsMessage message)
        {
            _currentMessage = message;
        }

        public override void OnNavigateBack(BackNavigationArgs args)
        {
            // A request already handled elsewhere still goes to the base first, and the
            // unsaved-changes check below then runs as well.
            if (args.Handled)
            {
                base.OnNavigateBack(args);
            }

            // Marks the back request handled if any setting differs from its stored value, so
            // navigation waits for the user's answer.
            foreach (var setting in Settings)
            {
                if (setting.HasChanges)
                {
                    args.Handled = true;
                    break;
                }
            }

            if (args.Handled)
            {
                // Yes saves and then hides; No hides without saving, leaving the edits pending in
                // the children; Cancel does nothing and keeps the screen.
                UserNotification.SendWarning(Resources.DoYouWantToSaveChanges, Resources.UnsavedChanges,
                    UserNotificationAction.ForAction(SaveAndExit, Resources.Yes),
                    UserNotificationAction.ForAction(ExitWithoutSave, Resources.No),
                    UserNotificationAction.NoOp(Resources.Cancel));
            }

            base.OnNavigateBack(args);
        }

        private void Save()
        {
            // Each child writes its value into the shared AppSettings first, and only then is the
            // whole object persisted; in the reverse order the stored values would be stale.
            foreach (var setting in Settings)
            {
                setting.Save();
            }

            _appSettings.Save(_storage);
        }

        private void SaveAndExit()
        {
            Save();
            _currentMessage?.Hide();
        }

        private void WhenChildPropertyChanges(object sender, PropertyChangedEventArgs e)
        {
            // There is nothing to refresh until SaveCommand has been read and the command created.
            if (_saveCommand == null)
            {
                return;
            }

            _app.BeginInvokeOnUI(() => _saveCommand.RaiseCanExecuteChanged());
        }
        #endregion

    }
}
