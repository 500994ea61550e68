/*
 * Runs a device-selection screen. It finds Bluetooth and serial devices through the device
 * manager, keeps a sorted list of view models for them, and connects to the one the user picks.
 * OnLoad stores the screen message and calls Refresh, which empties the list and starts both
 * discoveries without awaiting them. Devices arrive from detection events and from each
 * discovery's returned list, and every one goes through AddOrUpdateDevice, which publishes a new
 * sorted list under a static lock. Setting SelectedItem starts TryConnect, whose disconnect,
 * PIN-pairing and retry branches each lead back to TryConnect; a successful connect writes the
 * device and port into the screen message and hides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Geode.Core.Model;
using Geode.Core.Properties;
using Geode.Core.ViewModel.Messaging;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using Mvvm.Core.ViewModel.FormOverlay;

namespace Geode.Core.ViewModel
{
    public class DeviceConnectionViewModel : UIDispatcherViewModelBase,
        IScreenViewModel<DeviceConnectionScreenMessage>, ITitledScreenViewModel, IListViewModel<ConnectedDeviceViewModel>
    {
        /// <summary>
        /// Static, so every instance of this view model shares one lock; it serialises the
        /// read-copy-replace of _devices between event handlers, discovery continuations and
        /// Refresh.
        /// </summary>
        private static readonly object DevicesLock = new object();
        /// <summary>
        /// Names are upper-cased before this is searched for, so a match ignores letter case; it
        /// filters returned Bluetooth results and ranks matching devices first in the sort.
        /// </summary>
        private const string GeodeName = "GEODE";
        private readonly IApplication _app;
        private readonly IDeviceManager _deviceManager;
        private bool _areDevicesAvailable;
        private bool _cleaned;
        /// <summary>
        /// Starts as the device in the screen message and is replaced after a successful Bluetooth
        /// configuration; UpdateConfiguredDevice re-adds it after each discovery so it stays in the
        /// list.
        /// </summary>
        private IConnectedDevice _configuredDevice;
        private DeviceConnectionScreenMessage _currentMessage;
        /// <summary>
        /// The list is never changed after it is assigned: AddOrUpdateDevice and Refresh build a
        /// new list and swap the reference, so whoever reads Devices keeps a snapshot that will not
        /// change while they enumerate it.
        /// </summary>
        private List<ConnectedDeviceViewModel> _devices;
        private bool _discoveringBluetooth;
        private bool _discoveringSerial;
        private bool _firstRun;
        private ICommand _refreshCommand;
        private ConnectedDeviceViewModel _selectedItem;

        public DeviceConnectionViewModel(IDeviceManager deviceManager,
            IApplication app, ILogger logger)
        {
            _deviceManager = deviceManager;
            _app = app;
            Logger = logger;

            _devices = new List<ConnectedDeviceViewModel>();
        }

        /// <summary>
        /// Derived from the current snapshot, so NotifyDevicesChanged raises it together with
        /// Devices.
        /// </summary>
        public bool AreDevicesAvailable => Devices.Count != 0;

        public IReadOnlyList<ConnectedDeviceViewModel> Devices => _devices;

        public bool DiscoveringBluetooth
        {
            get => _discoveringBluetooth;
            set => Set(ref _discoveringBluetooth, value);
        }

        public bool DiscoveringSerial
        {
            get => _discoveringSerial;
            set => Set(ref _discoveringSerial, value);
        }

        public ILogger Logger { get; }

        public ICommand RefreshCommand
        {
            // Created on first use; the bool command parameter becomes Refresh's shouldShowToasts
            // argument.
            get { return _refreshCommand ?? (_refreshCommand = new RelayCommand<bool>(Refresh)); }
        }

        public ConnectedDeviceViewModel SelectedItem
        {
            get => _selectedItem;

            set
            {
                // Kept before Set replaces the field, so the previous item can be deselected after
                // the new value is stored.
                var oldItem = _selectedItem;
                // Set returns false when the value equals the current one, so choosing the same
                // item again starts no second connection attempt.
                if (Set(ref _selectedItem, value))
                {
                    if (_selectedItem != null)
                    {
                        // A device that has a COM port but was not seen in this discovery pass
                        // gets a confirmation first. Yes connects anyway; No sets SelectedItem to
                        // null, which re-enters this setter and only deselects the old item.
                        if (_selectedItem.HasComPort && !_selectedItem.IsDiscovered)
                            UserNotification.SendWarning(Resources.DeviceMayBeOutOfRangeMessage,
                                Resources.DeviceNotActiveQuestion,
                                UserNotificationAction.ForAction(
                                    () =>
                                    {
                                        Logger.InfoFormatted(
                                            "User chose to setup using '{0}' even though the device did not appear active on {1}",
                                            value.DeviceName, value.LastPortName);
                                        // Uses the captured value rather than _selectedItem,
                                        // because the selection may have changed before the user
                                        // answers.
                                        TryConnect(value);
                                    }, Resources.Yes),
                                UserNotificationAction.ForAction(() => { SelectedItem = null; }, Resources.No));
                        else
                            TryConnect(_selectedItem);
                    }

                    if (oldItem != null)
                        oldItem.IsSelected = false;
                }
            }
        }

        public ICommand SelectOkCommand => null;

        public string Title => Resources.ConnectDevice;

        public void AbortPendingDiscoveries()
        {
            _deviceManager.AbortPendingDiscoveries();
        }

        /// <summary>
        /// Copy-on-write update. For example, if the list holds A with LastSeen 10, a detection of
        /// A with LastSeen 12 replaces it with a fresh view model; a detection with LastSeen 10 or
        /// 8 returns early and raises no change notification.
        /// </summary>
        private void AddOrUpdateDevice(IConnectedDevice detectedDevice)
        {
            lock (DevicesLock)
            {
                var newList = new List<ConnectedDeviceViewModel>(_devices);
                // Matching is left to the device manager's equality rule, not reference equality,
                // so the same physical device reported twice updates one entry.
                var toUpdate = newList.FirstOrDefault(d => _deviceManager.AreDevicesEqual(d, detectedDevice));

                if (toUpdate != null)
                {
                    if (detectedDevice.LastSeen > toUpdate.LastSeen)
                    {
                        newList.Remove(toUpdate);
                        newList.Add(ToViewModel(detectedDevice));
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    newList.Add(ToViewModel(detectedDevice));
                }

                // Sorting happens before the swap, so the published list is always in
                // SortDeviceComparison order.
                newList.Sort(SortDeviceComparison);
                _devices = newList;
            }

            // Raised after the lock is released, so property-changed handlers never run while the
            // lock is held.
            NotifyDevicesChanged();
        }

        public bool CanNavigateBack()
        {
            return true;
        }

        public override void Cleanup()
        {
            base.Cleanup();

            // Once set, UpdateConfiguredDevice stops at its first check, so discoveries that
            // finish after cleanup do not re-add devices or show toasts.
            _cleaned = true;

            foreach (var item in Devices)
            {
                item.Cleanup();
            }

            _deviceManager.AsyncSerialDeviceDetected -= WhenDeviceDetectedAsync;
        }

        /// <summary>
        /// Closes the active connection on a worker thread and then calls TryConnect with the
        /// current selection, which runs the existing-connection check again. On failure it only
        /// shows an error toast, and the selection stays as it is.
        /// </summary>
        private async Task DisconnectExisting()
        {
            var msg = ProgressMessage.Show(Resources.Disconnecting, true);

            Logger.InfoFormatted("Disconnecting from existing device");

            var success = false;

            await Task.Run(
                () =>
                {
                    try
                    {
                        _deviceManager.CloseConnection();
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        Logger.Error(ex.Message, ex);
                        Logger.Error("Failed to disconnect from existing device");
                    }
                });

            msg.Hide();

            if (success)
                TryConnect(SelectedItem);
            else
                ToastNotification.SendError(Resources.FailedToDisconnect, Resources.DisconnectionFailed);
        }

        /// <summary>
        /// The detection event is subscribed only while the manager's Bluetooth discovery runs, so
        /// devices appear as they are found. The handler is removed again on the failure path and
        /// after the await.
        /// </summary>
        private async Task DiscoverBluetoothDevices(bool shouldShowToasts = true)
        {
            DiscoveringBluetooth = true;

            var msg = WorkingMessage.Send(this);

            // Cleared on the first discovery after a first-time load; nothing else in this class
            // reads the flag.
            if (_firstRun)
                _firstRun = false;

            if (shouldShowToasts)
                ToastNotification.SendNormal(null, Resources.DiscoveringDevices_);

            var results = await Task.Run(async () =>
            {
                try
                {
                    _deviceManager.AsyncBluetoothDeviceDetected += WhenDeviceDetectedAsync;

                    var result = await _deviceManager.DiscoverBluetoothDevices();

                    return result;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message, ex);
                    // An unsupported-platform error only shows a warning to turn Bluetooth on. Any
                    // other error offers Retry, which starts a new Bluetooth discovery.
                    if (ex is PlatformNotSupportedException)
                    {
                        ToastNotification.SendWarning(Resources.EnsureBluetoothIsTurnedOn,
                            Resources.BluetoothDiscoveryFailed);
                    }
                    else
                    {
                        UserNotification.SendError(ex.Message, Resources.BluetoothDiscoveryFailed,
                            UserNotificationAction.ForAction(() => DiscoverBluetoothDevices().DoNotAwait(Logger),
                                Resources.Retry), UserNotificationAction.NoOp(Resources.Cancel));
                    }

                    _deviceManager.AsyncBluetoothDeviceDetected -= WhenDeviceDetectedAsync;

                    return null;
                }
            });


            _deviceManager.AsyncBluetoothDeviceDetected -= WhenDeviceDetectedAsync;

            // A null result means discovery threw; the working message and the flag are reset so
            // the UI does not stay busy.
            if (results == null)
            {
                Logger.Warn("Failed to discover Bluetooth GNSS devices");
                msg.Hide();
                DiscoveringBluetooth = false;
                return;
            }

            // Only returned devices whose name contains GeodeName in any letter case are added
            // here; devices delivered through the detection event are added without this filter.
            foreach (var device in results.Where(x => IsGeodeDeviceName(x.DeviceName)).Select(ToViewModel))
            {
                AddOrUpdateDevice(device);
            }

            msg.Hide();
            DiscoveringBluetooth = false;
            UpdateConfiguredDevice();
        }


        /// <summary>
        /// The manager's serial discovery is synchronous, so it runs inside Task.Run. The finally
        /// block removes the detection handler whether discovery returns or throws.
        /// </summary>
        private async Task DiscoverSerialDevices()
        {
            DiscoveringSerial = true;

            var progressMessage = WorkingMessage.Send(DeviceClass.Serial);

            var toAdd = await Task.Run(() =>
            {
                try
                {
                    _deviceManager.AsyncSerialDeviceDetected += WhenDeviceDetectedAsync;
                    var result = _deviceManager.DiscoverSerialDevices();

                    return result;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message, ex);
                    // The failure path hides the progress message itself, which is why the null
                    // branch below does not hide it again.
                    progressMessage.Hide();
                    UserNotification.SendError(ex.Message, Resources.SerialDeviceDiscoveryFailed,
                        UserNotificationAction.ForAction(() => DiscoverSerialDevices().DoNotAwait(Logger),
                            Resources.Retry), UserNotificationAction.NoOp(Resources.Cancel));

                    return null;
                }
                finally
                {
                    _deviceManager.AsyncSerialDeviceDetected -= WhenDeviceDetectedAsync;
                }
            });

            if (toAdd == null)
            {
                Logger.Warn("Failed to discover serial GNSS devices");
                DiscoveringSerial = false;
                return;
            }

            progressMessage.Hide();

            DiscoveringSerial = false;

            var results = toAdd.Select(ToViewModel).ToList();

            foreach (var device in results)
            {
                AddOrUpdateDevice(device);
            }

            UpdateConfiguredDevice();
        }

        /// <summary>
        /// Null or empty names never match; otherwise the name is upper-cased with the current
        /// culture and searched for GeodeName.
        /// </summary>
        private bool IsGeodeDeviceName(string deviceName)
        {
            return !string.IsNullOrEmpty(deviceName)
                   && deviceName.ToUpper().Contains(GeodeName);
        }

        private void NotifyDevicesChanged()
        {
            RaisePropertyChanged(nameof(Devices));
            RaisePropertyChanged(nameof(AreDevicesAvailable));
        }

        public void OnLoad(DeviceConnectionScreenMessage message)
        {
            _currentMessage = message;
            // A message device that is not an IConnectedDevice leaves _configuredDevice null, so
            // no configured device is re-added after discovery.
            _configuredDevice = message.Device as IConnectedDevice;
            _firstRun = _currentMessage.IsFirstTimeConnection;

            // A reshow keeps the existing list rather than clearing it and discovering again.
            if (!_currentMessage.IsReshow)
            {
                Refresh();
            }
        }

        public void OnNavigateBack(BackNavigationArgs args)
        {
            if (_currentMessage != null)
            {
                // During a first-time connection, leaving without a device is blocked: Handled is
                // set and discoveries keep running.
                if (_currentMessage.IsFirstTimeConnection)
                {
                    UserNotification.SendWarning(Resources.ADeviceMustBeConfiguredMessage,
                        Resources.DeviceSelectionRequired);
                    args.Handled = true;
                    return;
                }

                Logger.Info("Navigated back from bluetooth connection screen without selecting a device to connect to");
            }

            _deviceManager.AbortPendingDiscoveries();
        }

        /// <summary>
        /// Invoked from the OK action in ShowPairFailed; clearing SelectedItem lets the user pick
        /// again.
        /// </summary>
        private void OnPairFailAcknowledged()
        {
            Logger.ErrorFormatted("Failed to pair with {0} using user defined PIN", SelectedItem.DeviceName);
            SelectedItem = null;
        }

        /// <summary>
        /// Pairs on a worker thread. On success it passes the same progress message into
        /// TryConnect, so one overlay covers pairing and connecting until TryConnect hides it.
        /// </summary>
        private async Task PairWithPin(string pin)
        {
            Logger.InfoFormatted("Pairing with {0} using user defined PIN", SelectedItem.DeviceName);

            var msg = ProgressMessage.Show(
                string.Format(Resources.PairingWithPinMessage, SelectedItem.DeviceName, pin), true);

            try
            {
                await Task.Run(() =>
                {
                    if (_deviceManager.PairDevice(SelectedItem.Device, pin))
                    {
                        TryConnect(SelectedItem.Device, msg);
                    }
                    else
                    {
                        msg.Hide();
                        ShowPairFailed();
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                msg.Hide();
                ShowPairFailed();
            }

            msg.Hide();
        }

        /// <summary>
        /// The busy check looks only for work registered under this instance, which the Bluetooth
        /// discovery registers. The serial discovery registers its work under DeviceClass.Serial
        /// instead, so that check does not see it.
        /// </summary>
        private void Refresh(bool shouldShowToasts = true)
        {
            if (WorkingMessage.IsWorkRunning(this))
            {
                Logger.Warn("Previous discovery is already in process. Ignoring user initiated refresh");
                return;
            }

            lock (DevicesLock)
            {
                // The list is emptied before discovery so stale devices vanish; devices found
                // afterwards are added one by one through AddOrUpdateDevice.
                _devices = new List<ConnectedDeviceViewModel>();
            }

            NotifyDevicesChanged();

            // Both discoveries run at the same time and are not awaited; exceptions that escape
            // them are handed to the logger through DoNotAwait.
            DiscoverBluetoothDevices(shouldShowToasts).DoNotAwait(Logger);
            DiscoverSerialDevices().DoNotAwait(Logger);
        }

        /// <summary>
        /// Unpairs the selected device on a worker thread and then tries the connection again. If
        /// unpairing throws, it shows a configuration error, clears the selection and returns
        /// before reconnecting.
        /// </summary>
        private async Task RetryCreateSerialPort()
        {
            var msg = ProgressMessage.Show(Resources.Retrying, true);
            try
            {
                await Task.Run(() => { _deviceManager.Unpair(SelectedItem.Device, false); });
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                msg.Hide();
                UserNotification.SendError(
                    string.Format(Resources.FailedToConfigureBluetooth, SelectedItem.DeviceName),
                    Resources.ConfigurationFailed);
                SelectedItem = null;
                return;
            }
            finally
            {
                msg.Hide();
            }

            TryConnect(SelectedItem);
        }

        /// <summary>
        /// The only action is OK, which runs OnPairFailAcknowledged to log the failure and clear
        /// the selection.
        /// </summary>
        private void ShowPairFailed()
        {
            UserNotification.SendError(string.Format(Resources.PinFailedMessage, SelectedItem.DeviceName), Resources.PairFailed,
                           UserNotificationAction.ForAction(OnPairFailAcknowledged, Resources.OK));
        }

        /// <summary>
        /// Asks for a PIN in a form overlay. The validator rejects null, empty, whitespace-only and
        /// one-character input, so "7" and "  " fail while "1234" passes.
        /// </summary>
        private void ShowPinFormPrompt(IDeviceInfo selectedItem)
        {
            var dict = new FormDictionary
            {
                new StringFormItem("pin",
                    string.Format(Resources.EnterDevicePin, selectedItem.DeviceName),
                    s =>
                    {
                        if (string.IsNullOrWhiteSpace(s))
                            return false;

                        if (s.Length < 2)
                            return false;

                        return true;
                    })
            };

            var msg = FormOverlayMessage.Show(dict, Resources.EnterPin);
            
            // The entered PIN is read only when the overlay hides, in WhenPinFormMessageHides.
            msg.Hidden += WhenPinFormMessageHides;
        }

        /// <summary>
        /// Shown when Bluetooth port setup is refused for a device that is not yet authenticated.
        /// Enter PIN opens the PIN form; Cancel clears the selection.
        /// </summary>
        private void ShowPinPairRequest(IDeviceInfo selectedItem)
        {
            UserNotification.SendWarning(string.Format(Resources.FailedToPairMessage, selectedItem.DeviceName), Resources.ConnectionFailed,
                               UserNotificationAction.ForAction(
                                   () => { ShowPinFormPrompt(selectedItem); }, Resources.EnterPin),
                               UserNotificationAction.ForAction(() => { SelectedItem = null; }, Resources.Cancel));
        }

        /// <summary>
        /// Ordering: names containing GeodeName come first, sorted by name among themselves; the
        /// rest go by class, Serial before Bluetooth before Uncategorized before any other class,
        /// and by name within one class. For example, a matching Bluetooth device precedes a serial
        /// device, which precedes a non-matching Bluetooth device.
        /// </summary>
        private static int SortDeviceComparison(ConnectedDeviceViewModel a, ConnectedDeviceViewModel b)
        {
            if (a.DeviceName.ToUpperInvariant().Contains(GeodeName))
            {
                if (b.DeviceName.ToUpperInvariant().Contains(GeodeName))
                    return string.Compare(a.DeviceName, b.DeviceName, StringComparison.CurrentCulture);

                return -1;
            }

            if (b.DeviceName.ToUpperInvariant().Contains(GeodeName))
                return 1;

            if (a.DeviceClass == b.DeviceClass)
                return string.Compare(a.DeviceName, b.DeviceName, StringComparison.CurrentCulture);

            if (a.DeviceClass == DeviceClass.Serial)
                return -1;

            if (b.DeviceClass == DeviceClass.Serial)
                return 1;

            if (a.DeviceClass == DeviceClass.Bluetooth)
                return -1;

            if (b.DeviceClass == DeviceClass.Bluetooth)
                return 1;

            if (a.DeviceClass == DeviceClass.Uncategorized)
                return -1;

            if (b.DeviceClass == DeviceClass.Uncategorized)
                return 1;

            // Reached only when both devices belong to different classes outside the three ranked
            // ones; they are then ordered by name alone.
            return string.Compare(a.DeviceName, b.DeviceName, StringComparison.CurrentCulture);
        }

        /// <summary>
        /// An object that is already a ConnectedDeviceViewModel is reused rather than wrapped
        /// again. The two follow-up calls are not awaited, so the returned object may change its
        /// name, address or port after it is listed.
        /// </summary>
        private ConnectedDeviceViewModel ToViewModel(IConnectedDevice device)
        {
            ConnectedDeviceViewModel result;

            if (device is ConnectedDeviceViewModel)
                result = (ConnectedDeviceViewModel) device;
            else
                result = new ConnectedDeviceViewModel(device, this);

            // A missing name or a null address starts a background refresh of the device details.
            if (string.IsNullOrEmpty(device.DeviceName) || device.Address == null)
            {
                Logger.DebugFormatted("Refreshing device {0}", device.DeviceName);
                result.RefreshAsync().DoNotAwait(Logger);
            }

            // Port lookup runs only for authenticated devices that have no known port yet.
            if (string.IsNullOrEmpty(result.LastPortName) && result.IsAuthenticated)
                result.FindPortNameAsync().DoNotAwait(Logger);

            return result;
        }

        /// <summary>
        /// Runs on the UI thread and checks in order. An enabled data provider leads to a
        /// disconnect prompt. Serial devices are set up directly. Other classes are rejected unless
        /// they are Bluetooth, Uncategorized or AppleIap2, or their name contains GeodeName. The
        /// rest get a Bluetooth serial port configured on a worker thread.
        /// </summary>
        private void TryConnect(IConnectedDevice selectedItem, ProgressMessage msg = null)
        {
            _app.BeginInvokeOnUI(
                async () =>
                {
                    if (_deviceManager.CurrentGnssDataProvider != null &&
                        _deviceManager.CurrentGnssDataProvider.IsEnabled)
                    {
                        string currentDevice;
                        // The prompt names the current receiver when there is one; otherwise it
                        // shows port and baud rate, for example "COM4 @ 9600".
                        if (_deviceManager.ReceiverHost.Current != null)
                        {
                            currentDevice = _deviceManager.ReceiverHost.Current.ReceiverName;
                        }
                        else
                        {
                            currentDevice = $"{_deviceManager.CurrentGnssDataProvider.PortName} @ {_deviceManager.CurrentGnssDataProvider.BaudRate}";
                        }

                        var msgText =
                            $"Disconnect from {currentDevice} and connect using {selectedItem.DeviceName}?";

                        Logger.InfoFormatted("User is attempting to connect to a different device. {0}", msgText);

                        // A progress message passed in from PairWithPin is hidden so it does not
                        // cover the confirmation prompt.
                        msg?.Hide();

                        UserNotification.SendWarning(msgText,
                            Resources.ExistingConnection,
                            UserNotificationAction.ForAction(() => DisconnectExisting().DoNotAwait(Logger),
                                Resources.ChangeConnection),
                            UserNotificationAction.NoOp(Resources.Cancel));

                        return;
                    }


                    if (selectedItem.DeviceClass == DeviceClass.Serial)
                    {
                        // Pending discoveries are stopped before the device is set up.
                        _deviceManager.AbortPendingDiscoveries();
                        _deviceManager.SetupConnectedDevice(selectedItem);
                        msg?.Hide();
                        ToastNotification.SendSuccess(
                            string.Format(Resources.DeviceConfigureSuccess, selectedItem.DeviceName, selectedItem.LastPortName),
                            Resources.PortConfigurationSuccess);

                        // The screen message carries the chosen device and port back to whoever
                        // showed the screen; hiding it closes the screen.
                        _currentMessage.Device = selectedItem;
                        _currentMessage.PortName = selectedItem.LastPortName;
                        _currentMessage.Hide();
                        return;
                    }

                    if (selectedItem.DeviceClass != DeviceClass.Bluetooth &&
                        selectedItem.DeviceClass != DeviceClass.Uncategorized &&
                        selectedItem.DeviceClass != DeviceClass.AppleIap2 &&
                        !selectedItem.DeviceName.ToUpperInvariant().Contains(GeodeName))
                    {
                        msg?.Hide();
                        UserNotification.SendWarning(selectedItem.DeviceClass.ToString(),
                            Resources.InvalidDeviceClass, () => { SelectedItem = null; });

                        return;
                    }


                    // The message passed in from PairWithPin is reused; a new one is created only
                    // for a direct selection.
                    if (msg == null)
                        msg = ProgressMessage.Show(string.Format(Resources.ConnectingTo_Format,
                            selectedItem.DeviceName));

                    try
                    {
                        await Task.Run(() =>
                        {
                            try
                            {
                                _deviceManager.AbortPendingDiscoveries();
                                // Returns the port name that becomes LastPortName and is written
                                // into the screen message below.
                                var portName = _deviceManager.ConfigureBluetoothSerialPort(selectedItem);
                                msg.Hide();

                                ToastNotification.SendSuccess(
                                    string.Format(Resources.SuccessfullyConfiguredPort,
                                        selectedItem.DeviceName, portName),
                                    Resources.BluetoothConfigurationSuccess);

                                selectedItem.LastPortName = portName;
                                _currentMessage.Device = selectedItem;
                                _currentMessage.PortName = portName;
                                _deviceManager.SetupConnectedDevice(selectedItem);
                                _currentMessage.Hide();
                                // Kept so UpdateConfiguredDevice re-adds this device after the
                                // next discovery.
                                _configuredDevice = selectedItem;
                            }
                            catch (InvalidOperationException ex)
                            {
                                Logger.Warn(ex.Message, ex);
                                msg.Hide();
                                UserNotification.SendError(
                                    string.Format(Resources.FailedToConfigureBluetooth, selectedItem.DeviceName),
                                    Resources.ConfigurationFailed,
                                    UserNotificationAction.ForAction(() => { SelectedItem = null; }, Resources.OK),
                                    UserNotificationAction.ForAction(
                                        () => RetryCreateSerialPort().DoNotAwait(Logger),
                                        Resources.Retry));
                            }
                            catch (UnauthorizedAccessException ex)
                            {
                                msg.Hide();

                                // Access is refused. An unauthenticated device goes into the
                                // PIN-pairing flow; an authenticated one gets a warning and the
                                // selection is cleared.
                                if (!selectedItem.IsAuthenticated)
                                {
                                    ShowPinPairRequest(selectedItem);
                                }
                                else
                                {
                                    Logger.ErrorFormatted("{0} is paired but the serial com port could not be created",
                                        selectedItem.DeviceName);
                                    Logger.Error(ex.Message, ex);
                                    UserNotification.SendWarning(
                                        string.Format(Resources.FailedToConfigureBluetoothPort, selectedItem.DeviceName),
                                        Resources.ConfigurationFailed);
                                    SelectedItem = null;
                                }
                            }
                        });
                    }
                    finally
                    {
                        // The progress message is hidden only if no branch has already asked for
                        // it to be hidden, so the overlay is always closed when the attempt ends,
                        // including when an exception escapes.
                        if (!msg.IsHideRequested)
                        {
                            msg.Hide();
                        }
                    }
                });
        }

        /// <summary>
        /// Runs after each discovery finishes. The "no devices" toast appears only when neither
        /// discovery is still running and the list is empty, so the first discovery to finish stays
        /// silent while the other is still running.
        /// </summary>
        private void UpdateConfiguredDevice()
        {
            if (_cleaned)
            {
                Logger.Debug(
                    "View model was already cleaned so no need to show discovered devices");
                return;
            }

            if (_configuredDevice != null)
                AddOrUpdateDevice(_configuredDevice);

            if (!DiscoveringBluetooth && !DiscoveringSerial && Devices.Count == 0)
                ToastNotification.SendError(Resources.NoGNSSDevicesFound, Resources.DiscoverFailed);
        }

        /// <summary>
        /// May be raised on the manager's thread; the lock in AddOrUpdateDevice covers that.
        /// </summary>
        private void WhenDeviceDetectedAsync(object sender, ConnectedDeviceEventArgs e)
        {
            AddOrUpdateDevice(e.Device);
        }

        private void WhenPinFormMessageHides(object sender, EventArgs e)
        {
            var msg = (FormOverlayMessage) sender;
            // Unsubscribed at once, so each overlay is handled a single time.
            msg.Hidden -= WhenPinFormMessageHides;

            if (msg.Result == MessageResult.OK)
            {
                // Read back through the same "pin" key under which ShowPinFormPrompt created the
                // form item.
                var pin = (StringFormItem) msg.Data["pin"];

                PairWithPin(pin.Value).DoNotAwait(Logger);
            }
            else
            {
                Logger.InfoFormatted("PIN entry aborted");
                // Closing the form without OK abandons pairing and clears the selection so another
                // device can be chosen.
                SelectedItem = null;
            }
        }
    }
}
