/*
 * Presents one receiver configuration as a group of parameter view models and coordinates
 * refreshing, saving and undoing them against a receiver. The constructor builds a view model for
 * each parameter the factory supports and listens to the configuration's enable, visibility and
 * refresh-trigger events. Change and validity state are aggregated from the parameters, and change
 * notifications are pushed upward to the parent group and to the configuration itself. Save
 * commits every parameter into the configuration before writing it to the receiver. A
 * configuration warning is shown to the user and then followed by a refresh from the receiver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Geode.Core.Model;
using Geode.Core.Services;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using Mvvm.Core;
using Mvvm.Core.Notification;
using static GalaSoft.MvvmLight.ObservableObject;

namespace Geode.Core.ViewModel
{
    public class ReceiverConfigurationViewModel : UIDispatcherViewModelBase
    {
        private readonly List<ConfigurationParameterViewModel> _parameters = new List<ConfigurationParameterViewModel>();
        private bool _isEnabled;
        private bool _isWorking;
        private bool _showDescription;
        private ICommand _undoCommand;

        public ReceiverConfigurationViewModel(ReceiverConfiguration configurationItem, AppSettings settings, IConfigurationGroupViewModel parent, global::System.IApplication application, IAnalytics analytics)
        {
            Configuration = configurationItem;
            Settings = settings;
            Parent = parent;
            foreach(var parameter in Configuration.Parameters)
            {
                // The factory can return null; such parameters are skipped, so Parameters may hold
                // fewer items than Configuration.Parameters.
                var viewModel =ConfigurationParameterViewModel.Create(parameter, this, application, analytics);
                if(viewModel != null)
                {
                    _parameters.Add(viewModel);
                }
            }
            Configuration.IsEnabledChanged += WhenEnabledChanges;
            Configuration.IsVisibleChanged += WhenIsVisibleChanges;
            Configuration.TriggerRefresh += OnTriggerRefresh;
        }

        /// <summary>
        /// Built fresh on every read, in parameter order: a (display name, description) pair for
        /// each parameter with a non-empty description, followed by any extra pairs that parameter
        /// supplies.
        /// </summary>
        public List<Tuple<string, string>> AdditionalDescriptions
        {
            get
            {
                var result = new List<Tuple<string, string>>();
                foreach(var item in Configuration.Parameters)
                {
                    if(!string.IsNullOrEmpty(item.Description))
                    {
                        result.Add(new Tuple<string, string>(item.DisplayName, item.Description));
                    }
                    var list = item.GetAdditionalDescriptions();
                    if(list != null)
                    {
                        result.AddRange(list);
                    }
                }
                return result;
            }
        }

        public ReceiverConfiguration Configuration { get; }

        public string Description
        {
            get
            {
                // Falls back to the sole parameter's description when the configuration's own
                // description is blank, so a one-setting configuration still has text to show.
                if(string.IsNullOrWhiteSpace(Configuration.Description) && Parameters.Count == 1)
                {
                    return Parameters.First().Description;
                }
                return Configuration.Description;
            }
        }

        public string DisplayName
        {
            get { return Configuration.DisplayName; }
        }

        public bool HasChanges
        {
            get { return Parameters.Any(parameter => parameter.HasChanges); }
        }

        public bool HasDescription
        {
            get
            {
                // Only null counts as missing here, so an empty or whitespace Description still
                // makes this true.
                if (Description != null)
                {
                    return true;
                }
                if (AdditionalDescriptions != null && AdditionalDescriptions.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Both the local flag and the configuration must allow it. _isEnabled starts false, so
        /// this reads false until something sets it true, as Save's finally block does.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (!_isEnabled)
                {
                    return false;
                }
                return Configuration.IsEnabled;
            }
            set { Set(ref _isEnabled, value); }
        }

        public bool IsValid
        {
            get { return Parameters.All(parameter => parameter.IsValid); }
        }

        public bool IsVisible
        {
            get { return Configuration.IsVisible; }
        }

        public bool IsWorking
        {
            get { return _isWorking; }
            set { Set(ref _isWorking, value); }
        }

        public ILogger Logger
        {
            get { return Parent.Logger; }
        }

        public IList<ConfigurationParameterViewModel> Parameters
        {
            get { return _parameters; }
        }

        public IConfigurationGroupViewModel Parent { get; }

        public AppSettings Settings { get; }

        public bool ShowDescription
        {
            get { return _showDescription; }
            set { Set(ref _showDescription, value); }
        }

        public ICommand UndoCommand
        {
            // Created on first access and then reused, so bindings always get the same command
            // instance.
            get { return _undoCommand ?? (_undoCommand = new RelayCommand(Undo)); }
        }

        public override void Cleanup()
        {
            // Parameters are cleaned up before this view model's own base cleanup and event
            // detachment.
            foreach (var parameter in Parameters)
            {
                parameter.Cleanup();
            }
            base.Cleanup();
            Configuration.IsEnabledChanged -= WhenEnabledChanges;
            Configuration.IsVisibleChanged -= WhenIsVisibleChanges;
            Configuration.TriggerRefresh -= OnTriggerRefresh;
        }

        /// <summary>
        /// Order of notification: this view model's HasChanges binding first, then the parent
        /// group, then the configuration with the recomputed value.
        /// </summary>
        public void NotifyHasChangesChanged()
        {
            RaisePropertyChanged(nameof(HasChanges));
            if (Parent != null)
            {
                Parent.NotifyHasChangesChanged();
            }
            Configuration.RaiseHasChangesChanged(HasChanges);
        }

        private void OnTriggerRefresh(object sender, EventArgs e)
        {
            // The triggering event carries no receiver, so the parent's current receiver is used.
            Refresh(Parent.Receiver);
        }

        public void Refresh(IGnssReceiver receiver)
        {
            // IsWorking brackets the refresh; the configuration is reread from the receiver before
            // each parameter view model refreshes from it.
            IsWorking = true;
            Configuration.Refresh(receiver);
            foreach (var parameter in Parameters)
            {
                parameter.Refresh();
            }
            RaisePropertyChanged(nameof(DisplayName));
            IsWorking = false;
        }

        public bool Save(IGnssReceiver receiver)
        {
            var result = true;
            // Nothing is written when no parameter has changes, and the call counts as success.
            if (!HasChanges)
            {
                return result;
            }
            IsWorking = true;
            // Editing is disabled for the duration of the save and re-enabled in the finally
            // block.
            IsEnabled = false;
            foreach (var parameter in Parameters)
            {
                // Every parameter commits its pending edit before the configuration is written, so
                // Configuration.Save sees all changes together.
                parameter.CommitChanges();
            }

            try
            {
                Configuration.Save(receiver);
            }
            catch (ConfigurationWarningException ex)
            {
                var alert = BlockingUserNotification.SendWarning(ex.Message, ex.Caption, default(NotificationPriority), ex.Actions.ToUserNotificationActions());
                // Blocks until the user responds to the warning, then refreshes from the receiver
                // and reports false.
                alert.Wait();
                Refresh(receiver);
                result = false;
            }
            // The flags are restored on every path. Any other exception still propagates.
            finally
            {
                IsEnabled = true;
                IsWorking = false;
            }
            // Runs after both the success path and the warning path, so HasChanges bindings, the
            // parent and the configuration all recompute.
            NotifyHasChangesChanged();
            return result;
        }

        protected void Undo()
        {
            foreach (var parameter in Parameters)
            {
                parameter.Undo();
            }
        }

        private void WhenEnabledChanges(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(IsEnabled));
        }

        private void WhenIsVisibleChanges(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(IsVisible));
        }
    }
    public static class UserNotificationActionExtensions
    {
        /// <summary>
        /// Maps each (action, label) pair to a notification action, keeping list order; a null list
        /// throws from Select.
        /// </summary>
        public static UserNotificationAction[] ToUserNotificationActions(this IList<Tuple<Action, string>> actions)
        {
            return actions.Select(item => UserNotificationAction.ForAction(item.Item1, item.Item2)).ToArray();
        }
    }
}
