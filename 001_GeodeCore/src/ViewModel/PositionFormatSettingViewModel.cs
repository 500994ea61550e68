/*
 * Holds an editable copy of the position display format and the hemisphere flag, separate from
 * AppSettings until Save writes them back. HasChanges compares the copy with the stored settings,
 * and Undo reloads the copy from them. The three Is… booleans act as a radio group over
 * SelectedFormat: setting one to true selects its format, and setting false does nothing. Every
 * change re-raises the dependent flags so bindings stay consistent.
 */
using Geode.Core.Model;

namespace Geode.Core.ViewModel
{
    public class PositionFormatSettingViewModel : SettingViewModel
    {
        private readonly AppSettings _settings;
        private PositionFormat.PositionFormatEnum _selectedFormat;
        private bool _showHemisphere;

        public PositionFormatSettingViewModel(AppSettings settings)
        {
            _settings = settings;
            _showHemisphere = _settings.GnssSettings.ShowHemisphere;
            // Assigning through the property rather than the field raises the format and
            // HasChanges notifications.
            SelectedFormat = PositionFormat.FromString(_settings.GnssSettings.PositionStringFormat);
        }

        /// <summary>
        /// The stored format string is parsed on each read, so the comparison always reflects the
        /// current settings value.
        /// </summary>
        public override bool HasChanges
        {
            get
            {
                if (_showHemisphere != _settings.GnssSettings.ShowHemisphere)
                {
                    return true;
                }
                if (SelectedFormat != PositionFormat.FromString(_settings.GnssSettings.PositionStringFormat))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsDecimalDegrees
        {
            get { return SelectedFormat == PositionFormat.PositionFormatEnum.DecimalDegrees; }
            set
            {
                // Only true is acted on; false is ignored because clearing one option happens when
                // another is selected.
                if (value)
                {
                    UpdatePositionFormat(PositionFormat.PositionFormatEnum.DecimalDegrees);
                }
            }
        }

        public bool IsDegreesMinutes
        {
            get { return SelectedFormat == PositionFormat.PositionFormatEnum.DegreesMinutes; }
            set
            {
                if (value)
                {
                    UpdatePositionFormat(PositionFormat.PositionFormatEnum.DegreesMinutes);
                }
            }
        }

        public bool IsDegreesMinutesSeconds
        {
            get { return SelectedFormat == PositionFormat.PositionFormatEnum.DegreesMinutesSeconds; }
            set
            {
                if (value)
                {
                    UpdatePositionFormat(PositionFormat.PositionFormatEnum.DegreesMinutesSeconds);
                }
            }
        }

        public PositionFormat.PositionFormatEnum SelectedFormat
        {
            get { return _selectedFormat; }
            private set
            {
                if (Set(ref _selectedFormat, value))
                {
                    RaisePropertyChanged(() => IsDecimalDegrees);
                    RaisePropertyChanged(() => IsDegreesMinutes);
                    RaisePropertyChanged(() => IsDegreesMinutesSeconds);
                    RaisePropertyChanged(() => HasChanges);
                }
            }
        }

        public bool ShowHemisphere
        {
            get { return _showHemisphere; }
            set
            {
                if (Set(ref _showHemisphere, value))
                {
                    RaisePropertyChanged(() => HasChanges);
                }
            }
        }

        /// <summary>
        /// After the values are written, HasChanges is re-raised so bindings re-read it against the
        /// updated settings.
        /// </summary>
        public override void Save()
        {
            _settings.GnssSettings.ShowHemisphere = _showHemisphere;
            _settings.GnssSettings.PositionStringFormat = PositionFormat.ToPositionFormatString(SelectedFormat);
            RaisePropertyChanged(() => IsDecimalDegrees);
            RaisePropertyChanged(() => IsDegreesMinutes);
            RaisePropertyChanged(() => IsDegreesMinutesSeconds);
            RaisePropertyChanged(() => HasChanges);
        }

        public override void Undo()
        {
            // The field is set directly, so ShowHemisphere is raised explicitly at the end.
            _showHemisphere = _settings.GnssSettings.ShowHemisphere;
            SelectedFormat = PositionFormat.FromString(_settings.GnssSettings.PositionStringFormat);
            RaisePropertyChanged(() => IsDecimalDegrees);
            RaisePropertyChanged(() => IsDegreesMinutes);
            RaisePropertyChanged(() => IsDegreesMinutesSeconds);
            RaisePropertyChanged(() => HasChanges);
            RaisePropertyChanged(() => ShowHemisphere);
        }

        private void UpdatePositionFormat(PositionFormat.PositionFormatEnum value)
        {
            SelectedFormat = value;
        }
    }
}
