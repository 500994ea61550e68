/*
 * Manages the single active serial or Bluetooth connection to a GNSS receiver. OpenConnection
 * builds a SerialPortGnssDataProvider over a port from SerialPortProvider, hands it to
 * ReceiverHost for receiver detection, and then subscribes to the detected receiver's baud-rate
 * and timeout events and to the provider's error event. The CurrentGnssDataProvider setter moves
 * the provider's enabled and port-change handlers and raises the manager's own change events for
 * listeners. When the receiver changes baud rate, the provider is rebuilt on the same port name at
 * the new rate and detection runs again. For a HemisphereReceiver, a delayed background task
 * checks a web service for pending upgrade codes and, for one engine type, a Bluetooth firmware
 * update, offering notifications that can start that update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Geode.Core.Model;
using GalaSoft.MvvmLight.Messaging;
using SELVEREN.Common;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Devices.Geode;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;

using Geode.Core.Properties;
using GARRINIX.Devices.Geode.BluetoothFirmware;

namespace Geode.Core.Model
{
    /// <summary>
    /// Subclasses supply the platform-specific discovery, pairing and port members; the constructor
    /// subscribes to ReceiverHost.ReceiverError, which Dispose removes.
    /// </summary>
    public abstract class DeviceManagerBase : IDeviceManager, IDisposable
    {
        /// <summary>
        /// Backing field for CurrentGnssDataProvider; assignments go through the property so that
        /// handlers move with the provider.
        /// </summary>
        private ISerialGnssDataProvider _currentGnssDataProvider;
        /// <summary>
        /// Receiver taken from ReceiverHost.Current after a successful OpenConnection; its
        /// BaudRateChanged and CommandTimeout handlers are detached at the start of the next
        /// OpenConnection, and CloseConnection leaves it set.
        /// </summary>
        protected IGnssReceiver _currentReceiver;
        protected AppSettings _settings;

        /// <summary>
        /// Both throttle WhenDataProviderErrorReceived: errors within 200 ms of the last shown one,
        /// or within 15 s of opening the port, are not displayed. Both start at DateTime.MinValue,
        /// so neither check holds back an early error until OpenConnection or a shown error sets
        /// them.
        /// </summary>
        private DateTime
            _lastError,
            _portOpened;

        #region Constructors

        /// <summary>
        /// serialPortProvider may be null (the other constructor passes null), but OpenConnection
        /// and the baud-rate handler call SerialPortProvider directly, so a subclass using that
        /// constructor sets it through the protected setter before connecting.
        /// </summary>
        protected DeviceManagerBase(ISmartSerialPortProvider serialPortProvider, IGnssReceiverHost receiverHost,
            ILogger logger, AppSettings settings)
        {
            ReceiverHost = receiverHost;
            Logger = logger;
            SerialPortProvider = serialPortProvider;
            ReceiverHost.ReceiverError += OnReceiverError;
            _settings = settings;
        }

        protected DeviceManagerBase(IGnssReceiverHost receiverHost, ILogger logger, AppSettings settings)
            : this(null, receiverHost, logger, settings)
        {
        }

        #endregion

        #region IDeviceManager Members

        public ISerialGnssDataProvider CurrentGnssDataProvider
        {
            get => _currentGnssDataProvider;
            // Moves the enabled and port-change handlers from the old provider to the new one.
            // Error is detached here, but it is attached only in OpenConnection after detection
            // succeeds and after a baud-rate rebuild re-detects the receiver.
            private set
            {
                // The old provider is kept so that its handlers can be removed and its identity
                // compared after the swap.
                ISerialGnssDataProvider oldValue = _currentGnssDataProvider;
                if (oldValue != null)
                {
                    oldValue.IsEnabledChanged -= WhenDataProviderIsEnabledChanges;
                    oldValue.Error -= WhenDataProviderErrorReceived;
                    oldValue.SerialPortChanged -= WhenDataProviderPortChanges;
                }
                _currentGnssDataProvider = value;
                if (_currentGnssDataProvider != null)
                {
                    _currentGnssDataProvider.IsEnabledChanged += WhenDataProviderIsEnabledChanges;
                    _currentGnssDataProvider.SerialPortChanged += WhenDataProviderPortChanges;
                }
                else
                {
                    // With no provider the connection counts as disabled, so listeners are told
                    // false directly rather than through a provider event.
                    RaiseDataProviderIsEnabledChanged(false);
                }

                // Re-assigning the same instance removes and then re-adds its handlers, so they
                // are never attached twice, and it raises no change event.
                if (!ReferenceEquals(oldValue, value))
                {
                    RaiseCurrentGnssDataProviderChanged();
                }
            }
        }

        public ILogger Logger { get; }


        public IGnssReceiverHost ReceiverHost { get; }

        public ISmartSerialPortProvider SerialPortProvider { get; protected set; }

        /// <summary>
        /// Devices match only when name, address and class are all equal; a null argument throws on
        /// member access.
        /// </summary>
        public virtual bool AreDevicesEqual(IConnectedDevice device1, IConnectedDevice device2)
        {
            return device1.DeviceName == device2.DeviceName && device1.Address == device2.Address &&
                   device1.DeviceClass == device2.DeviceClass;
        }

        /// <summary>
        /// Asks the web service whether unapplied upgrade codes exist for this receiver, using the
        /// id, serial number and active features gathered from it. Only a success status whose body
        /// is exactly the text true produces a notification. Any other status, body or exception is
        /// logged and swallowed, so this method does not fault its caller.
        /// </summary>
        private async Task AttemptCheckForHemisphereUpgradesToApply(HemisphereReceiver hemisphereReceiver, IConnectedDevice device)
        {
            // Developer mode selects the alternate service host.
            var baseUrl = _settings.IsDeveloperMode ? "https://geodewebdev.example/" : "https://geodeweb.example/";
            Logger.Info("Beginning check for subscription codes via Geode Web: baseUrl = " + baseUrl);
            using var webAccessHandler = new GeodeWebAccessHandler(_settings, Logger) ;
            using var client = new HttpClient(new HttpClientHandler());
            try {
                var (receiverId, serialNumber, activeFeatures, _) = await webAccessHandler.GatherGeodeStats(hemisphereReceiver, device);
                var response = await client.GetAsync($"{baseUrl}api/GeodeLicenseOptions?serialnumber={serialNumber}&receiverId={receiverId}&activeFeatures={activeFeatures}");
                if (!response.IsSuccessStatusCode)
                {
                    Logger.Info($"Failed checking for Geode Web resouce: response.statusCode = {response.StatusCode}");
                    return;
                }
                var responseContent = await response.Content.ReadAsStringAsync();
                if (responseContent != "true")
                {
                    Logger.Info($"Failed checking for Geode Web resouce: response.Content = {responseContent}");
                    return;
                }
                // The first button opens the receiver's web view; the second only closes the
                // notification.
                UserNotification.SendNormal("Unapplied upgrade codes are available for this Geode", "Upgrades Available to Apply",
                UserNotificationAction.ForAction(() => hemisphereReceiver.OnOpenWebViewMessage(null),
                            "View Available Upgrades"),
                    UserNotificationAction.NoOp(Resources.Close));
                return;
            }
            catch (Exception ex) {
                Logger.Warn($"Failed checking for Geode Web resouce", ex);
                return;
            }
        }

        /// <summary>
        /// The upgrade-code check always runs and finishes first; the Bluetooth firmware check
        /// follows only when the receiver reports the Atlasiii GPS engine. Subclasses can override
        /// this to change or skip both checks.
        /// </summary>
        protected virtual async Task BeginCheckForGeodeUpgrades(HemisphereReceiver hemisphereReceiver, IConnectedDevice device)
        {
            await AttemptCheckForHemisphereUpgradesToApply(hemisphereReceiver, device);
            if (hemisphereReceiver.InfoCommand.GpsEngine == GpsEngine.Atlasiii)
            {
                await CheckForBluetoothFirmwareUpdate(hemisphereReceiver);
            }
        }

        /// <summary>
        /// Loads firmware data through a web hardware-info retriever and asks the manager for a
        /// newer Bluetooth firmware. Any exception is logged as a warning and not rethrown.
        /// </summary>
        private async Task CheckForBluetoothFirmwareUpdate(HemisphereReceiver hemisphereReceiver)
        {
            try
            {
                using var geodeInfoRetriever = new GeodeWebHardwareInfoRetriever(Logger, _settings);
                var firmwareManager = new GeodeBluetoothFirmwareManager(hemisphereReceiver, Logger, geodeInfoRetriever);
                await firmwareManager.LoadAsync();
                var result = await firmwareManager.CheckForUpdatesAsync(false);
                if (result)
                {
                    // Over PORTA or PORTB the user is only told to connect by USB; on any other
                    // port the notification offers an action that runs UpdateFirmware with this
                    // same firmware manager.
                    if (hemisphereReceiver.ConnectedPort is Port.PORTB or Port.PORTA)
                    {
                        UserNotification.SendNormal("An update to the Bluetooth firmware is available. Connect using Geode Connect PC via USB to perform a firmware update.",
                        "Firmware Update Available", UserNotificationAction.NoOp("Ok"));
                    }
                    else
                    {
                        UserNotification.SendNormal(
                        "An update to the Bluetooth firmware is available. The Geode must remain powered on and connected to the computer until the update is complete." +
                        Environment.NewLine + Environment.NewLine + "Click the \"Update firmware\" button below to install the new firmware",
                        "Firmware Update Available",
                        UserNotificationAction.ForAction(() => UpdateFirmware(firmwareManager, hemisphereReceiver), "Update firmware"),
                        UserNotificationAction.NoOp("Later"));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("An error occured while checking for upgrades", ex);
            }
        }

        /// <summary>
        /// Disables the provider and the current receiver, then clears the provider through the
        /// property, which detaches its handlers and raises enabled-changed(false) and
        /// provider-changed.
        /// </summary>
        public virtual void CloseConnection()
        {
            CurrentGnssDataProvider?.Disable();
            ReceiverHost.Current?.Disable();
            CurrentGnssDataProvider = null;
        }

        /// <summary>
        /// Only logs by default; subclasses override this to react when the provider's serial port
        /// changes.
        /// </summary>
        protected virtual void DataProviderPortChanged(SerialPortChangedEventArgs args)
        {
            Logger.DebugFormatted(
                $"Data provider {CurrentGnssDataProvider.PortName} changed. Open:{args.Port?.IsOpen}");
        }

        public virtual void Dispose()
        {
            CurrentGnssDataProvider?.Disable();
            ReceiverHost.ReceiverError -= OnReceiverError;
        }

        /// <summary>
        /// Errors without an exception are ignored. A fatal error gets a user notification; any
        /// other error gets a toast that uses the message as both its text and its title.
        /// </summary>
        private void OnReceiverError(object sender, GnssDeviceErrorEventArgs e)
        {
            if (e.Exception == null) {
                return;
            }
            Logger.Error(e.Exception.Message, e.Exception);
            if (e.Fatal) {
                UserNotification.SendError(e.Exception.Message, Resources.ReceiverError);
            } else {
                ToastNotification.SendError(e.Exception.Message, e.Exception.Message);
            }
        }

        /// <summary>
        /// Tears down any previous connection, opens the device's last port, and lets ReceiverHost
        /// detect the receiver on a new provider. A detection failure or any exception closes the
        /// connection, disposes the port and reaches the caller as
        /// ReceiverConnectionFailedException. On success it hooks the receiver and provider events
        /// and stamps _portOpened. For a HemisphereReceiver it also requests the receiver info and
        /// starts the delayed upgrade checks without awaiting them.
        /// </summary>
        public virtual ISerialGnssDataProvider OpenConnection(IConnectedDevice device)
        {
            // The previous receiver's handlers are removed before _currentReceiver may be replaced
            // further down.
            if (_currentReceiver != null)
            {
                _currentReceiver.BaudRateChanged -= WhenReceiverBaudRateChanges;
                _currentReceiver.CommandTimeout -= WhenCommandTimesOut;
            }

            if (CurrentGnssDataProvider != null)
            {
                Logger.WarnFormatted("Previous Gnss data provider '{0}' existed when attempting to open new connection",
                    CurrentGnssDataProvider);
                ReceiverHost.Current?.Disable();
                if (CurrentGnssDataProvider.IsEnabled)
                {
                    CurrentGnssDataProvider.Disable();
                }

                CurrentGnssDataProvider.Error -= WhenDataProviderErrorReceived;
            }

            // Any device class other than Serial is treated as Bluetooth.
            bool isBluetooth = device.DeviceClass != DeviceClass.Serial;
            // Looks up the port by the device's last known port name; a null result throws before
            // a new provider is created.
            var port = SerialPortProvider.GetPort(device.LastPortName, true);

            if (port == null)
            {
                throw new InvalidOperationException("Failed to find a connection to " + device.DeviceName);
            }

            try
            {
                if (!_settings.EnablePortVirtualization)
                {
                    // A device reporting baud rate 0 opens at 115200, and one reporting 9600 opens
                    // at 9600. With port virtualization on, the port keeps the settings it came
                    // with.
                    port.BaudRate = device.BaudRate == 0 ? 115200 : device.BaudRate;
                    port.PortName = device.LastPortName;
                }
                // The cast expects any earlier provider to be a SerialPortGnssDataProvider. The
                // old provider is disposed only after the new one is installed, so the setter
                // detaches its handlers first.
                var oldDataProvider = (SerialPortGnssDataProvider)CurrentGnssDataProvider;
                var newDataProvider = CurrentGnssDataProvider = new SerialPortGnssDataProvider(port, isBluetooth);
                oldDataProvider?.Dispose();
                ReceiverHost.UpdateDataProvider(CurrentGnssDataProvider);
                // On a detection failure, CloseConnection disables and clears the provider, and
                // the port is disposed. The port name is read before disposal, and the first
                // detection result goes into the exception message.
                if (!ReceiverHost.DetectReceiverType(device.DeviceName))
                {
                    Logger.WarnFormatted("Failed to connect.  Closing existing port on {0}", port.PortName);
                    CloseConnection();
                    string portName = port.PortName;
                    port.Dispose();
                    throw new ReceiverConnectionFailedException(
                        $"Failed to detect receiver data on {portName}. {ReceiverHost.GetDetectionResults(newDataProvider).FirstOrDefault()}");
                }
            }
            catch (ReceiverConnectionFailedException)
            {
                // The detection failure above passes through unchanged, so the general handler
                // below does not wrap it again.
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure, such as opening the port, the cast or detection throwing, is
                // logged, the connection is torn down and the port disposed, then the error is
                // wrapped so callers only ever see ReceiverConnectionFailedException.
                Logger.Warn(exception.Message, exception);
                Logger.WarnFormatted("Failed to connect.  Closing existing port on {0}", port.PortName);
                CloseConnection();
                port.Dispose();
                throw new ReceiverConnectionFailedException(exception.Message, exception);
            }

            // If ReceiverHost reports no receiver, _currentReceiver keeps its earlier value, whose
            // handlers were already detached at the top.
            if (ReceiverHost.Current != null)
            {
                _currentReceiver = ReceiverHost.Current;
                _currentReceiver.BaudRateChanged += WhenReceiverBaudRateChanges;
                _currentReceiver.CommandTimeout += WhenCommandTimesOut;
            }

            if (CurrentGnssDataProvider != null)
            {
                // Starts the 15 s window in which WhenDataProviderErrorReceived keeps provider
                // errors from being shown.
                _portOpened = DateTime.Now;
                CurrentGnssDataProvider.Error += WhenDataProviderErrorReceived;
            }

            if (_currentReceiver is HemisphereReceiver hemisphereReceiver)
            {

                // The info is requested before the checks below run, because they read the
                // receiver's InfoCommand.
                hemisphereReceiver.RetrieveReceiverInfo();

                // Fire-and-forget: the task waits 3 s and then runs the checks on a pool thread,
                // while OpenConnection returns without waiting for it.
                Task.Run(async () =>
                {
                    await Task.Delay(3_000);
                    await BeginCheckForGeodeUpgrades(hemisphereReceiver, device);
                });
            }

            return CurrentGnssDataProvider;
        }

        protected virtual void RaiseBaudRateChanged(int e)
        {
            // The delegate is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave it null.
            EventHandler<int> handler = BaudRateChanged;
            handler?.Invoke(this, e);
        }

        protected virtual void RaiseBluetoothDeviceDetected(IConnectedDevice e)
        {
            // Wraps the device in ConnectedDeviceEventArgs for subscribers.
            AsyncBluetoothDeviceDetected?.Invoke(this, new ConnectedDeviceEventArgs(e));
        }

        protected virtual void RaiseCurrentGnssDataProviderChanged()
        {
            EventHandler handler = CurrentGnssDataProviderChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void RaiseDataProviderIsEnabledChanged(bool e)
        {
            EventHandler<bool> handler = CurrentDataProviderIsEnabledChanged;
            handler?.Invoke(this, e);
        }

        protected virtual void RaiseSerialDeviceDetected(IConnectedDevice e)
        {
            AsyncSerialDeviceDetected?.Invoke(this, new ConnectedDeviceEventArgs(e));
        }

        /// <summary>
        /// Platform-specific discovery, pairing, repair and port configuration are supplied by
        /// subclasses.
        /// </summary>
        public abstract void AbortPendingDiscoveries();

        public abstract string ConfigureBluetoothSerialPort(IConnectedDevice device);

        public abstract Task<IList<IConnectedDevice>> DiscoverBluetoothDevices();

        public abstract IList<IConnectedDevice> DiscoverSerialDevices();


        public abstract IList<string> GetSerialPortNames();

        public abstract bool? IsBluetoothSerial(string portName);

        public abstract bool PairDevice(IConnectedDevice device, string pin);

        public abstract IDeviceInfo Repair(IConnectedDevice deviceInfo);

        /// <summary>
        /// The default reports repair as supported; a subclass can override it to report otherwise.
        /// </summary>
        public virtual bool RepairSupported()
        {
            return true;
        }

        public abstract void SetupConnectedDevice(IConnectedDevice device);

        public abstract bool Unpair(IConnectedDevice device, bool removePort = false);

        public event EventHandler<ConnectedDeviceEventArgs> AsyncBluetoothDeviceDetected;

        public event EventHandler<ConnectedDeviceEventArgs> AsyncSerialDeviceDetected;

        public event EventHandler<int> BaudRateChanged;

        public event EventHandler<bool> CurrentDataProviderIsEnabledChanged;

        public event EventHandler CurrentGnssDataProviderChanged;

        #endregion

        /// <summary>
        /// async void entry point for the notification button, so every exception is caught here. A
        /// network error (HttpRequestException) only asks the user to check their connection; any
        /// other failure disables the receiver and its data provider before the error notification
        /// is shown.
        /// </summary>
        private async void UpdateFirmware(GeodeBluetoothFirmwareManager firmwareManager, HemisphereReceiver receiver)
        {
            try
            {
                await UpdateFirmwareAsync(firmwareManager);
            }
            catch (Exception e)
            {
                string message;
                if (e is HttpRequestException)
                {
                    message = "Please check your network connection and ensure your application is up to date.";
                }
                else
                {
                    message = "Failed to upgrade firmware. Please reboot the Geode and try again.";
                    receiver.Disable();
                    receiver.DataProvider?.Disable();
                }

                UserNotification.SendError(message, "Failed to upgrade firmware");
            }
        }

        /// <summary>
        /// Shows a progress message and feeds the manager's transfer events into its text and bar
        /// while the manager installs the firmware. In finally, the local handlers are removed and
        /// the progress is hidden whether the update succeeds or throws; exceptions propagate to
        /// UpdateFirmware.
        /// </summary>
        private async Task UpdateFirmwareAsync(GeodeBluetoothFirmwareManager firmwareManager)
        {
            var progress = ProgressMessage.Show("Preparing for firmware update...", false);
            void FirmwareTransferStarted(object sender, EventArgs e)
            {
                progress.Status =
                    $"Installing firmware...{Environment.NewLine}Do not turn off the Geode or disconnect it from the computer.";
            }

            void FirmwareTransferComplete(object sender, EventArgs e)
            {
                progress.Status = "Configuring firmware...";
            }

            void FirmwareTransferProgressChanged(object sender, ProgressEventArgs e)
            {
                progress.Status = $@"Installing firmware... {e.ProgressPercent:0}%{
                        Environment.NewLine}Do not turn off the Geode or disconnect it from the computer";
                // Computes the percent from the work counts, treating a zero total as 1: 512 of
                // 2048 gives 25, and 0 of 0 gives 0 rather than dividing by zero.
                progress.Progress = (int)(e.CurrentWork * 100 / (e.TotalWork != 0 ? e.TotalWork : 1));
            }

            firmwareManager.FirmwareTransferStarted += FirmwareTransferStarted;
            firmwareManager.FirmwareTransferComplete += FirmwareTransferComplete;
            firmwareManager.FirmwareTransferProgressChanged += FirmwareTransferProgressChanged;
            try
            {
                await firmwareManager.UpdateFirmwareAsync(firmwareManager.LatestFirmware!);
                progress.Hide();
                UserNotification.SendSuccess("Firmware update complete. Restart your Geode. Pair all Bluetooth® devices connected to the Geode.", "Firmware update complete");
            }
            finally
            {
                progress.Hide();
                firmwareManager.FirmwareTransferStarted -= FirmwareTransferStarted;
                firmwareManager.FirmwareTransferComplete -= FirmwareTransferComplete;
                firmwareManager.FirmwareTransferProgressChanged -= FirmwareTransferProgressChanged;
            }
        }

        #region Event Handlers

        /// <summary>
        /// Commands flagged FailSilently time out without a toast; any other command shows the
        /// command itself and the elapsed milliseconds.
        /// </summary>
        private void WhenCommandTimesOut(object sender, ReceiverCommand e)
        {
            if (e.FailSilently)
            {
                return;
            }

            ToastNotification.SendError(string.Format(Resources.CommandTimeoutMessageFormat, e, e.Elapsed.TotalMilliseconds),
                string.Format(Resources.CommandTimeout, e.CommandId));
        }

        /// <summary>
        /// Every error is logged, but it is not displayed within 200 ms of the last shown error or
        /// within 15 s of opening the port. An error inside that window moves _portOpened to 14 s
        /// ago, so the next error must come more than 1 s later to be shown. Example: port opened
        /// at t=0; an error at 3 s is hidden and sets the mark to -11 s; an error at 3.5 s is 14.5
        /// s after the mark, so it is hidden and the mark moves to -10.5 s; an error at 5 s is 15.5
        /// s after it and is shown.
        /// </summary>
        private void WhenDataProviderErrorReceived(object sender, GnssDeviceErrorEventArgs e)
        {
            Logger.Warn("Received and error from the GNSS data provider", e.Exception);
            if ((DateTime.Now - _lastError).TotalMilliseconds < 200)
            {
                return;
            }

            if ((DateTime.Now - _portOpened).TotalSeconds < 15)
            {
                _portOpened = DateTime.Now.Subtract(TimeSpan.FromSeconds(14));
                return;
            }

            if (e.Fatal)
            {
                UserNotification.SendError(
                    string.Format(Resources.DataDetectionFailedError, e.Exception.Message),
                    Resources.FatalPortError);
            }
            else
            {
                ToastNotification.SendError(e.Exception.Message, Resources.PortError);
            }

            // This is set only for errors that are actually shown, so the 200 ms gap is measured
            // from the last displayed error.
            _lastError = DateTime.Now;
        }

        /// <summary>
        /// Forwards the provider's enabled state as the manager's
        /// CurrentDataProviderIsEnabledChanged.
        /// </summary>
        private void WhenDataProviderIsEnabledChanges(object sender, bool e)
        {
            Logger.DebugFormatted("Data provider '{0}' enabled: {1}", CurrentGnssDataProvider.PortName, e);
            RaiseDataProviderIsEnabledChanged(e);
        }

        private void WhenDataProviderPortChanges(object sender, SerialPortChangedEventArgs args)
        {
            DataProviderPortChanged(args);
        }

        /// <summary>
        /// Rebuilds the connection at the receiver's new baud rate. A fresh port for the same name
        /// replaces the provider through the property, which detaches the old handlers, and only
        /// then is the old provider disposed. The new provider gets the new rate, is enabled, and
        /// after a 50 ms pause the receiver's Detect runs on it. If enabling or detection throws,
        /// the provider is left disabled with a toast and BaudRateChanged is not raised; a
        /// non-success result still raises BaudRateChanged but disables the provider with a
        /// warning.
        /// </summary>
        private void WhenReceiverBaudRateChanges(object sender, int e)
        {
            var currentProvider = (SerialPortGnssDataProvider)CurrentGnssDataProvider;
            var newPort = SerialPortProvider.GetPort(currentProvider.PortName, true);

            var newGnssDataProvider = CurrentGnssDataProvider =
                new SerialPortGnssDataProvider(newPort, currentProvider.IsBlueTooth);
            currentProvider.Dispose();
            if (newGnssDataProvider.IsEnabled)
            {
                newGnssDataProvider.Disable();
            }

            Logger.InfoFormatted("Updating data provider baud rate from {0} to {1}", newGnssDataProvider.BaudRate, e);
            newGnssDataProvider.BaudRate = e;

            DetectionResult detectionResult;
            try
            {
                newGnssDataProvider.Enable();
                // Blocks this handler's thread for 50 ms between enabling the port and running
                // detection.
                Task.Delay(50).Wait();
                detectionResult = _currentReceiver.Detect(newGnssDataProvider);
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message, exception);
                if (newGnssDataProvider.IsEnabled)
                {
                    newGnssDataProvider.Disable();
                }

                RaiseDataProviderIsEnabledChanged(false);
                ToastNotification.SendError(Resources.FailedToConnectAfterBaudrateChange, Resources.ReconnectionFailed);
                return;
            }

            // Errors are routed only once the new provider has been enabled and detected without
            // throwing.
            newGnssDataProvider.Error += WhenDataProviderErrorReceived;

            RaiseBaudRateChanged(e);
            if (detectionResult != DetectionResult.Success)
            {
                Logger.WarnFormatted(Resources.FailedToDetectAfterBaudrateChange);
                CurrentGnssDataProvider.Disable();
                ToastNotification.SendWarning(string.Format(Resources.FailedToConnectAfterBaudrateChangeFormat, e),
                    Resources.ConnectionFailed);
            }

            // Kind of a hack here to get the connect/disconnect button back working on the receiver connection page
            RaiseDataProviderIsEnabledChanged(detectionResult == DetectionResult.Success);
        }

        #endregion
    }
}
