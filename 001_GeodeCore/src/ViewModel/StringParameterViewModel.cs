using System;
using Geode.Core.Services;
using GARRINIX.Devices.Configurations;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// Edits a text receiver setting. The edited Value stays apart from the parameter until
    /// CommitChanges, and Original keeps the last committed text for HasChanges and Undo. A text that
    /// the configuration sets on the parameter (RelatedParameterChanged) is shown as an edit.
    /// </summary>
    public class StringParameterViewModel : ConfigurationParameterViewModel
    {
        private string _original;
        private string _value;

        public StringParameterViewModel(StringConfigurationParameter stringParameter,
            ReceiverConfigurationViewModel parent, IAnalytics analytics) : base(stringParameter, parent)
        {
            StringParameter = stringParameter;
            Analytics = analytics;
            _value = _original = stringParameter.Value;
            // Subscribed here and removed in Cleanup.
            StringParameter.RelatedParameterChanged += OnRelatedParameterChanged;
        }

        protected IAnalytics Analytics { get; }

        public override bool HasChanges => _original != Value;

        /// <summary>
        /// Checked in the unit system the app shows, which the parameter keeps for converting
        /// the text.
        /// </summary>
        public override bool IsValid => StringParameter.Validate(Value, Parent.Settings.CurrentUnits);

        public string Original => _original;

        public StringConfigurationParameter StringParameter { get; }

        public string Value
        {
            get => _value;
            set
            {
                if (Set(ref _value, value, false, nameof(Value)))
                {
                    RaisePropertyChanged(() => HasChanges);
                    RaisePropertyChanged(() => IsValid);
                    Parent.NotifyHasChangesChanged();
                }
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            StringParameter.RelatedParameterChanged -= OnRelatedParameterChanged;
        }

        public override void CommitChanges()
        {
            // Only the setting's name is tracked: the text may be a user name or password.
            if (_original != Value)
                Analytics?.TrackEvent(Parent.Configuration.GetType().Name + ' ' + DisplayName);
            _original = StringParameter.Value = Value;
            RaisePropertyChanged(() => Original);
            RaisePropertyChanged(() => HasChanges);
        }

        public override void Refresh()
        {
            // The parameter's text becomes the baseline and the shown value, dropping any edit.
            _original = StringParameter.Value;
            RaisePropertyChanged(() => Original);
            Value = _original;
            RaisePropertyChanged(() => HasChanges);
        }

        public override void Undo()
        {
            Value = _original;
            RaisePropertyChanged(() => HasChanges);
        }

        private void OnRelatedParameterChanged(object sender, EventArgs e)
        {
            // The configuration changed the parameter itself (a downloaded mount point): the field
            // follows it, and it counts as a change to save. While the parameter keeps its
            // committed text, an edit stays.
            if (StringParameter.Value != _original)
            {
                Value = StringParameter.Value;
            }
        }
    }
}
