/*
 * Backs a map screen that turns GNSS positions into numbered waypoints, shows them in an
 * observable list and saves them as JSON through a geometry file store. Receiver updates arrive in
 * WhenPositionChanges, which moves CurrentLocation and the distance text from the last waypoint,
 * then refreshes command availability on the UI thread. Marking, manual entry, removing, clearing
 * and sorting all update both ScreenGeometry and the store's GeometryData and then save. Load is
 * expected to have run first, because it creates ScreenGeometry and seeds the running waypoint
 * number.
 */
namespace Geode.Core.ViewModel
{
    // System
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    // GalaSoft

    using GalaSoft.MvvmLight.Command;

    using Model;


    using Newtonsoft.Json;

    using Mvvm.Core;
    using Mvvm.Core.Notification;

    using SELVEREN.Common.Logging;
    using SELVEREN.Common.Core;
    using SELVEREN.Common.Core.Units;
    using SELVEREN.Common.Units;

    using GARRINIX.Devices;
    using GARRINIX.Geometry;
    using GARRINIX.Positioning;
    using GARRINIX.Units;

    using GARRINIX.Devices.Hemisphere;

    using Services;

    using Properties;

    using Unit = SELVEREN.Common.Units.Unit;

    /// <summary>
    /// Receiver and its position events come from PositionMonitoringViewModel; this class overrides
    /// WhenPositionChanges and WhenReceiverChanges to react to them.
    /// </summary>
    public class MapViewModel : PositionMonitoringViewModel
    {
        #region Constant Fields

        /// <summary>
        /// Fallback map centre used until a real fix arrives; WhenPositionChanges compares
        /// MapCenter against this pair exactly to tell that the map has not been placed yet.
        /// </summary>
        private const double DefaultMapCenterLat = 41.7631775;

        /// <summary>
        /// Longitude half of the fallback; in WhenPositionChanges Point2D.X is matched against
        /// longitude and Y against latitude.
        /// </summary>
        private const double DefaultMapCenterLng = -111.8620239;

        #endregion

        #region Fields

        private readonly ILocations _locations;

        private readonly ILogger _logger;

        private Point2D _currentLocation;

        private SortType _currentSort;

        private string _distanceFromLastWaypoint;

        private RelayCommand _exportGeometryCommand;

        /// <summary>
        /// Guards against opening a second export dialog; WhenExportWaypointsMessageHides clears
        /// it.
        /// </summary>
        private bool _isExportWaypointsVisible;

        private bool _isManualWaypointVisible;

        /// <summary>
        /// Position of the most recent receiver-captured waypoint, used for the distance text;
        /// RemoveAll sets it to null, and manual waypoints do not change it.
        /// </summary>
        private GnssPosition _lastWaypoint;

        private Point2D _mapCenter;

        private RelayCommand<GnssPosition> _markCustomWaypointCommand;

        private RelayCommand _markWaypointCommand;

        /// <summary>
        /// Running waypoint number, incremented before each new waypoint, so the first one after
        /// RemoveAll gets 1; Load seeds it from the saved data.
        /// </summary>
        private int _number;

        private RelayCommand _openFilesPageCommand;

        private RelayCommand _removeAllGeometryCommand;

        private RelayCommand _sortCommand;

