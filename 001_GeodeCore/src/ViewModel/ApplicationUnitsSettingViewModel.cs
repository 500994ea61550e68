/*
 * Edits the app's unit system as a pending value that reaches AppSettings only on Save, and
 * exposes it as two complementary booleans. HasChanges compares the pending value with
 * AppSettings.CurrentUnits.
 */
using Geode.Core.Model;
using SELVEREN.Common.Core.Units;

namespace Geode.Core.ViewModel
{
    public class ApplicationUnitsSettingViewModel : SettingViewModel
    {
        private UnitSystem _value;

        private readonly AppSettings _appSettings;
        public ApplicationUnitsSettingViewModel(AppSettings appSettings)
        {
            _appSettings = appSettings;
            _value = _appSettings.CurrentUnits;
        }

        public override bool HasChanges => _value != _appSettings.CurrentUnits;

        public bool IsImperial
        {
            get { return _value == UnitSystem.Imperial; }
            set
            {
                // Setting IsImperial to false selects Metric, and IsMetric works the same way in
                // reverse. Both flags and HasChanges are re-announced, since all three derive from
                // _value.
                _value = value ? UnitSystem.Imperial : UnitSystem.Metric;
                RaisePropertyChanged(nameof(IsImperial));
                RaisePropertyChanged(() => IsMetric);
                RaisePropertyChanged(() => HasChanges);
            }
        }

        public bool IsMetric
        {
            get { return _value == UnitSystem.Metric; }
            set
            {
                _value = value ? UnitSystem.Metric : UnitSystem.Imperial;
                RaisePropertyChanged(nameof(IsMetric));
                RaisePropertyChanged(() => IsImperial);
                RaisePropertyChanged(() => HasChanges);
            }
        }

        public override void Save()
        {
            // After the value is written through, HasChanges turns false because the pending and
            // stored values now match.
            _appSettings.CurrentUnits = _value;
            RaisePropertyChanged(() => HasChanges);
            RaisePropertyChanged(() => IsImperial);
            RaisePropertyChanged(() => IsMetric);
        }

        public override void Undo()
        {
            // Discards the pending choice by reloading the stored unit system.
            _value = _appSettings.CurrentUnits;
            RaisePropertyChanged(() => IsImperial);
            RaisePropertyChanged(() => IsMetric);
            RaisePropertyChanged(() => HasChanges);
        }
    }
}
