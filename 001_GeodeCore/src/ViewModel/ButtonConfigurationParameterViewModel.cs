/*
 * Backs a configuration parameter shown as a button that runs receiver actions instead of holding
 * an editable value, so it never reports changes and is always valid. A click builds one choice
 * per button action. With no confirmation text and a single action, that action runs at once;
 * otherwise the user picks from a warning prompt. Each action shows a cancellable progress screen,
 * logs an analytics event and runs against the parent's receiver on a worker task. It then
 * refreshes the owning configuration group, unless the configuration is a reboot or factory reset.
 */
using Geode.Core.Properties;
using Geode.Core.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GARRINIX.Devices.Configurations;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Geode.Core.ViewModel
{
    public class ButtonConfigurationParameterViewModel : ConfigurationParameterViewModel
    {
        /// <summary>
        /// Configurations with these keys skip the group refresh after their action runs.
        /// </summary>
        private const int RebootConfigurationKey = -2147483647;
        private const int FactoryResetConfigurationKey = -2147483643;

        private ICommand _clickCommand;

        public ButtonConfigurationParameterViewModel(ButtonConfigurationParameter item, 
            ReceiverConfigurationViewModel parent, IAnalytics analytics) : base(item, parent)
        {
            Analytics = analytics;
            ButtonParameter = item;
            // Keeps Label in step with the parameter; Cleanup removes this handler.
            ButtonParameter.LabelChanged += OnLabelChanged;
        }

        protected IAnalytics Analytics { get; }

        protected ButtonConfigurationParameter ButtonParameter { get; }

        public ICommand ClickCommand => _clickCommand ?? (_clickCommand = new RelayCommand(OnClick));

        public override bool HasChanges => false;

        public override bool IsValid => true;

        public string Label => ButtonParameter.Label;

        public override void Cleanup()
        {
            base.Cleanup();
            ButtonParameter.LabelChanged -= OnLabelChanged;
        }

        public override void CommitChanges()
        {
            //No Changes to make here
        }

        protected virtual void OnClick()
        {
            var actions = new List<UserNotificationAction>();

            foreach(ButtonConfigurationParameter.ButtonAction parameter in ButtonParameter.Actions)
            {
                actions.Add(UserNotificationAction.ForAction(async () =>
                {
                    var progress = new ProgressMessage();
                    // Cancel only hides the progress screen; the action itself keeps running.
                    progress.CancelCommand = new RelayCommand(() => progress.Hide(true));
                    ((ScreenChangeMessage)progress).Show();
                    try
                    {
                        await Task.Run(async () => {
                            try
                            {
                                // The event name is the configuration's type name, a space and the
                                // button label; the chosen action's label goes under Option.
                                Analytics?.TrackEvent($"{Parent.Configuration.GetType().Name} {Label}", new Dictionary<string, string>
                                {
                                    {
                                        "Option", parameter.Label
                                    }
                                });
                                await parameter.Action(Parent.Parent.Receiver);
                            }
                            catch (Exception ex)
                            {
                                // A failed action is logged and reported, but the refresh check
                                // below still runs.
                                Logger.Error(ex.Message, ex);
                                progress.Hide();
                                UserNotification.SendError(ex.Message, string.Format(Resources.FailedFormat, parameter.Label));
                            }

                            if (Parent.Configuration.Key == RebootConfigurationKey ||
                                Parent.Configuration.Key == FactoryResetConfigurationKey)
                            {
                                return;
                            }

                            // Marks the group as saved and reloads it, so the screen shows any
                            // values the action changed.
                            if (Parent.Parent is ConfigurationGroupViewModel group)
                            {
                                group.WasSaved = true;
                                await group.Refresh();
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // Catches failures outside the inner handler, such as those thrown by the
                        // group refresh.
                        Logger.Error(ex.Message, ex);
                        progress.Hide();
                        UserNotification.SendError(ex.Message, string.Format(Resources.FailedFormat, parameter.Label));
                    }
                    // Runs on every path, so after an error the progress screen is hidden twice.
                    progress.Hide();
                }, parameter.Label));
            }

            // A single action with an empty confirmation caption and text runs straight away,
            // without a prompt.
            if (string.IsNullOrEmpty(ButtonParameter.ConfirmMessageCaption)
                && string.IsNullOrEmpty(ButtonParameter.ConfirmMessageText) && actions.Count == 1)
            {
                try
                {
                    actions.First().Action.Execute(null);
                }
                catch(Exception ex)
                {
                    UserNotification.SendError(ex.Message, 
                        string.Format(Resources.FailedFormat, actions.First().ActionMessage));
                }    
            }
            else
            {
                UserNotification.SendWarning(ButtonParameter.ConfirmMessageText, 
                    ButtonParameter.ConfirmMessageCaption, actions.ToArray());
            }
        }

        protected virtual void OnLabelChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(Label));
        }

        public override void Refresh()
        {

        }

        public override void Undo()
        {
            //No Changes to make here
        }
    }
}
