/*
 * Base for view models that each wrap one receiver configuration parameter. It forwards the
 * parameter's description, name, editability and visibility, and re-raises notifications when the
 * parameter reports editability or visibility changes. Create picks the concrete subclass from the
 * parameter type. Subclasses supply HasChanges, IsValid, CommitChanges, Refresh and Undo.
 */
using Geode.Core.Services;
using GalaSoft.MvvmLight;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Mvvm.Core;
using Mvvm.Core.ViewModel;
using System;
using System.Linq.Expressions;

namespace Geode.Core.ViewModel
{
    public abstract class ConfigurationParameterViewModel : UIDispatcherViewModelBase
    {
        protected ConfigurationParameterViewModel(ConfigurationParameter parameter, ReceiverConfigurationViewModel parent)
        {
            Parameter = parameter;
            // These subscriptions keep this view model attached to the parameter until Cleanup
            // removes them.
            Parameter.IsEditableChanged += WhenIsEditableChanges;
            Parameter.IsVisibleChanged += WhenIsVisibleChanges;
            Parent = parent;
        }

        public string Description => Parameter.Description;

        public virtual string DisplayName => Parameter.DisplayName;

        public bool IsEditable => Parameter.IsEditable;

        public bool IsVisible => Parameter.IsVisible;

        /// <summary>
        /// The logger comes from the owning configuration view model, so a null Parent makes this
        /// throw.
        /// </summary>
        public ILogger Logger => Parent.Logger;

        public ConfigurationParameter Parameter { get; }

        public ReceiverConfigurationViewModel Parent { get; }

        public override void Cleanup()
        {
            base.Cleanup();
            Parameter.IsEditableChanged -= WhenIsEditableChanges;
            Parameter.IsVisibleChanged -= WhenIsVisibleChanges;
        }

        /// <summary>
        /// This should adjust values, but not save them.
        /// </summary>
        public abstract void CommitChanges();

        /// <summary>
        /// Returns null for separators, which callers must handle, and throws
        /// ArgumentOutOfRangeException for any other type not listed. Each cast assumes the
        /// parameter's Type matches its runtime class.
        /// </summary>
        public static ConfigurationParameterViewModel Create(ConfigurationParameter item,
            ReceiverConfigurationViewModel parent, IApplication application, IAnalytics analytics)
        {
            switch (item.Type)
            {
                case ConfigurationParameterType.StringEntry:
                    var stringParameter = (StringConfigurationParameter)item;
                    // A string parameter with any non-null item list, even an empty one, becomes a
                    // combo box.
                    if (stringParameter.SelectableItems != null)
                        return new ComboBoxParameterViewModel(stringParameter, parent, analytics);
                    return new StringParameterViewModel(stringParameter, parent, analytics);
                case ConfigurationParameterType.PickList:
                    return new PickListConfigurationViewModel((PickListConfigurationParameter)item, parent, analytics);
                case ConfigurationParameterType.CheckBox:
                    return new CheckBoxParameterViewModel((CheckboxConfigurationParameter)item, parent, analytics);
                case ConfigurationParameterType.NumericEntry:
                    return new NumericParameterViewModel((NumericConfigurationParameter)item, parent, analytics);
                case ConfigurationParameterType.Separator:
                    return null;
                case ConfigurationParameterType.Button:
                    var action = (ButtonConfigurationParameter)item;
                    // Toggle buttons get their own view model; other buttons get the plain one.
                    if (action.IsToggle)
                        return new ToggleButtonConfigurationParameterViewModel(action, parent, analytics);
                    return new ButtonConfigurationParameterViewModel(action, parent, analytics);
                case ConfigurationParameterType.DisplayText:
                    return new DisplayTextParameterViewModel((DisplayTextConfigurationParameter)item,
                        parent);
                // Only progress parameters receive the application, and display text gets neither
                // the application nor analytics.
                case  ConfigurationParameterType.Progress:
                    return new ProgressConfigurationParameterViewModel((ProgressConfigurationParameter) item, parent, application);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public abstract bool HasChanges { get; }
        public abstract bool IsValid { get; }
        public abstract void Refresh();

        private void WhenIsEditableChanges(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsEditable);
        }

        private void WhenIsVisibleChanges(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsVisible);
        }
        public abstract void Undo();
    }
}
