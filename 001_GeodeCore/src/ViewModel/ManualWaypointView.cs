/*
 * Lets the user type a waypoint's latitude and longitude as text and returns the result through
 * the ManualWaypointMessage that opened the screen. Each show calls OnLoad, which stores the
 * message and fills both fields from any incoming PointToAdd using the configured position format.
 * Editing either field marks the view model changed and re-evaluates whether OK is allowed, which
 * needs both strings to parse. OK writes a new Point2D into the message only when a field was
 * edited, Cancel sets PointToAdd to null, and both then hide the message.
 */
using System.Globalization;
using System.Windows.Input;
using GARRINIX.Geometry;
using GARRINIX.Positioning;
using Geode.Core.Model;
using Geode.Core.Properties;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace Geode.Core.ViewModel
{
    public class ManualWaypointMessage : ScreenChangeMessage<ManualWaypointViewModel>
    {
        public ManualWaypointMessage() : base(WaypointInfoMessage.MapViewContext)
        { }

        /// <summary>
        /// Carries the point both ways: it is read on load to fill the fields and holds the result
        /// afterwards, with X as longitude and Y as latitude.
        /// </summary>
        public Point2D PointToAdd { get; set; }

        protected override void OnShow(Mvvm.Core.IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);
            // Runs on every show, including a reshow, so the fields are reloaded from PointToAdd
            // each time.
            ViewModel.OnLoad(this);
        }
    }

    public class ManualWaypointViewModel : ScreenViewModel<ManualWaypointMessage>
    {
        #region Variables

        private readonly AppSettings _appSettings;
        private RelayCommand _cancelCommand;
        private bool _hasChanges;
        private string _latitude;
        private string _longitude;
        private ManualWaypointMessage _message;
        private string _title;

        #endregion

        #region Constructors

        public ManualWaypointViewModel(AppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        #endregion

        #region Commands

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));

        #endregion

        #region Properties

        public string Latitude
        {
            get { return _latitude; }
            set
            {
                // Only a real change sets _hasChanges and calls RaiseCanSelectOkChanged.
                if (Set(ref _latitude, value, false, nameof(Latitude)))
                {
                    _hasChanges = true;
                    RaiseCanSelectOkChanged();
                }
            }
        }

        public string Longitude
        {
            get { return _longitude; }
            set
            {
                if (Set(ref _longitude, value, false, nameof(Longitude)))
                {
                    _hasChanges = true;
                    RaiseCanSelectOkChanged();
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value, false, nameof(Title)); }
        }

        #endregion

        #region Methods

        private void Cancel()
        {
            // Leaves the message with no point, unlike OK, which keeps or replaces it.
            _message.PointToAdd = null;
            Close();
        }

        protected override bool CanSelectOk()
        {
            if (!ParseLatLng())
                return false;
            return true;
        }

        private void Close()
        {
            _message?.Hide();
        }

        public override void OnLoad(ManualWaypointMessage message)
        {
            _message = message;
            Title = Resources.ManualWaypoint;
            // With no incoming point, the fields keep whatever text they already held.
            if (message.PointToAdd != null)
            {
                Latitude = GnssPosition.ToString(message.PointToAdd.Y, _appSettings.GnssSettings.PositionStringFormat,
                    CultureInfo.CurrentCulture, false);
                Longitude = GnssPosition.ToString(message.PointToAdd.X, _appSettings.GnssSettings.PositionStringFormat,
                    CultureInfo.CurrentCulture, true);
                // Filling the fields through their setters set _hasChanges, so it is reset here;
                // pressing OK without edits then leaves the incoming point untouched.
                _hasChanges = false;
            }
        }

        private bool ParseLatLng()
        {
            return ParseLatLng(out _, out _);
        }

        /// <summary>
        /// Latitude is tried with the configured format and then with the fixed fallback string.
        /// Longitude is tried first with whichever format just worked for latitude, then with the
        /// configured one. For example, if latitude parses only with the fallback, longitude is
        /// tried with the fallback and then the configured format. Returns false if either value
        /// fails, and a latitude failure assigns NaN to longitude so both out parameters are set.
        /// </summary>
        private bool ParseLatLng(out double latitude, out double longitude)
        {
            var fmt = _appSettings.GnssSettings.PositionStringFormat;
            if (!GnssPosition.TryParse(Latitude, fmt, out latitude, CultureInfo.CurrentCulture))
            {
                fmt = "DD.DDDDDDDD";
                if (!GnssPosition.TryParse(Latitude, fmt, out latitude, CultureInfo.CurrentCulture))
                {
                    longitude = double.NaN;
                    return false;
                }
            }
            if (!GnssPosition.TryParse(Longitude, fmt, out longitude, CultureInfo.CurrentCulture))
            {
                fmt = _appSettings.GnssSettings.PositionStringFormat;
                if (!GnssPosition.TryParse(Longitude, fmt, out longitude, CultureInfo.CurrentCulture))
                    return false;
            }
            return true;
        }

        protected override void SelectOk()
        {
            // Without edits, PointToAdd keeps the value the message arrived with.
            if (_hasChanges)
            {
                double lat, lng;
                ParseLatLng(out lat, out lng);
                // Longitude goes in as X and latitude as Y, matching how OnLoad reads the point.
                _message.PointToAdd = new Point2D(lng, lat);
            }
            Close();
        }

        #endregion
    }
}
