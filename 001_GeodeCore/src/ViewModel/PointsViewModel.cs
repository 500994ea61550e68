/*
 * Keeps the on-screen list of captured waypoints in step with a JSON file store. Points come from
 * the GNSS receiver's current position or from a manual-entry dialog, and they can be removed
 * singly or all at once, or reordered. Load must run first, because it creates ScreenGeometry and
 * seeds the running _number from the stored points. After that, every add, remove and sort changes
 * both ScreenGeometry and _waypointFileStore.GeometryData and then saves the store. Position
 * updates from the base class set CurrentLocation, which recomputes the distance text to the last
 * marked waypoint; InvalidateCommands then refreshes item view models and command availability on
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Geode.Core.Model;
using Geode.Core.Properties;
using Geode.Core.Services;
using GalaSoft.MvvmLight.Command;
using SELVEREN.Common.Core;
using SELVEREN.Common.Core.Units;
using SELVEREN.Common.Logging;
using SELVEREN.Common.Units;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Geometry;
using GARRINIX.Positioning;
using GARRINIX.Units;
using Mvvm.Core;
using Mvvm.Core.Notification;

namespace Geode.Core.ViewModel
{
    public class PointsViewModel : PositionMonitoringViewModel
    {
        private const double DefaultMapCenterLat = 41.7631775;
        private const double DefaultMapCenterLng = -111.8620239;
        private readonly ILocations _locations;
        private readonly ILogger _logger;
        /// <summary>
        /// Latest receiver position. It is compared against _lastWaypoint to produce
        /// DistanceFromLastWaypoint.
        /// </summary>
        private Point2D _currentLocation;
        private SortType _currentSort;
        private string _distanceFromLastWaypoint;
        private RelayCommand _exportGeometryCommand;
        private bool _isExportWaypointsVisible;
        private bool _isManualWaypointVisible;
        /// <summary>
        /// Position of the most recent receiver-marked waypoint. MarkWaypoint sets it and RemoveAll
        /// clears it; manual waypoints do not change it.
        /// </summary>
        private GnssPosition _lastWaypoint;
        private RelayCommand<GnssPosition> _markCustomWaypointCommand;
        private RelayCommand _markWaypointCommand;
        /// <summary>
        /// Running counter that gives each added waypoint its Number. RemoveGeometry matches stored
        /// entries by that Number, so the value must keep growing for as long as the list is not
        /// cleared.
        /// </summary>
        private int _number = 0;
        private RelayCommand _openFilesPageCommand;
        private RelayCommand _removeAllGeometryCommand;
        private RelayCommand _sortCommand;
        private RelayCommand _toggleSortCommand;

        public PointsViewModel(IGnssReceiverHost receiverHost, AppSettings settings, ILocations locations, ILogger logger, IAnalytics analytics)
            : base(receiverHost, null)
        {
            Settings = settings;
            _logger = logger;
            Analytics = analytics;
            Settings.UnitsChanged += OnUnitChange;

            _locations = locations;
            // The path lambda ignores its format argument and always returns the local app-data
            // folder, so the waypoint file lives there whatever format is asked for.
            _waypointFileStore =
                new GeometryFileStoreJson(
                    new ExportWaypointPathManager(ExportWaypointsFormat.Json, "GeodeWaypoints", f => _locations.LocalAppDataFolder));
            _waypointFileStore.OnSaveComplete += WhenPersistWaypointsSaveCompletes;
        }

        /// <summary>
        /// Owns the serialized copy of the waypoints. Its GeometryData list is edited alongside
        /// ScreenGeometry and written out by Save.
        /// </summary>
        private GeometryFileStoreBase _waypointFileStore { get; }
        public IAnalytics Analytics { get; }

        public Point2D CurrentLocation
        {
            get { return _currentLocation; }
            set
            {
                // The distance is recomputed only when Set reports a real change. If either point
                // is null, the text is cleared rather than left stale.
                if (Set(ref _currentLocation, value))
                {
                    var lastWaypoint = _lastWaypoint;
                    if (value != null && lastWaypoint != null)
                    {
                        DistanceFromLastWaypoint = GetDistanceAway(value, lastWaypoint);
                    }
                    else
                    {
                        DistanceFromLastWaypoint = null;
                    }
                }
            }
        }

        public SortType CurrentSort
        {
            get { return _currentSort; }
            set { Set(ref _currentSort, value); }
        }

        public string DistanceFromLastWaypoint
        {
            get { return _distanceFromLastWaypoint; }
            set { Set(ref _distanceFromLastWaypoint, value); }
        }

        public ICommand ExportGeometryCommand
        {
            get { return _exportGeometryCommand ?? (_exportGeometryCommand = new RelayCommand(ExportWaypoints, CanExportGeometry)); }
        }
        
        public RelayCommand<GnssPosition> MarkCustomWaypointCommand
        {
            get { return _markCustomWaypointCommand ?? (_markCustomWaypointCommand = new RelayCommand<GnssPosition>(MarkWaypoint, CanMarkWaypoint)); }
        }

        public ICommand MarkWaypointCommand
        {
            get { return _markWaypointCommand ?? (_markWaypointCommand = new RelayCommand(MarkWaypoint, CanMarkWaypoint)); }
        }

        public RelayCommand OpenFilesPageCommand
        {
            get { return _openFilesPageCommand ?? (_openFilesPageCommand = new RelayCommand(OpenFilesPage)); }
        }

        public ICommand RemoveAllGeometryCommand
        {
            get { return _removeAllGeometryCommand ?? (_removeAllGeometryCommand = new RelayCommand(PromptToRemoveAll, CanRemoveAll)); }
        }

        public ObservableCollection<ScreenGeometryViewModel> ScreenGeometry { get; private set; }

        public AppSettings Settings { get; }

        public RelayCommand SortCommand
        {
            // Re-applies the current order without changing it, for example after names or
            // distances have changed.
            get { return _sortCommand ?? (_sortCommand = new RelayCommand(() => Sort(CurrentSort))); }
        }

        public RelayCommand ToggleSortCommand
        {
            get { return _toggleSortCommand ?? (_toggleSortCommand = new RelayCommand(ToggleSort)); }
        }

        public UnitSystem Units
        {
            get { return Settings.CurrentUnits; }
        }

        public enum SortType
        {
            Newest,
            Oldest,
            AtoZ,
            ZtoA,
            Proximity
        }

        /// <summary>
        /// Opens the manual-waypoint dialog, optionally pre-filled with a location. A second
        /// request while the dialog is open is logged and dropped; the flag is cleared in
        /// WhenManualWaypointMessageHides.
        /// </summary>
        public void AddManualWaypoint(Point2D location = null)
        {
            if (_isManualWaypointVisible)
            {
                _logger.WarnFormatted("Manual waypoint screen was visible when {0} was requested", location);
                return;
            }

            _isManualWaypointVisible = true;
            ManualWaypointMessage message = new ManualWaypointMessage
                                            {
                                                PointToAdd = location
                                            };
            message.Show();
            message.Hidden += WhenManualWaypointMessageHides;
        }

        /// <summary>
        /// Numbers the new point, lets each existing item react to it, and puts it at the top of
        /// the list. It then persists the point and records the new total count for analytics.
        /// </summary>
        private void AddPointToScreenGeometry(IGeometry point, string timeStamp = "")
        {
            // Pre-increment means numbering starts at 1 after Load on an empty store or after
            // RemoveAll.
            _number++;
            ScreenGeometryViewModel screenPointViewModel = new ScreenGeometryViewModel(_number, this, point, timeStamp);
            foreach (var vm in ScreenGeometry)
            {
                vm.OnGeometryAdded(screenPointViewModel);
            }
            // Inserting at index 0 already matches Newest order. The stored list, by contrast,
            // gets the new entry at its end through StoreScreenGeometry.
            ScreenGeometry.Insert(0, screenPointViewModel);
            StoreScreenGeometry(screenPointViewModel);
            Analytics.TrackEvent("Waypoint Captured", new Dictionary<string, string>
                                                      {
                                                          { "TotalWaypointCount", ScreenGeometry.Count.ToString() }
                                                      });
            // Only the name and Oldest orders are re-applied after an add. For Newest the insert
            // position already fits, and Proximity is left as it is.
            if (CurrentSort != SortType.Newest && CurrentSort != SortType.Proximity)
            {
                Sort(CurrentSort);
            }
        }

        private bool CanExportGeometry()
        {
            if (ScreenGeometry.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Marking requires a receiver that exists, is enabled and currently reports a non-null
        /// position.
        /// </summary>
        private bool CanMarkWaypoint()
        {
            if (Receiver == null)
            {
                return false;
            }

            if (!Receiver.IsEnabled)
            {
                return false;
            }

            return CanMarkWaypoint(Receiver.Position);
        }

        private bool CanMarkWaypoint(GnssPosition pos)
        {
            return pos != null;
        }

        private bool CanRemoveAll()
        {
            if (ScreenGeometry.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Shows the dialog for exporting the waypoints.
        /// </summary>
        public void ExportWaypoints()
        {
            if (_isExportWaypointsVisible)
            {
                _logger.WarnFormatted("Export Waypoints dialog was already visible");
                return;
            }

            _isExportWaypointsVisible = true;
            ExportWaypointsMessage message =
                new ExportWaypointsMessage("Export Waypoints",
                                           new ExportWaypointsModel(Analytics)
                                           {
                                               GeometryData = ScreenGeometry.Select(g => g.ToSeriazableGeometry()).ToList(),
                                               GetPath = (fmt) => _locations.ExportFilesFolder,
                                               OnExportWaypointsComplete = WhenExportWaypointsCompletes
                                           });
            message.Hidden += WhenExportWaypointsMessageHides;
            message.Show();
        }

        /// <summary>
        /// Formats the great-circle distance between two points in the current unit system with one
        /// decimal (N1, culture group separators). The larger unit is used only above 1. For
        /// example, 1.5 km gives "1.5" plus the kilometre label, while 0.8 km falls through to
        /// metres and shows "800.0" plus the metre label. Any unit system other than English or
        /// Metric throws.
        /// </summary>
        public string GetDistanceAway(Point2D point1, Point2D point2)
        {
            GeoDistance distance = GreatCircle.GetDistance(point1, point2);

            switch (Settings.CurrentUnits)
            {
                case UnitSystem.English:
                    if (distance.Miles > 1)
                    {
                        return $"{distance.Miles:N1} {Unit.Mile.ShortDisplay}";
                    }

                    return $"{distance.Feet:N1} {Unit.Feet.ToShortString()}";
                case UnitSystem.Metric:
                    if (distance.Kilometers > 1)
                    {
                        return $"{distance.Kilometers:N1} {Unit.Kilometer.ShortDisplay}";
                    }

                    return $"{distance.Meters:N1} {Unit.Meter.ToShortString()}";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Marshals to the UI thread, re-raises FixQuality, and lets every item view model refresh.
        /// It then asks the mark, remove-all and export commands to re-query their CanExecute.
        /// </summary>
        public void InvalidateCommands()
        {
            System.Mvvm.Current.BeginInvokeOnUI(() =>
                                          {
                                              RaisePropertyChanged(nameof(FixQuality));
                                              // The lock on the collection instance serializes
                                              // this loop with any other code that locks
                                              // ScreenGeometry.
                                              lock (ScreenGeometry)
                                              {
                                                  foreach (ScreenGeometryViewModel screenGeometryViewModel in ScreenGeometry)
                                                  {
                                                      screenGeometryViewModel.Invalidate();
                                                  }
                                              }
                                              _markWaypointCommand?.RaiseCanExecuteChanged();
                                              _removeAllGeometryCommand?.RaiseCanExecuteChanged();
                                              _exportGeometryCommand?.RaiseCanExecuteChanged();
                                          });
        }

        /// <summary>
        /// Must run before any other use of ScreenGeometry, because the collection is created here
        /// and replaces any earlier instance, so bindings to the old one are not updated.
        /// </summary>
        public void Load()
        {
            ScreenGeometry = new ObservableCollection<ScreenGeometryViewModel>();
            List<ScreenGeometryViewModel> waypoints = GeometrySerializationExtensions.LoadScreenGeometry(_waypointFileStore, this);
            ScreenGeometry.AddRange(waypoints);
            if (ScreenGeometry.Any())
            {
                // Taking the larger of the count and the highest stored Number keeps new Numbers
                // unique. For example, loaded Numbers 2, 5 and 7 give _number 7, so the next
                // waypoint gets 8.
                _number = Math.Max(ScreenGeometry.Count, ScreenGeometry.Max(s => s.Number));
            }
        }

        private void MarkWaypoint()
        {
            MarkWaypoint(Receiver.Position);
        }

        /// <summary>
        /// Records the position as the last waypoint, adds it with a timestamp of the form M/d/yyyy
        /// h:m:s tt, and refreshes commands.
        /// </summary>
        private void MarkWaypoint(GnssPosition pos)
        {
            _lastWaypoint = pos;
            _logger.InfoFormatted("Waypoint captured: {0}", _lastWaypoint);
            string timeStamp = _lastWaypoint.TimeStamp?.ToString("M/d/yyyy h:m:s tt");
            if (_lastWaypoint != null)
            {
                AddPointToScreenGeometry(_lastWaypoint, timeStamp);
            }
            InvalidateCommands();
         }

        /// <summary>
        /// Settings raise UnitsChanged; re-raising Units lets bindings pick up the new system.
        /// </summary>
        private void OnUnitChange(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Units);
        }

        /// <summary>
        /// Opens the captured-data page. The file name stays empty unless the receiver is a
        /// HemisphereReceiver that is currently capturing to a named file.
        /// </summary>
        private void OpenFilesPage()
        {
            HemisphereReceiver receiver = Receiver as HemisphereReceiver;
            string filename = string.Empty;
            if (receiver != null)
            {
                if (receiver.CaptureDataStream?.CapturingFileName != null)
                {
                    filename = receiver.CaptureDataStream.CapturingFileName;
                }
            }

            CapturedInputDataMessage message = new CapturedInputDataMessage(_locations,filename);
            message.Show();
        }

        /// <summary>
        /// Clearing is not done directly; RemoveAll runs only if the user picks Yes in the warning
        /// notification.
        /// </summary>
        private void PromptToRemoveAll()
        {
            UserNotification.Send(Resources.ClearAllWaypointsConfirmationMessage, Resources.ClearAllWaypoints,
                                  NotificationSeverity.Warning, NotificationPriority.High,
                                  UserNotificationAction.ForAction(RemoveAll, Resources.Yes),
                                  UserNotificationAction.NoOp(Resources.No));
        }

        /// <summary>
        /// Empties both the screen list and the stored list, saves, and resets the last waypoint,
        /// distance text and counter. Numbering therefore restarts at 1.
        /// </summary>
        private void RemoveAll()
        {
            int startCount = ScreenGeometry.Count;
            ScreenGeometry.Clear();
            _waypointFileStore.GeometryData.Clear();
            _waypointFileStore.Save();
            _lastWaypoint = null;
            DistanceFromLastWaypoint = null;
            _number = 0;
            // With zero or one waypoint removed the singular message is used; otherwise the count
            // is formatted in, e.g. 4 gives the plural message with 4.
            ToastNotification.SendNormal(Resources.GeometryRemovedFromScreen,
                                         startCount <= 1
                                             ? Resources.WaypointDataCleared
                                             : String.Format(Resources.WaypointsCleared, startCount));
            InvalidateCommands();
        }

        /// <summary>
        /// Rebuilds the stored list without entries whose Number equals vm.Number and saves it. It
        /// then removes vm from the screen list and tells the remaining items about the removal.
        /// </summary>
        public void RemoveGeometry(ScreenGeometryViewModel vm)
        {
            List<SerializableGeometry> top = new List<SerializableGeometry>();
            foreach (SerializableGeometry serializableGeometry in _waypointFileStore.GeometryData)
            {
                if (serializableGeometry.Number != vm.Number)
                {
                    top.Add(serializableGeometry);
                }
            }
            _waypointFileStore.GeometryData = top;
            _waypointFileStore.Save();
            ScreenGeometry.Remove(vm);
            foreach (var screenGeometryViewModel in ScreenGeometry)
            {
                screenGeometryViewModel.OnGeometryRemoved(vm);
            }
        }

        /// <summary>
        /// Sorts a copy of the list, then refills both the screen list and the stored list in the
        /// new order, records the order in CurrentSort and saves once at the end.
        /// </summary>
        private void Sort(SortType sort)
        {
            List<ScreenGeometryViewModel> sortedGeometry = ScreenGeometry.ToList();
            sortedGeometry.Sort((g1, g2) =>
                                {
                                    switch (sort)
                                    {
                                        case SortType.Newest:
                                            // Newest puts larger timestamps first by comparing g2
                                            // to g1; Oldest below is the same comparison reversed.
                                            return g2.TimeStamp.CompareTo(g1.TimeStamp);
                                        case SortType.Oldest:
                                            return g1.TimeStamp.CompareTo(g2.TimeStamp);
                                        case SortType.AtoZ:
                                            return String.Compare(g1.Name, g2.Name, StringComparison.CurrentCultureIgnoreCase);
                                        case SortType.ZtoA:
                                            return String.Compare(g2.Name, g1.Name, StringComparison.CurrentCultureIgnoreCase);
                                        case SortType.Proximity:
                                            // Proximity orders by each item's Distance in metres,
                                            // nearest first.
                                            GeoDistance g = g1.Distance;
                                            double i = g.Meters;
                                            return i.CompareTo(g2.Distance.Meters);
                                        default:
                                            throw new ArgumentOutOfRangeException(nameof(sort), sort, null);
                                    }
                                });
            // Both lists are cleared before refilling so they end up in the same order. An item
            // whose add or serialization throws is skipped and does not stop the loop.
            ScreenGeometry.Clear();
            _waypointFileStore.GeometryData.Clear();
            foreach (ScreenGeometryViewModel point in sortedGeometry)
            {
                try
                {
                    ScreenGeometry.Add(point);
                    _waypointFileStore.GeometryData.Add(point.ToSeriazableGeometry());
                }
                catch (Exception)
                {
                }
            }
            CurrentSort = sort;
            _waypointFileStore.Save();
        }

        /// <summary>
        /// With a view model, appends only that item's serialized form; with null, replaces the
        /// stored list with the whole screen list in its current order. The store is saved in
        /// either case.
        /// </summary>
        public void StoreScreenGeometry(ScreenGeometryViewModel screenGeoVm = null)
        {
            if (screenGeoVm != null)
            {
                _waypointFileStore.GeometryData.Add(screenGeoVm.ToSeriazableGeometry());
            }
            else
            {
                _waypointFileStore.GeometryData = ScreenGeometry.Select(g => g.ToSeriazableGeometry()).ToList();
            }
            _waypointFileStore.Save();
        }

        /// <summary>
        /// Steps through the orders in a fixed cycle: Oldest, Newest, AtoZ, ZtoA, Proximity, then
        /// back to Oldest. Because CurrentSort starts at Newest, the first toggle goes to AtoZ.
        /// </summary>
        private void ToggleSort()
        {
            switch (CurrentSort)

            {
                case SortType.Oldest:
                    Sort(SortType.Newest);
                    break;
                case SortType.Newest:
                    Sort(SortType.AtoZ);
                    break;
                case SortType.AtoZ:
                    Sort(SortType.ZtoA);
                    break;
                case SortType.ZtoA:
                    Sort(SortType.Proximity);
                    break;
                case SortType.Proximity:
                    Sort(SortType.Oldest);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs once per export: it detaches itself from the model, then reports success or failure
        /// with the returned message in a toast.
        /// </summary>
        private void WhenExportWaypointsCompletes(object sender, SuccessMessageEventArgs e)
        {
            ExportWaypointsModel model = (ExportWaypointsModel) sender;
            if (model.OnExportWaypointsComplete != null)
            {
                model.OnExportWaypointsComplete -= WhenExportWaypointsCompletes;
            }
            if (e.Success)
            {
                ToastNotification.SendSuccess("Export complete.", "Waypoints Export");
            }
            else
            {
                ToastNotification.SendError("Export failed: " + e.Message, "Waypoints Export");
            }
        }

        /// <summary>
        /// Clears the guard set in ExportWaypoints so the dialog can be opened again, and detaches
        /// from this message instance.
        /// </summary>
        private void WhenExportWaypointsMessageHides(object sender, EventArgs e)
        {
            _isExportWaypointsVisible = false;
            ExportWaypointsMessage message = (ExportWaypointsMessage) sender;
            message.Hidden -= WhenExportWaypointsMessageHides;
        }

        /// <summary>
        /// Clears the manual-dialog guard and detaches. If the user supplied a point, it is added
        /// with a current UTC timestamp in the default string form, and commands are refreshed.
        /// </summary>
        private void WhenManualWaypointMessageHides(object sender, EventArgs e)
        {
            _isManualWaypointVisible = false;
            ManualWaypointMessage message = (ManualWaypointMessage) sender;
            message.Hidden -= WhenManualWaypointMessageHides;
            if (message.PointToAdd != null)
            {
                AddPointToScreenGeometry(message.PointToAdd, DateTime.UtcNow.ToString());
                InvalidateCommands();
            }
        }

        private void WhenPersistWaypointsSaveCompletes(object sender, SuccessMessageEventArgs e)
        {
        }

        /// <summary>
        /// Exceptions are logged and not rethrown, so a failing update does not escape into the
        /// receiver's event raising.
        /// </summary>
        protected override void WhenPositionChanges(object sender, GnssPositionReceivedEventArgs e)
        {
            try
            {
                CurrentLocation = e.Position;
                InvalidateCommands();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
        }

        protected override void WhenReceiverChanges(object sender, EventArgs e)
        {
            // The base handler runs first so that Receiver already refers to the new receiver when
            // CanMarkWaypoint is re-evaluated.
            base.WhenReceiverChanges(sender, e);
            InvalidateCommands();
        }
    }
}
