/*
 * Base for one row of the location screen. Each instance subscribes to the host's device changes,
 * the settings' unit changes and GnssPositionReceived on the host's current receiver. A received
 * position goes to the subclass's Update, while a null position goes to OnEmptyDataReceived. A
 * unit change re-renders the receiver's last position. Setting Data or ColorCode stamps
 * LastUpdated, which the owning screen uses to blank stale rows, and Cleanup or Dispose removes
 * the subscriptions.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Positioning;
using Geode.Core.Model;
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    public abstract class LocationItemViewModel : UIDispatcherViewModelBase, IDisposable
    {
        private CancellationTokenSource _cancellationTokenSource;
        private string _caption;
        private string _colorCode = "#00FFFFFF";
        private string _data;
        private bool _hideSpinner = true;
        private GeodeIcon _icon;
        private bool _iconVisible;
        private IGnssReceiver _receiver;
        private string _units;
        private Task _watchDog;
        private DateTime _watchDogDueTime;
        private bool _watchDogEnabled;

        protected LocationItemViewModel(
            IGnssReceiverHost receiverHost,
            AppSettings settings,
            ILogger logger,
            int sortOrderId)
        {
            SortOrderId = sortOrderId;
            ReceiverHost = receiverHost;
            Settings = settings;
            Logger = logger;

            // ReSharper disable once VirtualMemberCallInConstructor
            ReceiverHost.CurrentGnssDeviceChanged += WhenCurrentDeviceChanges;
            Settings.UnitsChanged += WhenUnitsChange;

            // UpdateReceiver may call the virtual OnReceiverUpdated, which then runs before any
            // subclass constructor body, for example before a subclass sets Caption.
            UpdateReceiver();
        }

        public string Caption
        {
            get { return _caption; }
            set { Set(ref _caption, value); }
        }

        public string ColorCode
        {
            get { return _colorCode; }
            set
            {
                // Every set, even of the same text, refreshes LastUpdated. IconVisible then
                // follows whether the text is non-blank, so it can override what Icon set.
                Set(ref _colorCode, value);
                LastUpdated = DateTime.Now;
                IconVisible = !string.IsNullOrWhiteSpace(value);
            }
        }

        public string Data
        {
            get { return _data; }
            set
            {
                // Every set refreshes LastUpdated, even an identical value, so a repeated reading
                // still marks the row fresh.
                Set(ref _data, value);
                LastUpdated = DateTime.Now;
            }
        }

        public bool HideSpinner
        {
            get { return _hideSpinner; }
            set { Set(ref _hideSpinner, value); }
        }

        public GeodeIcon Icon
        {
            get { return _icon; }
            set
            {
                Set(ref _icon, value);
                // IconVisible ends up following whichever of Icon or ColorCode was set last.
                IconVisible = value != GeodeIcon.None;
            }
        }

        public bool IconVisible
        {
            get { return _iconVisible; }
            set { Set(ref _iconVisible, value); }
        }

        /// <summary>
        /// Starts at construction time, so a new item counts as fresh until 3.5 s pass without an
        /// update.
        /// </summary>
        public DateTime LastUpdated { get; set; } = DateTime.Now;
        public string NoData { get; set; } = "-";

        public ILogger Logger { get; }

        public IGnssReceiver Receiver
        {
            get { return _receiver; }
            private set
            {
                var old = _receiver;
                _receiver = value;

                // OnReceiverUpdated fires only on a change to a non-null receiver; setting the
                // same instance or null just stores it.
                if (old != _receiver && _receiver != null)
                {
                    OnReceiverUpdated(old, _receiver);
                }
            }
        }

        public IGnssReceiverHost ReceiverHost { get; }

        public AppSettings Settings { get; }

        public int SortOrderId { get; }

        public string Units
        {
            get { return _units; }
            set { Set(ref _units, value); }
        }

        /// <summary>
        /// Handlers are removed from the current Receiver, which is the one UpdateReceiver attached
        /// to. If a watchdog task is still running, the source is cancelled and the task is polled
        /// every 10 ms for up to about 300 ms. Past that limit the wait is logged and abandoned,
        /// and the source is disposed either way.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            ReceiverHost.CurrentGnssDeviceChanged -= WhenCurrentDeviceChanges;

            if (Receiver != null)
            {
                Receiver.GnssPositionReceived -= WhenPositionIsReceived;
            }

            Settings.UnitsChanged -= WhenUnitsChange;
            _watchDogDueTime = DateTime.Now;
            _watchDogEnabled = false;

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
            }

            if (_watchDog != null &&
                !_watchDog.IsCompleted &&
                !_watchDog.IsCanceled)
            {
                try
                {
                    var timer = Stopwatch.StartNew();

                    while (!_watchDog.IsCompleted && !_watchDog.IsCanceled)
                    {
                        if (timer.ElapsedMilliseconds > 300)
                        {
                            Logger.InfoFormatted("Timeout waiting for watchdog {0}. Task Status: {1}", Caption,
                                _watchDog.Status);
                            break;
                        }

                        Task.Delay(10).Wait();
                    }
                }
                catch (AggregateException exception)
                {
                    Logger.DebugFormatted("Cancelled {0} watchdog. {1}", Caption, exception);
                }
                catch (TaskCanceledException exception)
                {
                    Logger.DebugFormatted("Cancelled {0} watchdog. {1}", Caption, exception);
                }
                catch (Exception e)
                {
                    Logger.WarnFormatted("Error cancelling watchdog {0} watchdog. {1}", Caption, e);
                }
            }

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
            }

            _watchDog = null;
        }

        public void Dispose()
        {
            Cleanup();
        }

        protected virtual void OnEmptyDataReceived()
        {
            // Default for a missing position: the row shows NoData and clears Units, and
            // subclasses may override this.
            Data = NoData;
            Units = string.Empty;
        }

        // ReSharper disable once VirtualMemberNeverOverridden.Global
        protected virtual void OnReceiverUpdated(IGnssReceiver previous, IGnssReceiver receiver)
        {
        }

        // ReSharper disable once VirtualMemberNeverOverridden.Global
        protected virtual void OnWatchdogTimeout()
        {
        }

        /// <summary>
        /// The handler is removed from the old receiver before the host is read. If the host now
        /// has no device, Receiver keeps its old value with no handler attached. Position events
        /// then stop, but WhenUnitsChange still reads that receiver's last position.
        /// </summary>
        private void UpdateReceiver()
        {
            if (Receiver != null)
            {
                Receiver.GnssPositionReceived -= WhenPositionIsReceived;
            }

            if (ReceiverHost.Current != null)
            {
                Receiver = ReceiverHost.Current;
                Receiver.GnssPositionReceived += WhenPositionIsReceived;
            }
        }

        // ReSharper disable once VirtualMemberNeverOverridden.Global
        // ReSharper disable once MemberCanBeProtected.Global
        protected virtual void WhenCurrentDeviceChanges(object sender, EventArgs e)
        {
            // The row is blanked and OnWatchdogTimeout runs before the switch, so values from the
            // previous receiver are not left on screen.
            Data = NoData;
            OnWatchdogTimeout();
            UpdateReceiver();
        }

        private void WhenPositionIsReceived(object sender, GnssPositionReceivedEventArgs e)
        {
            // A null position is treated as no data rather than passed to Update.
            if (e.Position != null)
            {
                Update(e.Position);
            }
            else
            {
                OnEmptyDataReceived();
            }
        }

        /// <summary>
        /// Re-renders the receiver's last position in the new units; nothing happens while there is
        /// no receiver.
        /// </summary>
        private void WhenUnitsChange(object sender, EventArgs e)
        {
            if (Receiver != null)
            {
                var position = Receiver.Position;

                if (position != null)
                {
                    Update(position);
                }
                else
                {
                    OnEmptyDataReceived();
                }
            }
        }

        /// <summary>
        /// Always called with a non-null position; subclasses format it into Data and related
        /// properties.
        /// </summary>
        protected abstract void Update(GnssPosition position);
    }
}
