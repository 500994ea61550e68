/*
 * Wraps one map geometry for display and builds its info panel. The panel shows name, time since
 * capture, distance and bearing from the map's current location. Point and waypoint geometries
 * also get a position line, elevation, a colour-graded horizontal error and a "from here to"
 * submenu listing other screen geometries. The parent MapViewModel supplies the current location,
 * unit system, settings, distance formatting and storage, and owns the collection of screen
 * geometries. The parent is expected to call Invalidate to refresh the time, distance and bearing
 * texts, and OnGeometryAdded and OnGeometryRemoved to keep submenus in step.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using SELVEREN.Common.Core.Units;
using SELVEREN.Common.Logging;
using SELVEREN.Common.Units;
using GARRINIX.Geometry;
using GARRINIX.Positioning;
using GARRINIX.Units;
using Mvvm.Core;
using Newtonsoft.Json;

namespace Geode.Core.ViewModel
{
    public class ScreenGeometryViewModel : GalaSoft.MvvmLight.ViewModelBase, IGeometry
    {
        /// <summary>
        /// Order is display order: name, time, distance and bearing first. Point geometries then
        /// append their extra items, and the submenu is appended lazily after those.
        /// </summary>
        readonly ObservableCollection<InfoItem> _infoItems;
        /// <summary>
        /// Fallback timestamp, used only when the geometry is not a GnssPosition carrying its own
        /// timestamp.
        /// </summary>
        readonly DateTime _timeStamp;
        bool _isSelected;
        string _name;
        /// <summary>
        /// Stays null until the first other geometry is registered, and is then created once and
        /// reused.
        /// </summary>
        InfoItem _subMenu;
        string _toPointName;

        public ScreenGeometryViewModel(int number, MapViewModel mapViewModel, IGeometry geometry, string timeStamp = "")
        {
            Number = number;
            Parent = mapViewModel;
            Geometry = geometry;

            if (Geometry is GnssPosition gnssPositionGeometry)
            {
                GeoidalOffset = gnssPositionGeometry.GeoidalAltitude;
            }

            // Three invariant-culture formats are tried in order. Two are 12-hour with AM/PM,
            // separated by slashes or dashes, and are left as parsed with no time-zone adjustment.
            // The third is 24-hour with two fractional-second digits and is read as UTC. Anything
            // else, including the default empty string, falls back to the current UTC time.
            if (DateTime.TryParseExact(timeStamp, "M/d/yyyy h:m:s tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out var stampDate))
            {
                _timeStamp = stampDate;
            }
            else if (DateTime.TryParseExact(timeStamp, "M-d-yyyy h:m:s tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out var stampDate2))
            {
                _timeStamp = stampDate2;
            }
            else if (DateTime.TryParseExact(timeStamp, "yyyy-M-d HH:m:s.ff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var stampDate3))
            {
                _timeStamp = stampDate3;
            }
            else
            {
                _timeStamp = DateTime.UtcNow;
            }

            Actions = new ObservableCollection<MenuItem> {
                new MenuItem(Remove, "Remove", Properties.Resources.Remove, GeodeIcon.Trash)
            };

            _infoItems = new ObservableCollection<InfoItem>
            {
                new InfoItem(() => Name, this)
                {
                    FontSize = 18,
                    IsBold = true
                },
                new InfoItem(() => TimeAgo, this)
                {
                    FontSize = 16,
                    Color = "#483D8B"
                },
                new InfoItem(() => DistanceAway, this)
                {
                    FontSize = 36
                },
                new InfoItem(() => Bearing, this)
                {
                    FontSize = 32
                }
            };

            // Only point types get the extra items, because Position and the distance and bearing
            // properties cast Geometry to Point2D.
            if (GeometryType == GeometryType.Point || GeometryType == GeometryType.Waypoint)
            {
                AddPointGeometryListItems();
            }
        }

        public ObservableCollection<MenuItem> Actions { get; }

        /// <summary>
        /// N0 rounds to whole degrees, so a bearing of 123.6 shows as "124" followed by the degree
        /// symbol. Returns null without a current location and throws for non-point geometry.
        /// </summary>
        public string Bearing
        {
            get
            {
                var currentLocation = Parent.CurrentLocation;
                if (currentLocation != null)
                {
                    switch (GeometryType)
                    {
                        case GeometryType.Point:
                        case GeometryType.Waypoint:
                            return string.Format("{0:N0}{1}", BearingValue, Unit.Degrees.ShortDisplay);
                        default:
                            throw new NotImplementedException();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Bearing is measured from the current location to the point, which is the reverse of the
        /// argument order used in Distance. Returns 0 when there is no current location.
        /// </summary>
        public float BearingValue
        {
            get
            {
                var currentLocation = Parent.CurrentLocation;
                if (currentLocation != null)
                {
                    switch (GeometryType)
                    {
                        case GeometryType.Point:
                        case GeometryType.Waypoint:
                            var point = (Point2D)Geometry;

                            return Convert.ToSingle(GreatCircle.GetBearing(currentLocation, point));

                        default:
                            throw new NotImplementedException();
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the default GeoDistance without a current location. Non-point geometry throws
        /// ArgumentOutOfRangeException here, whereas the other properties throw
        /// NotImplementedException.
        /// </summary>
        public GeoDistance Distance
        {
            get
            {
                var currentLocation = Parent.CurrentLocation;
                if (currentLocation != null)
                {
                    switch (GeometryType)
                    {
                        case GeometryType.Point:
                        case GeometryType.Waypoint:
                            var point = (Point2D)Geometry;

                            return GreatCircle.GetDistance(point, currentLocation);
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                return default(GeoDistance);
            }
        }

        /// <summary>
        /// Distance text formatting, including units, is delegated to the parent map view model.
        /// </summary>
        public string DistanceAway
        {
            get
            {
                var currentLocation = Parent.CurrentLocation;
                if (currentLocation != null)
                {
                    switch (GeometryType)
                    {
                        case GeometryType.Point:
                        case GeometryType.Waypoint:
                            var point = (Point2D)Geometry;
                            return Parent.GetDistanceAway(point, currentLocation);
                        default:
                            throw new NotImplementedException();
                    }
                }
                return null;
            }
        }

        public double? GeoidalOffset { get; set; }


        public IGeometry Geometry { get; }

        public GeometryType GeometryType => Geometry.GeometryType;

        public System.Collections.Generic.IEnumerable<InfoItem> InfoItems => _infoItems;

        /// <summary>
        /// Notifies only on an actual change.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected)
                    return;

                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. Its only effect here is gating
        /// Invalidate.
        /// </summary>
        public bool IsVisible { get; set; }

        public string Name
        {
            // With no explicit name, the default is a type label plus Number, for example the
            // Waypoint resource followed by "3". Any geometry type not listed throws when the name
            // is read.
            get => _name ?? $"{(GeometryType == GeometryType.Waypoint || GeometryType == GeometryType.Point ? Properties.Resources.Waypoint : GeometryType == GeometryType.Track || GeometryType == GeometryType.GeodesicTrace ? Properties.Resources.Track : GeometryType == GeometryType.GeodesicPolygon || GeometryType == GeometryType.GeodesicPolygon3D ? Properties.Resources.Polygon : throw new ArgumentOutOfRangeException())} {Number}";
            set => Set(ref _name, value);
        }

        public int Number { get; }

        [JsonIgnore]
        public MapViewModel Parent { get; }

        /// <summary>
        /// Uses the GNSS settings' coordinate formatting, which returns a latitude/longitude pair.
        /// A point type whose geometry is not a Point2D yields null.
        /// </summary>
        public string Position
        {
            get
            {
                switch (GeometryType)
                {
                    case GeometryType.Point:
                    case GeometryType.Waypoint:
                        if (Geometry is Point2D point)
                        {
                            var formatted = Parent.Settings.GnssSettings.GetFormattedPosition(point);

                            return string.Format(Properties.Resources.LatitudeLongitudeFormat, formatted.Item1, formatted.Item2);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                return null;
            }
        }

        /// <summary>
        /// Example: 50 hours gives TotalDays 2.08, shown as "2 days ago". 30 hours gives
        /// "yesterday". 90 minutes has TotalHours 1.5, which is not over 2, so the minutes format
        /// receives 90. A timestamp in the future gives a negative span and shows JustNow.
        /// </summary>
        public string TimeAgo
        {
            get
            {
                var timeSpan = DateTime.UtcNow - TimeStamp;

                if (timeSpan.TotalHours > 48)
                {
                    return $"{timeSpan.TotalDays:N0} days ago";
                }

                if (timeSpan.TotalHours > 24)
                    return "yesterday";

                if (timeSpan.TotalHours > 2)
                    return string.Format(Properties.Resources.HoursAgoFormat, timeSpan.TotalHours);

                if (timeSpan.TotalMinutes > 2)
                    return string.Format(Properties.Resources.MinAgoFormat, timeSpan.TotalMinutes);

                if (timeSpan.TotalMinutes > 1)
                    return Properties.Resources.OneMinuteAgo;

                if (timeSpan.TotalSeconds > 2)
                    return string.Format(Properties.Resources.SecAgoFormat, timeSpan.TotalSeconds);

                return Properties.Resources.JustNow;
            }
        }

        /// <summary>
        /// A GnssPosition with its own timestamp takes precedence over the value parsed in the
        /// constructor.
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                if (Geometry is GnssPosition gnssPositionGeometry)
                {
                    if (gnssPositionGeometry.TimeStamp.HasValue)
                        return gnssPositionGeometry.TimeStamp.Value;
                }
                return _timeStamp;
            }
        }

        public string ToPointName
        {
            get => _toPointName;
            set => Set(ref _toPointName, value);
        }

        /// <summary>
        /// The elevation and error texts are computed once here from Parent.Units and are not
        /// refreshed if the unit system changes later. Any unit system other than Imperial or
        /// Metric throws.
        /// </summary>
        void AddPointGeometryListItems()
        {
            _infoItems.Add(new InfoItem(true));
            _infoItems.Add(new InfoItem(() => Position, this) { FontSize = 16 });

            // Elevation and error are shown only for a GnssPosition whose Accuracy is present.
            if (Geometry is GnssPosition position && position.Accuracy != null)
            {
                string elevationText;
                switch (Parent.Units)
                {
                    case UnitSystem.Imperial:
                        {
                            var converted = new UnitValue(position.SeaLevelAltitude, Unit.Meter).ConvertTo(Unit.Feet);

                            elevationText = $"{converted.ToDouble():N0} {Unit.Feet.ToShortString()}";
                            break;
                        }
                    case UnitSystem.Metric:
                        {
                            elevationText = $"{position.SeaLevelAltitude:N0} {Unit.Meter.ToShortString()}";
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                _infoItems.Add(new InfoItem(elevationText) { FontSize = 16 });


                if (position.Accuracy.EstimatedHorizontalPositionError.HasValue)
                {
                    var error = position.Accuracy.EstimatedHorizontalPositionError.Value;

                    string errorText, errorUnits;
                    switch (Parent.Units)
                    {
                        case UnitSystem.Imperial:
                            {
                                var converted = new UnitValue(error, Unit.Meter).ConvertTo(Unit.Feet);

                                // "0.#" keeps at most one decimal, so 1.26 becomes "1.3" and 2.0
                                // becomes "2".
                                errorText = converted.ToDouble().ToString("0.#");
                                errorUnits = Unit.Feet.ToShortString();
                                break;
                            }
                        case UnitSystem.Metric:
                            errorText = error.ToString("0.#");
                            errorUnits = Unit.Meter.ToShortString();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    var errorInfoItem = new InfoItem(string.Format(Properties.Resources.EstimatedHorizontalErrorFormat, errorText, errorUnits)) { FontSize = 16 };

                    // The thresholds apply to the error in meters before any conversion, so feet
                    // display does not shift the tiers. For example, 0.25 takes the first, bold
                    // tier; 1.5 takes the third; 3 or more takes the last.
                    if (error < 0.3)
                    {
                        errorInfoItem.Color = "#2196F3";
                        errorInfoItem.IsBold = true;
                    }
                    else if (error < 1d)
                        errorInfoItem.Color = "#4CAF50";
                    else if (error < 2d)
                        errorInfoItem.Color = "#FFC107";
                    else if (error < 3d)
                        errorInfoItem.Color = "#FFAC00";
                    else
                        errorInfoItem.Color = "#FF0000";

                    _infoItems.Add(errorInfoItem);
                }
            }

            // Every other existing screen geometry, of whatever type, is registered in this item's
            // submenu. Skipping this instance keeps a geometry from listing itself.
            foreach (var waypoint in Parent.ScreenGeometry)
            {
                if (waypoint != this)
                    OnGeometryAdded(waypoint);
            }
        }

        /// <summary>
        /// Only visible items notify, so hidden items do no rebinding work on each refresh.
        /// </summary>
        public void Invalidate()
        {
            if (IsVisible)
            {
                RaisePropertyChanged(nameof(TimeAgo));
                RaisePropertyChanged(nameof(DistanceAway));
                RaisePropertyChanged(nameof(Bearing));
                RaisePropertyChanged(nameof(BearingValue));
            }
        }

        /// <summary>
        /// Adds an entry that, when chosen, records the target's name in ToPointName and shows a
        /// WaypointInfoMessage from this geometry to the target. The entry captures the target's
        /// name at the time it is added.
        /// </summary>
        public void OnGeometryAdded(ScreenGeometryViewModel newWaypoint)
        {
            if (GeometryType != GeometryType.Point && GeometryType != GeometryType.Waypoint)
                return;

            if (_subMenu == null)
            {
                _infoItems.Add(new InfoItem(true));

                _subMenu = new InfoItem(Properties.Resources.FromHereTo_) { FontSize = 20, Actions = new ObservableCollection<IMenuItem>() };
                _infoItems.Add(_subMenu);
            }

            _subMenu.Actions.Add(new MenuItem(item =>
            {
                ToPointName = newWaypoint.Name;

                var message = new WaypointInfoMessage(this, newWaypoint);
                message.Show();
            }, newWaypoint.Name, newWaypoint.Name, GeodeIcon.Placemark));
        }

        /// <summary>
        /// Matches each entry's Key against the geometry's current Name and removes only the first
        /// match.
        /// </summary>
        public void OnGeometryRemoved(ScreenGeometryViewModel geometry)
        {
            if (_subMenu == null)
                return;

            IMenuItem itemToRemove = null;
            foreach (var item in _subMenu.Actions)
            {
                if (item.Key == geometry.Name)
                {
                    itemToRemove = item;
                    break;
                }
            }

            if (itemToRemove != null)
            {
                _subMenu.Actions.Remove(itemToRemove);
            }
        }

        /// <summary>
        /// Sender and arguments are ignored; the parent is asked to persist its screen geometry
        /// with a null argument.
        /// </summary>
        public void OnScreenGeometryNameChanged(object sender, EventArgs e)
        {
            Parent.StoreScreenGeometry(null);
        }

        public void OnSelected()
        {
            var message = new EditGeometryMessage(this);
            message.Show();
        }

        /// <summary>
        /// The geometry is removed from the parent's map state before it leaves the ScreenGeometry
        /// collection.
        /// </summary>
        void Remove(MenuItem obj)
        {
            Parent.RemoveGeometry(this);
            Parent.ScreenGeometry.Remove(this);
        }

        public EventHandler<PropertyChangedEventArgs> GeometryChanged;

        /// <summary>
        /// Both serializers delegate to the wrapped geometry.
        /// </summary>
        public byte[] ToWkb()
        {
            return Geometry.ToWkb();
        }

        public string ToWKt()
        {
            return Geometry.ToWKt();
        }
    }
}