        private RelayCommand _toggleSortCommand;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// ScreenGeometry is not created here; Load must run before commands or position events
        /// touch it.
        /// </summary>
        public MapViewModel(IGnssReceiverHost receiverHost, AppSettings settings, ILocations locations, ILogger logger, IAnalytics analytics)
            : base(receiverHost)
        {
            this.Settings = settings;
            _logger = logger;
            this.Analytics = analytics;
            // Both properties start at the fallback position with altitude 0; since no waypoint
            // exists yet, the CurrentLocation setter leaves DistanceFromLastWaypoint null.
            this.MapCenter = this.CurrentLocation = new GnssPosition(DefaultMapCenterLat, DefaultMapCenterLng, 0);

            // Units is computed from Settings and raises nothing itself, so this handler re-raises
            // it; the distance text picks up the new units on the next CurrentLocation change.
            this.Settings.UnitsChanged += this.OnUnitChange;

            _locations = locations;
            // The store writes JSON under the local app data folder with the base name
            // GeodeWaypoints; the path delegate ignores its format argument.
            this._waypointFileStore = 
            new GeometryFileStoreJson(
                new ExportWaypointPathManager(
                    ExportWaypointsFormat.Json, 
                    "GeodeWaypoints", 
                    f=>_locations.LocalAppDataFolder));
            _waypointFileStore.OnSaveComplete += this.WhenPersistWaypointsSaveCompletes;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Persisted copy of the waypoints; each change below edits GeometryData and then calls
        /// Save.
        /// </summary>
        private GeometryFileStoreBase _waypointFileStore { get; }

        public IAnalytics Analytics { get; }

        public Point2D CurrentLocation
        {
            get { return _currentLocation; }
            set
            {
                // Distance is recomputed only when Set reports a change, and only while both the
                // new position and the last waypoint exist; otherwise the text is cleared.
                if (this.Set(ref _currentLocation, value))
                {
                    if ((value != null) && (_lastWaypoint != null))
                    {
                        DistanceFromLastWaypoint = GetDistanceAway(value, _lastWaypoint);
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
            set { this.Set(ref _currentSort, value); }
        }

        public string DistanceFromLastWaypoint
        {
            get { return _distanceFromLastWaypoint; }
            set { this.Set(ref _distanceFromLastWaypoint, value); }
        }

        public ICommand ExportGeometryCommand
        {
            get
            {
                // Commands are built on first read and cached, which is why InvalidateCommands
                // uses ?. on the backing fields.
                return _exportGeometryCommand
                       ?? (_exportGeometryCommand =
                               new RelayCommand(ExportWaypoints, CanExportGeometry));
            }
        }

        public Point2D MapCenter
        {
            get { return _mapCenter; }
            set { this.Set(ref _mapCenter, value); }
        }

        /// <summary>
        /// Marks the position passed as the command parameter and is enabled for any non-null
        /// position; InvalidateCommands does not refresh it.
        /// </summary>
        public RelayCommand<GnssPosition> MarkCustomWaypointCommand
        {
            get
            {
                return _markCustomWaypointCommand
                       ?? (_markCustomWaypointCommand =
                               new RelayCommand<GnssPosition>(MarkWaypoint, CanMarkWaypoint));
            }
        }

        /// <summary>
        /// Marks the receiver's current position; enabled only for a present, enabled receiver that
        /// has a position.
        /// </summary>
        public ICommand MarkWaypointCommand
        {
            get
            {
                return _markWaypointCommand
                       ?? (_markWaypointCommand =
                               new RelayCommand(MarkWaypoint, CanMarkWaypoint));
            }
        }

        public RelayCommand OpenFilesPageCommand
        {
            get
            {
                return _openFilesPageCommand
                       ?? (_openFilesPageCommand =
                               new RelayCommand(OpenFilesPage));
            }
        }

        /// <summary>
        /// Execution only shows a confirmation; RemoveAll runs if the user picks Yes.
        /// </summary>
        public ICommand RemoveAllGeometryCommand
        {
            get
            {
                return _removeAllGeometryCommand
                       ?? (_removeAllGeometryCommand =
                               new RelayCommand(PromptToRemoveAll, CanRemoveAll));
            }
        }

        public ObservableCollection<ScreenGeometryViewModel> ScreenGeometry { get; private set; }

        public AppSettings Settings { get; }

        /// <summary>
        /// Re-applies the current sort, which also rewrites and saves the stored list.
        /// </summary>
        public RelayCommand SortCommand
        {
            get
            {
                return _sortCommand
                       ?? (_sortCommand =
                               new RelayCommand(() => this.Sort(this.CurrentSort)));
            }
        }

        public RelayCommand ToggleSortCommand
        {
            get
            {
                return _toggleSortCommand
                       ?? (_toggleSortCommand = new RelayCommand(ToggleSort));
            }
        }

        public UnitSystem Units => Settings.CurrentUnits;

        #endregion

        #region Public Methods

        /// <summary>
        /// The optional location prefills the manual entry screen; the waypoint itself is added
        /// later, in WhenManualWaypointMessageHides, and only one such screen may be open.
        /// </summary>
        public void AddManualWaypoint(Point2D location = null)
        {
            if (_isManualWaypointVisible)
            {
                _logger.WarnFormatted("Manual waypoint screen was visible when {0} was requested", location);
                return;
            }

            _isManualWaypointVisible = true;

            var msg = new ManualWaypointMessage {PointToAdd = location};
            msg.Show();
            msg.Hidden += WhenManualWaypointMessageHides;
        }


        /// <summary>
        /// Snapshots the on-screen waypoints into serializable form in display order and hands
        /// them, with the export folder, to the dialog; WhenExportWaypointsCompletes reports the
        /// outcome.
        /// </summary>
        public void ExportWaypoints()
        {
            if (_isExportWaypointsVisible)
            {
                _logger.WarnFormatted("Export Waypoints dialog was already visible");
                return;
            }

            _isExportWaypointsVisible = true;
            var msg = new ExportWaypointsMessage("Export Waypoints", new ExportWaypointsModel(Analytics) { GeometryData = ScreenGeometry.Select(g => g.ToSeriazableGeometry()).ToList(),
                GetPath = fmt => _locations.ExportFilesFolder, OnExportWaypointsComplete = WhenExportWaypointsCompletes});

            msg.Hidden += WhenExportWaypointsMessageHides;
            msg.Show();
        }

        /// <summary>
        /// Formats the great-circle distance with one decimal, using the larger unit only above 1:
        /// 1.2 mi shows as miles, while 0.8 mi shows as 4,224.0 with the feet label in an en-US
        /// culture, and 0.5 km shows as 500.0 m.
        /// </summary>
        public string GetDistanceAway(Point2D point1, Point2D point2)
        {
            var geoDistance = GreatCircle.GetDistance(point1, point2);

            switch (Settings.CurrentUnits)
            {
                case UnitSystem.English:
                    return geoDistance.Miles > 1.0
                        ? string.Format("{0:N1} {1}", geoDistance.Miles, Unit.Mile.ShortDisplay)
                        : string.Format("{0:N1} {1}", geoDistance.Feet, Unit.Feet.ToShortString());
                case UnitSystem.Metric:
                    return geoDistance.Kilometers > 1.0
                        ? string.Format("{0:N1} {1}", geoDistance.Kilometers, Unit.Kilometer.ShortDisplay)
                        : string.Format("{0:N1} {1}", geoDistance.Meters, Unit.Meter.ToShortString());
                default:
                    // Any unit system other than English or Metric throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Queues the refresh onto the UI thread instead of running it inline, then raises
        /// FixQuality, invalidates each waypoint view-model and re-evaluates three commands.
        /// </summary>
        public void InvalidateCommands()
        {
            System.Mvvm.Current.BeginInvokeOnUI(() =>
            {
                RaisePropertyChanged("FixQuality");
                // Holding this lock keeps other holders of it from changing the collection during
                // the loop.
                lock (ScreenGeometry)
                {
                    foreach (var geoViewModel in ScreenGeometry)
                    {
                        geoViewModel.Invalidate();
                    }
                }
                _markWaypointCommand?.RaiseCanExecuteChanged();
                _removeAllGeometryCommand?.RaiseCanExecuteChanged();
                _exportGeometryCommand?.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Replaces ScreenGeometry with a new collection in the store's saved order; the
        /// auto-property raises no change notification for the new instance.
        /// </summary>
        public void Load()
        {
            ScreenGeometry = new ObservableCollection<ScreenGeometryViewModel>();

            var vms = _waypointFileStore.LoadScreenGeometry(this);
            
            ScreenGeometry.AddRange(vms);

            if (ScreenGeometry.Any())
            {
                // Seeds the counter at or above every stored number, e.g. three items numbered 2,
                // 5 and 7 give max(3, 7) = 7, so the next waypoint is 8.
                _number = Math.Max(ScreenGeometry.Count, ScreenGeometry.Max(s => s.Number));
            }
        }

        /// <summary>
        /// Rebuilds the stored list without every entry sharing vm's Number, saves, then drops vm
        /// from the screen list and notifies each remaining waypoint.
        /// </summary>
        public void RemoveGeometry(ScreenGeometryViewModel vm)
        {
            var copy = new List<SerializableGeometry>();

            foreach (var serializableGeometry in _waypointFileStore.GeometryData)
            {
                if (serializableGeometry.Number != vm.Number)
                {
                    copy.Add(serializableGeometry);
                }
            }

            _waypointFileStore.GeometryData = copy;
            _waypointFileStore.Save();
            ScreenGeometry.Remove(vm);
                
                
                // Inform all the other vms of the deletion.
            foreach (var svm in ScreenGeometry)
            {
                svm.OnGeometryRemoved(vm);
            }
        }

        /// <summary>
        /// With an argument, appends that waypoint to the end of the stored list even though the
        /// screen list puts new waypoints first; without one, rebuilds the stored list from
        /// ScreenGeometry in display order. Either way it saves.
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

        #endregion

        #region Methods

        /// <summary>
        /// Numbers the new waypoint, lets existing ones react before it joins the list, inserts it
        /// at the top, persists it and logs the new total as an analytics event.
        /// </summary>
        private void AddPointToScreenGeometry(IGeometry point, string timeStamp = "")
        {
            _number++;
            var geoVm = new ScreenGeometryViewModel(_number, this, point, timeStamp);

                // Inform the other view-models so they can position themselves relative to this.
            foreach (var svm in ScreenGeometry)
            {
                svm.OnGeometryAdded(geoVm);
            }

            ScreenGeometry.Insert(0, geoVm);
            StoreScreenGeometry(geoVm);

            Analytics.TrackEvent("Waypoint Captured",
                new Dictionary<string, string>
                {
                    {"TotalWaypointCount", ScreenGeometry.Count.ToString()}
                });

            // Insertion at index 0 already matches Newest and Proximity is left as is; the other
            // sorts are re-applied, which also rewrites the store in display order.
            if (CurrentSort != SortType.Newest && CurrentSort != SortType.Proximity)
            {
                this.Sort(this.CurrentSort);
            }
        }

        private bool CanExportGeometry()
        {
            return ScreenGeometry.Count > 0;
        }

        /// <summary>
        /// A missing or disabled receiver disables marking before its position is checked.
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
            return ScreenGeometry.Count > 0;
        }

        #endregion

        public enum SortType
        {
            Newest,
            Oldest,

            AtoZ,
            ZtoA,
            Proximity
        }

        private void MarkWaypoint()
        {
            MarkWaypoint(Receiver.Position);
        }

        /// <summary>
        /// Records pos as the last waypoint, adds it to the list, refreshes commands and recentres
        /// the map if it has drifted far enough.
        /// </summary>
        private void MarkWaypoint(GnssPosition pos)
        {
            _lastWaypoint = pos;
            _logger.InfoFormatted("Waypoint captured: {0}", _lastWaypoint);

            // A null TimeStamp gives a null string; the format leaves hour, minute and second
            // unpadded and uses the current culture's AM/PM designator.
            var timeStamp = _lastWaypoint.TimeStamp?.ToString("M/d/yyyy h:m:s tt");

            if (_lastWaypoint != null)
            {
                AddPointToScreenGeometry(_lastWaypoint, timeStamp);
            }

            InvalidateCommands();

            ResetMapPosition();
        }

        private void OnUnitChange(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => Units);
        }

        /// <summary>
        /// Preselects the file being captured when the receiver is the type exposing
        /// CaptureDataStream and that stream reports a file name; otherwise passes an empty name.
        /// </summary>
        private void OpenFilesPage()
        {
            var hemisphereReceiver = Receiver as HemisphereReceiver;
            var filename = string.Empty;
            if (hemisphereReceiver != null)
            {
                if (hemisphereReceiver.CaptureDataStream?.CapturingFileName != null)
                {
                    filename = hemisphereReceiver.CaptureDataStream.CapturingFileName;
                }
            }

            var msg = new CapturedInputDataMessage(_locations, filename);
            msg.Show();
        }

        private void PromptToRemoveAll()
        {
            UserNotification.Send(Resources.ClearAllWaypointsConfirmationMessage,
                Resources.ClearAllWaypoints,
                NotificationSeverity.Question,
                NotificationPriority.Normal,
                UserNotificationAction.ForAction(RemoveAll,
                    Resources.Yes),
                UserNotificationAction.NoOp(Resources.No));
        }

        /// <summary>
        /// Clears both lists, saves, forgets the last waypoint and restarts numbering at 0.
        /// </summary>
        private void RemoveAll()
        {
            var prev = ScreenGeometry.Count;
            ScreenGeometry.Clear();
            _waypointFileStore.GeometryData.Clear();
            _waypointFileStore.Save();
            _lastWaypoint = null;
            DistanceFromLastWaypoint = null;
            _number = 0;

            // Uses the count taken before clearing: 0 or 1 gives the singular text, while 4 gives
            // the plural text formatted with 4.
            ToastNotification.SendNormal(Resources.GeometryRemovedFromScreen,
                prev <= 1 ? Resources.WaypointDataCleared : string.Format(Resources.WaypointsCleared, prev));

            InvalidateCommands();

            ResetMapPosition();
        }

        /// <summary>
        /// Does nothing without a receiver, a current centre or a receiver position; 50 ft of drift
        /// keeps the map still while 100 ft moves it.
        /// </summary>
        private void ResetMapPosition()
        {
            if (Receiver == null)
            {
                return;
            }

            var lastLocation = Receiver.Position;

            if ((MapCenter != null) && (lastLocation != null))
            {
                // Recenter if the location has changed by 80 ft.
                if (GreatCircle.GetDistance(lastLocation, MapCenter).Feet > 80)
                {
                    MapCenter = lastLocation;
                }
            }
        }

        /// <summary>
        /// Sorts a snapshot with List.Sort, which is not stable, so waypoints with equal timestamps
        /// or names may trade places; it then refills both lists in the new order and saves.
        /// </summary>
        private void Sort(SortType sort)
        {
            var copy = ScreenGeometry.ToList();

            copy.Sort((g1, g2) =>
            {
                switch (sort)
                {
                    case SortType.Newest:
                        return g2.TimeStamp.CompareTo(g1.TimeStamp);
                    case SortType.Oldest:
                        return g1.TimeStamp.CompareTo(g2.TimeStamp);
                    case SortType.AtoZ:
                        // Names compare case-insensitively under the current culture.
                        return string.Compare(g1.Name, g2.Name, StringComparison.CurrentCultureIgnoreCase);
                    case SortType.ZtoA:
                        return string.Compare(g2.Name, g1.Name, StringComparison.CurrentCultureIgnoreCase);
                    case SortType.Proximity:
                        // Proximity puts the waypoint with the smallest Distance in meters first.
                        return g1.Distance.Meters.CompareTo(g2.Distance.Meters);
                    default:
                        throw new ArgumentOutOfRangeException(nameof(sort), sort, null);
                }
            });

            ScreenGeometry.Clear();
            _waypointFileStore.GeometryData.Clear();


            foreach (var screenGeometryViewModel in copy)
            {
                try
                {
                    ScreenGeometry.Add(screenGeometryViewModel);

                    _waypointFileStore.GeometryData.Add(screenGeometryViewModel.ToSeriazableGeometry());
                }
                catch (Exception)
                {
                }
            }

            // ToggleSort steps from this stored value on its next call.
            CurrentSort = sort;
            _waypointFileStore.Save();
        }

        /// <summary>
        /// Cycles Oldest to Newest to AtoZ to ZtoA to Proximity and back to Oldest; each step
        /// re-sorts and saves.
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
        /// Detaches itself from the export model, then shows a success toast or an error toast that
        /// carries e.Message.
        /// </summary>
        private void WhenExportWaypointsCompletes(object sender, SuccessMessageEventArgs e)
        {
            var model = (ExportWaypointsModel) sender;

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
        /// Clears the single-dialog guard and detaches the handler from the hidden message.
        /// </summary>
        private void WhenExportWaypointsMessageHides(object sender, EventArgs e)
        {
            _isExportWaypointsVisible = false;

            var msg = (ExportWaypointsMessage)sender;
            msg.Hidden -= WhenExportWaypointsMessageHides;
        }

        /// <summary>
        /// A non-null PointToAdd becomes a waypoint stamped with the current UTC time in the
        /// default DateTime string format; _lastWaypoint is left unchanged.
        /// </summary>
        private void WhenManualWaypointMessageHides(object sender, EventArgs e)
        {
            _isManualWaypointVisible = false;

            var msg = (ManualWaypointMessage) sender;
            msg.Hidden -= WhenManualWaypointMessageHides;

            if (msg.PointToAdd != null)
            {
                AddPointToScreenGeometry(msg.PointToAdd, DateTime.UtcNow.ToString());
                InvalidateCommands();
            }
        }

        private void WhenPersistWaypointsSaveCompletes(object sender, SuccessMessageEventArgs e) { }

        /// <summary>
        /// Adopts the incoming position as map centre when there is none, or when the centre is
        /// still exactly the fallback pair or 0,0; &amp;&amp; binds tighter than ||, so these are
        /// two alternatives. Later moves come only from ResetMapPosition.
        /// </summary>
        protected override void WhenPositionChanges(
            object sender,
            GnssPositionReceivedEventArgs e)
        {
            if (MapCenter == null)
            {
                MapCenter = e.Position;
            }
            else if (MapCenter.X.Equals(DefaultMapCenterLng)
                     && MapCenter.Y.Equals(DefaultMapCenterLat)
                     || (MapCenter.X.Equals(0.0) && MapCenter.Y.Equals(0.0)))
            {
                MapCenter = e.Position;
            }
            // Exceptions from updating the location or queueing the refresh are logged and not
            // rethrown.
            try
            {
                CurrentLocation = e.Position;
                InvalidateCommands();
            }
            catch (Exception err)
            {
                _logger.Error(err.Message, err);
            }
        }

        /// <summary>
        /// Lets the base handle the receiver change first, then refreshes the commands whose
        /// availability depends on the receiver.
        /// </summary>
        protected override void WhenReceiverChanges(
            object sender,
            EventArgs e)
        {
            base.WhenReceiverChanges(sender, e);
            InvalidateCommands();
        }
    }
}
