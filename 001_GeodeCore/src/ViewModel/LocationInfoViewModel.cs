/*
 * Backs the location screen by building twelve location items with sort ids 1 to 12, each of which
 * subscribes to the receiver host itself. This view model follows the host's current receiver and
 * turns its position status into a status-image colour. A background loop started by the
 * constructor runs every three seconds until Cleanup cancels its token. On each pass it resets, on
 * the UI thread, any item whose data is older than 3.5 seconds, then raises WatchdogTick. The
 * display order can be restored from Settings.LocationItemOrder by moving items in place, and
 * saved back from the current order.
 */
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Positioning;
using Geode.Core.Model;
using Mvvm.Core;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Geode.Core.ViewModel
{
    public class LocationInfoViewModel : UIDispatcherViewModelBase
    {
        private readonly IApplication _application;
        /// <summary>
        /// Copied from the source once; the loop tests and waits on this token, so Cancel in
        /// Cleanup ends both the while test and the three-second pause.
        /// </summary>
        private readonly CancellationToken _cancellationToken;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly ILogger _logger;
        private readonly IGnssReceiverHost _receiverHost;
        private ICommand _configureCommand;
        private GpsImageType _gpsStatusImage;
        /// <summary>
        /// Last status passed through UpdateGpsStatus, used to skip repeats of the same status.
        /// </summary>
        private GnssPositionStatus _lastGpsStatus;
        /// <summary>
        /// Receiver that currently has OnGpsStatusChanged attached, kept so the handler is removed
        /// from that same instance after the host switches receivers or on Cleanup.
        /// </summary>
        private IGnssReceiver _statusReceiver;

        /// <summary>
        /// Raised on the loop's pool thread, not the UI thread, once per three-second pass after
        /// the stale-item check is handed to the UI thread.
        /// </summary>
        public event EventHandler WatchdogTick;

        /// <summary>
        /// UpdateGpsImage picks one of these from the receiver status and, when the status is
        /// NotReceiving, from the last position's fix.
        /// </summary>
        public enum GpsImageType
        {
            Disabled,
            Red,
            Yellow,
            Green,
            White,
            Blue
        }

        public LocationInfoViewModel(
            IApplication application,
            IGnssReceiverHost receiverHost,
            AppSettings settings,
            IStorageManager storageManager,
            ILogger logger)
        {
            Settings = settings;
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
            _application = application;
            _receiverHost = receiverHost;
            StorageManager = storageManager;
            _logger = logger;

            // Sort ids 1 to 12 follow this insertion order, so the default order is the order here
            // and SortLocationItems can map a saved id back to its item.
            LocationItems.Add(new LatitudeLocationItem(_receiverHost, settings, logger, 1));
            LocationItems.Add(new LongitudeLocationItem(_receiverHost, settings, logger, 2));
            LocationItems.Add(new AltitudeLocationItem(_receiverHost, settings, logger, 3));
            LocationItems.Add(new EheLocationItem(_receiverHost, settings, logger, 4));
            LocationItems.Add(new FixQualityLocationItem(_receiverHost, settings, logger, 5));
            LocationItems.Add(new SpeedLocationItem(_receiverHost, settings, logger, 6));
            LocationItems.Add(new HeadingLocationItem(_receiverHost, settings, logger, 7));
            LocationItems.Add(new SatellitesInFixLocationItem(_receiverHost, settings, logger, 8));
            LocationItems.Add(new PdopLocationItem(_receiverHost, settings, logger, 9));
            LocationItems.Add(new CorrectionSourceItem(_receiverHost, settings, logger, 10));
            LocationItems.Add(new BerLocationItem(_receiverHost, settings, logger, 11));
            LocationItems.Add(new EveLocationItem(_receiverHost, settings, logger, 12));

            _receiverHost.CurrentGnssDeviceChanged += WhenCurrentGnssDeviceChanges;
            // Attaches the status handler to a receiver already current.
            WhenCurrentGnssDeviceChanges(this, EventArgs.Empty);
            // Called last, after the items and handlers exist; it is async void, so the
            // constructor returns while the loop keeps running on a pool thread.
            StartItemUpdate();
        }

        public bool CanConfigure
        {
            get
            {
                // True only when a current receiver exists and reports a nonzero
                // TotalConfigurations; it is re-raised whenever the current device changes.
                return _receiverHost != null &&
                       _receiverHost.Current != null &&
                       _receiverHost.Current.TotalConfigurations != 0;
            }
        }

        public ICommand ConfigureCommand
        {
            get
            {
                // The command is created on first read and reused afterwards.
                return _configureCommand ??
                       (_configureCommand = new RelayCommand(ShowConfiguration));
            }
        }

        public IGnssReceiver GnssDevice
        {
            get { return _receiverHost.Current; }
        }

        public GpsImageType GpsStatusImage
        {
            get { return _gpsStatusImage; }
            set
            {
                // The change is raised on every set, even when the value is unchanged.
                _gpsStatusImage = value;
                RaisePropertyChanged("GpsStatusImage");
            }
        }

        public ObservableCollection<LocationItemViewModel> LocationItems { get; } =
            new ObservableCollection<LocationItemViewModel>();

        public AppSettings Settings { get; }
        public IStorageManager StorageManager { get; }

        /// <summary>
        /// An item counts as stale when neither Data nor ColorCode has been set for over 3.5 s, and
        /// it is then shown as NoData. With the 3 s tick, an item last set at t=0 is still fresh at
        /// t=3 and is reset at t=6. The reset itself sets Data, which stamps LastUpdated, so the
        /// item is not reset again for another 3.5 s.
        /// </summary>
        private void CheckScreenItems()
        {
            foreach (var item in LocationItems)
            {
                if ((DateTime.Now - item.LastUpdated).TotalSeconds > 3.5)
                {
                    item.Data = item.NoData;
                }
            }
        }

        /// <summary>
        /// Items are cleaned first, then the token is cancelled so the loop exits, then the
        /// handlers on the host and on the last status receiver are removed.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            foreach (var item in LocationItems)
            {
                item.Cleanup();
            }

            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            _receiverHost.CurrentGnssDeviceChanged -= WhenCurrentGnssDeviceChanges;
            if (_statusReceiver != null)
            {
                _statusReceiver.GnssPositionStatusChanged -= OnGpsStatusChanged;
            }
        }

        public ObservableCollection<LocationItemViewModel> GetSortedLocationItems()
        {
            // A null or wrong-length saved array falls back to the current order.
            return SortLocationItems(Settings.LocationItemOrder);
        }

        private void OnGpsStatusChanged(object sender, GnssPositionStatusChangedEventArgs e)
        {
            UpdateGpsStatus(e.Status);
        }

        public void SaveCurrentLocationItemSortOrderIds()
        {
            // Ids are stored in current collection order; for example, after Longitude is moved to
            // the top the array is [2,1,3,...,12]. The settings are then written through
            // StorageManager.
            Settings.LocationItemOrder = LocationItems.Select(x => x.SortOrderId).ToArray();
            Settings.Save(StorageManager);
        }

        private void ShowConfiguration()
        {
            var message = new ConfigureReceiverMessage();
            message.Show();
        }

        /// <summary>
        /// Moves each item in place to the position of its id in sortOrderIds, so the same
        /// LocationItems instance is returned, reordered. With ids [3,1,2,...], item 3 moves to
        /// index 0, item 1 to index 1 and item 2 to index 2.
        /// </summary>
        public ObservableCollection<LocationItemViewModel> SortLocationItems(int[] sortOrderIds)
        {
            // A null array, or one whose length differs from the item count, is replaced with the
            // current ids, which leaves the order as it is.
            sortOrderIds =
                sortOrderIds?.Length == LocationItems.Count
                    ? sortOrderIds
                    : LocationItems.Select(x => x.SortOrderId).ToArray();

            var index = 0;

            foreach (var sortOrderId in sortOrderIds)
            {
                // A zero id returns a new empty collection, and items already moved keep their new
                // places.
                if (sortOrderId == 0)
                {
                    return new ObservableCollection<LocationItemViewModel>();
                }

                var item = LocationItems.FirstOrDefault(x => x.SortOrderId == sortOrderId);
                // Positions are filled from the front, and later ids are looked up by id rather
                // than by position, so items already placed are not disturbed.
                LocationItems.Move(LocationItems.IndexOf(item), index++);
            }

            return LocationItems;
        }

        private async void StartItemUpdate()
        {
            await Task.Run(() =>
            {
                try
                {
                    // Cancellation ends the loop whether it is seen by this test or thrown from
                    // the wait below; either way it is logged at debug level.
                    while (!_cancellationToken.IsCancellationRequested)
                    {
                        // The items are checked on the UI thread, where the screen reorders them.
                        System.Mvvm.Current.InvokeOnUI(CheckScreenItems);
                        WatchdogTick?.Invoke(this, EventArgs.Empty);
                        // Because the delay and the wait both take the token, Cancel interrupts
                        // the pause with OperationCanceledException rather than letting it run
                        // out.
                        Task.Delay(TimeSpan.FromSeconds(3), _cancellationToken).Wait(_cancellationToken);
                    }
                }
                catch (OperationCanceledException)
                {
                    _logger.Debug("Exiting location items watch dog");
                }
            });
        }

        /// <summary>
        /// Without a current receiver the image is Disabled, whatever the status. For NotReceiving,
        /// RtkFixed quality gives Blue before the fix type is read. Otherwise Fix2D and NoFix give
        /// Red, Fix3D gives Yellow and RtkFloat gives Green, and an unlisted fix type throws
        /// ArgumentOutOfRangeException. With no position at all the image is Yellow. A status
        /// outside the listed cases leaves the image unchanged.
        /// </summary>
        private void UpdateGpsImage(GnssPositionStatus status)
        {
            if (GnssDevice == null)
            {
                GpsStatusImage = GpsImageType.Disabled;
                return;
            }

            switch (status)
            {
                case GnssPositionStatus.NotConnected:
                {
                    GpsStatusImage = GpsImageType.Disabled;
                    break;
                }
                case GnssPositionStatus.NotReceiving:
                {
                    if (GnssDevice.Position != null)
                    {
                        if (GnssDevice.Position.FixQuality == FixQuality.RtkFixed)
                        {
                            GpsStatusImage = GpsImageType.Blue;
                        }
                        else
                        {
                            switch (GnssDevice.Position.FixType)
                            {
                                case FixType.Fix2D:
                                    GpsStatusImage = GpsImageType.Red;
                                    break;
                                case FixType.Fix3D:
                                    GpsStatusImage = GpsImageType.Yellow;
                                    break;
                                case FixType.RtkFloat:
                                    GpsStatusImage = GpsImageType.Green;
                                    break;
                                case FixType.NoFix:
                                    GpsStatusImage = GpsImageType.Red;
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }

                        break;
                    }

                    GpsStatusImage = GpsImageType.Yellow;
                    break;
                }
                // NoFix shows White, while TimeOut and Error both show Red.
                case GnssPositionStatus.NoFix:
                {
                    GpsStatusImage = GpsImageType.White;
                    break;
                }
                case GnssPositionStatus.TimeOut:
                {
                    GpsStatusImage = GpsImageType.Red;
                    break;
                }
                case GnssPositionStatus.Error:
                {
                    GpsStatusImage = GpsImageType.Red;
                    break;
                }
            }
        }

        private void UpdateGpsStatus(GnssPositionStatus status)
        {
            // Repeated statuses are skipped, except NotReceiving, whose colour depends on the
            // latest position rather than on the status alone. For example, NoFix twice updates
            // the image once, while NotReceiving twice updates it twice.
            if (_lastGpsStatus == status && status != GnssPositionStatus.NotReceiving)
            {
                return;
            }

            _lastGpsStatus = status;
            UpdateGpsImage(status);
        }

        /// <summary>
        /// CanConfigure is re-raised because it depends on the current receiver. GpsStatusImage is
        /// not recomputed here and changes only on the next status event.
        /// </summary>
        private void WhenCurrentGnssDeviceChanges(object sender, EventArgs e)
        {
            // The status handler moves from the previous receiver to the current one.
            if (_statusReceiver != null)
            {
                _statusReceiver.GnssPositionStatusChanged -= OnGpsStatusChanged;
            }

            // May be null when the host has no device; no handler is then attached until the next
            // change.
            _statusReceiver = _receiverHost.Current;
            if (_statusReceiver != null)
            {
                _statusReceiver.GnssPositionStatusChanged += OnGpsStatusChanged;
            }

            RaisePropertyChanged(() => CanConfigure);
        }
    }
}
