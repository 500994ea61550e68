/*
 * Edits one integer receiver configuration parameter, holding an uncommitted Value alongside the
 * last committed _originalValue. Increment and Decrement step Value by one and clamp it to the
 * parameter's MinValue and MaxValue. Each change re-raises HasChanges, IsValid and IsInvalid, and
 * on the UI thread tells the parent configuration and refreshes both commands' enabled state.
 * CommitChanges writes Value into the parameter, Undo restores the committed value, and Refresh
 * reloads it from the parameter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Configurations;
using Geode.Core.Services;
using Mvvm.Core.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace Geode.Core.ViewModel
{
    public class NumericParameterViewModel : ConfigurationParameterViewModel
    {
        private RelayCommand _decrementCommand;
        private RelayCommand _incrementCommand;
        private int _originalValue;
        private int _value;

        public NumericParameterViewModel(NumericConfigurationParameter item, ReceiverConfigurationViewModel parent,
            IAnalytics analytics) : base(item, parent)
        {
            NumericParameter = item;
            Analytics = analytics;
            // _value starts at the stored value, so HasChanges is false from construction.
            _value = _originalValue = NumericParameter.Value; // don't raise change event
        }

        protected IAnalytics Analytics { get; }

        public ICommand DecrementCommand
            => _decrementCommand ?? (_decrementCommand = new RelayCommand(Decrement, CanDecrement));

        /// <summary>
        /// Compares only with the committed value, so stepping away and back reads as unchanged.
        /// </summary>
        public override bool HasChanges => _originalValue != Value;

        public ICommand IncrementCommand
            => _incrementCommand ?? (_incrementCommand = new RelayCommand(Increment, CanIncrement));

        public bool IsInvalid => !IsValid;

        /// <summary>
        /// Both bounds are inclusive; a Value set directly rather than through the commands can
        /// still fall outside them.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (Value > NumericParameter.MaxValue)
                    return false;
                if (Value < NumericParameter.MinValue)
                    return false;
                return true;
            }
        }

        public NumericConfigurationParameter NumericParameter { get; }

        public string Units
        {
            get
            {
                // Units appear only when the parameter has metric units; imperial mode with no
                // imperial units also yields null.
                if (NumericParameter.MetricUnits == null)
                    return null;
                switch (Parent.Settings.CurrentUnits)
                {
                    case SELVEREN.Common.Core.Units.UnitSystem.Imperial:
                        return NumericParameter.ImperialUnits != null
                            ? NumericParameter.ImperialUnits.ToLongString()
                            : null;
                    case SELVEREN.Common.Core.Units.UnitSystem.Metric:
                        return NumericParameter.MetricUnits.ToLongString();
                    default:
                        // Any unit system other than Imperial and Metric throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int Value
        {
            get { return _value; }
            set
            {
                if (Set(ref _value, value, false, nameof(Value)))
                {
                    RaisePropertyChanged(() => HasChanges);
                    RaisePropertyChanged(() => IsValid);
                    RaisePropertyChanged(() => IsInvalid);
                    // These updates are queued through BeginInvokeOnUI rather than run inline in
                    // the setter.
                    Parent.Parent.App.BeginInvokeOnUI(delegate
                    {
                        Parent.NotifyHasChangesChanged();
                        _incrementCommand?.RaiseCanExecuteChanged();
                        _decrementCommand?.RaiseCanExecuteChanged();
                    });
                }
            }
        }

        private bool CanDecrement()
        {
            // Uses equality, so a Value already below MinValue still enables Decrement, whose
            // clamp then lifts it back to MinValue.
            if (Value == NumericParameter.MinValue)
                return false;
            return true;
        }

        private bool CanIncrement()
        {
            if (Value == NumericParameter.MaxValue)
                return false;
            return true;
        }

        public override void CommitChanges()
        {
            // An analytics event named from the configuration type and DisplayName is sent only
            // when Value differs from the committed value.
            if (_originalValue != Value)
                Analytics?.TrackEvent(Parent.Configuration.GetType().Name + ' ' + DisplayName,
                    new Dictionary<string, string> { { "Option", Value.ToString() } });
            // After the parameter is assigned, Value is reloaded from NumericParameter.Value, so
            // it ends equal to what the parameter reports.
            _originalValue = NumericParameter.Value = Value;
            RaisePropertyChanged(() => HasChanges);
            RaisePropertyChanged(() => IsValid);
            Value = NumericParameter.Value; // double checking!
        }

        private void Decrement()
        {
            // Example with MinValue 0 and MaxValue 10: Value 11 steps to 10 and stays, while Value
            // 0 steps to -1 and is clamped back to 0; each assignment raises its own
            // notifications.
            Value--;
            if (Value > NumericParameter.MaxValue)
                Value = NumericParameter.MaxValue;
            if (Value < NumericParameter.MinValue)
                Value = NumericParameter.MinValue;
        }

        private void Increment()
        {
            Value++;
            if (Value > NumericParameter.MaxValue)
                Value = NumericParameter.MaxValue;
            if (Value < NumericParameter.MinValue)
                Value = NumericParameter.MinValue;
        }

        public override void Refresh()
        {
            // The chained assignment sets _originalValue before Value, so HasChanges is already
            // false when the Value setter raises it.
            Value = _originalValue = NumericParameter.Value;
        }

        public override void Undo()
        {
            // The explicit raise covers the case where Value already equals the committed value
            // and Set raised nothing.
            Value = _originalValue;
            RaisePropertyChanged(() => HasChanges);
        }
    }
}
