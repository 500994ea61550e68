/*
 * Wraps a checkbox configuration parameter for editing. IsChecked holds the edited value, and
 * _original holds the value from the last commit or refresh. HasChanges compares the two unless
 * the parameter supplies an override. Every real change to IsChecked notifies the owning receiver
 * configuration, so change flags move upward. CommitChanges writes the value into the parameter,
 * Refresh reloads it from the parameter, and Undo restores _original.
 */
using GalaSoft.MvvmLight;
using Geode.Core.Services;
using GARRINIX.Devices.Configurations;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Geode.Core.ViewModel
{
    public class CheckBoxParameterViewModel : ConfigurationParameterViewModel
    {
        private readonly CheckboxConfigurationParameter _checkboxParameter;
        private bool _isChecked;
        /// <summary>
        /// This is the baseline for HasChanges; it is taken from the parameter at construction,
        /// commit and refresh.
        /// </summary>
        private bool _original;

        public CheckBoxParameterViewModel(CheckboxConfigurationParameter item, ReceiverConfigurationViewModel parent, IAnalytics analytics) : base(item, parent)
        {
            _checkboxParameter = item;
            Analytics = analytics;
            IsChecked = _original = item.IsChecked;
        }

        protected IAnalytics Analytics { get; }
        public string CheckedText
        {
            get { return _checkboxParameter.CheckedText; }
        }

        public override bool HasChanges
        {
            get
            {
                var hasChangesOverride = _checkboxParameter.HasChangesOverride;
                // A non-null override wins outright; otherwise, for example, original false and
                // IsChecked true gives true.
                return hasChangesOverride ?? _original != IsChecked;
            }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (Set(ref _isChecked, value, nameof(IsChecked)))
                {
                    RaisePropertyChanged(() => HasChanges);
                    Parent.NotifyHasChangesChanged();
                    var hasChangesOverride = _checkboxParameter.HasChangesOverride;
                    // When the override is explicitly false, the value goes into the parameter at
                    // once instead of waiting for CommitChanges.
                    if (hasChangesOverride != null && hasChangesOverride == false) _checkboxParameter.IsChecked = value;
                }
            }
        }

        public override bool IsValid => true;

        public string UncheckedText
        {
            get { return _checkboxParameter.UncheckedText; }
        }

        public override void CommitChanges()
        {
            var value = IsChecked;
            // Analytics fire only when the value really differs from the parameter, and the chosen
            // option is named by its checked or unchecked text.
            if (_checkboxParameter.IsChecked != value)
            {
                var option = value ? CheckedText : UncheckedText;
                Analytics?.TrackEvent($"{Parent.Configuration.GetType().Name} {DisplayName}", new Dictionary<string, string>
                {
                    {"Option", option}
                });
            }

            _original = _checkboxParameter.IsChecked = value;
            RaisePropertyChanged(() => HasChanges);
        }

        public override void Refresh()
        {
            // The chained assignment sets _original first, so the HasChanges notice raised inside
            // the IsChecked setter already compares against the new baseline.
            IsChecked = _original = _checkboxParameter.IsChecked;
            RaisePropertyChanged(() => HasChanges);
        }

        public override void Undo()
        {
            IsChecked = _original;
            RaisePropertyChanged(() => HasChanges);
        }

    }
}
