using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Geode.Core.Model;
using Geode.Core.Properties;
using Geode.Core.ViewModel.Messaging;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Ntrip;
using GARRINIX.Positioning;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// The app's hub, one instance for the app's life: the configured device and its connection,
    /// the menu, and the correction indicator the toolbar shows. Property changes are raised on the
    /// UI thread, since the receiver's events arrive on other threads.
    /// </summary>
    public class MainViewModel : UIDispatcherViewModelBase
    {
        #region Fields

        private readonly IDataStorage _dataStorage;
        private readonly IDeviceManager _deviceManager;
        private readonly ILogger _logger;
        private readonly IMenuService _menuService;
        private ConfiguredDeviceViewModel _configuredDeviceInfo;
        private string _correctionIndicatorColor = ColorCodes.Transparent;
        private GeodeIcon _correctionIndicatorIcon;
        private string _correctionIndicatorText = string.Empty;
        /// <summary>
        /// The receiver whose events are hooked; kept so they can be unhooked when the host's
        /// current receiver changes.
        /// </summary>
        private IGnssReceiver _receiver;

        #endregion

        #region Constructors

        public MainViewModel(IDeviceManager deviceManager, IDataStorage dataStorage, IMenuService menuService,
            ILogger logger)
        {
            _deviceManager = deviceManager;
            _dataStorage = dataStorage;
            _menuService = menuService;
            _logger = logger;

            MenuItems = new ObservableCollection<IMenuItem>();

            _menuService.ItemsChanged += WhenMenuItemsChange;
            _deviceManager.ReceiverHost.CurrentGnssDeviceChanged += WhenCurrentGnssDeviceChanges;
            _deviceManager.CurrentDataProviderIsEnabledChanged += WhenDataProviderIsEnabledChanges;

            UpdateMenuItems();
            UpdateConfiguredDevice();
            HookReceiver();
            UpdateCorrectionIndicator();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The device saved as the last one used, or null while none has been set up.
        /// </summary>
        public ConfiguredDeviceViewModel ConfiguredDeviceInfo
        {
            get => _configuredDeviceInfo;
            private set => Set(ref _configuredDeviceInfo, value);
        }

        /// <summary>
        /// A "#RRGGBB" colour from ColorCodes telling how far the corrections have taken the fix.
        /// </summary>
        public string CorrectionIndicatorColor
        {
            get => _correctionIndicatorColor;
            private set => Set(ref _correctionIndicatorColor, value);
        }

        /// <summary>
        /// None hides the indicator.
        /// </summary>
        public GeodeIcon CorrectionIndicatorIcon
        {
            get => _correctionIndicatorIcon;
            private set => Set(ref _correctionIndicatorIcon, value);
        }

        public string CorrectionIndicatorText
        {
            get => _correctionIndicatorText;
            private set => Set(ref _correctionIndicatorText, value);
        }

        /// <summary>
        /// One item per entry of the menu service, rebuilt whenever its entries change.
        /// </summary>
        public ObservableCollection<IMenuItem> MenuItems { get; }

        /// <summary>
        /// The current receiver when it runs an NTRIP client, otherwise null.
        /// </summary>
        public INtripDevice NtripDevice => _deviceManager.ReceiverHost.Current as INtripDevice;

        #endregion

        #region Methods

        /// <summary>
        /// Shows the device connection screen. When it closes on a newly chosen device, that device
        /// is saved as the last one used and becomes the configured device.
        /// </summary>
        public void ShowDeviceSetupScreen(bool isFirstTimeConnection = true)
        {
            var message = new DeviceConnectionScreenMessage
            {
                Device = ConfiguredDeviceInfo?.DeviceInfo,
                IsFirstTimeConnection = isFirstTimeConnection
            };
            message.Hidden += WhenDeviceSetupScreenHides;
            message.Show();
        }

        public void ShowNtripInfo()
        {
            new NtripInfoMessage(this).Show();
        }

        private async Task ConnectAsync(ConfiguredDeviceViewModel device)
        {
            var msg = ProgressMessage.Show(string.Format(Resources.ConnectingTo_Format, device.DeviceName));

            try
            {
                await Task.Run(() => _deviceManager.OpenConnection(device));
                msg.Hide();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                msg.Hide();
                UserNotification.SendError(ex.Message, Resources.ConnectionFailed);
            }
        }

        private async Task DisconnectAsync()
        {
            var msg = ProgressMessage.Show(Resources.Disconnecting);

            try
            {
                await Task.Run(() => _deviceManager.CloseConnection());
                msg.Hide();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                msg.Hide();
                ToastNotification.SendError(Resources.FailedToDisconnect, Resources.DisconnectionFailed);
            }
        }

        /// <summary>
        /// RTK fixed is green, RTK float amber, a differential fix blue; red means the corrections
        /// are not (yet) applied to the fix.
        /// </summary>
        private static string GetFixColor(FixQuality fixQuality)
        {
            switch (fixQuality)
            {
                case FixQuality.RTK:
                    return ColorCodes.Green;

                case FixQuality.RTKFloat:
                    return ColorCodes.Amber;

                case FixQuality.DGPS:
                case FixQuality.WAAS:
                    return ColorCodes.MaterialBlue;

                default:
                    return ColorCodes.MaterialRed;
            }
        }

        private void HookReceiver()
        {
            _receiver = _deviceManager.ReceiverHost.Current;
            if (_receiver == null)
            {
                return;
            }

            _receiver.GnssFixQualityChanged += WhenFixQualityChanges;

            if (_receiver is HemisphereReceiver hemisphereReceiver)
            {
                hemisphereReceiver.CorrectionSourceChange += WhenCorrectionSourceChanges;
            }

            if (_receiver is INtripDevice ntripDevice)
            {
                ntripDevice.NtripController.StateChanged += WhenNtripStateChanges;
            }
        }

        private void SetCorrectionIndicator(string text, string color, GeodeIcon icon)
        {
            CorrectionIndicatorText = text;
            CorrectionIndicatorColor = color;
            CorrectionIndicatorIcon = icon;
        }

        private void UnhookReceiver()
        {
            if (_receiver == null)
            {
                return;
            }

            _receiver.GnssFixQualityChanged -= WhenFixQualityChanges;

            if (_receiver is HemisphereReceiver hemisphereReceiver)
            {
                hemisphereReceiver.CorrectionSourceChange -= WhenCorrectionSourceChanges;
            }

            if (_receiver is INtripDevice ntripDevice)
            {
                ntripDevice.NtripController.StateChanged -= WhenNtripStateChanges;
            }

            _receiver = null;
        }

        /// <summary>
        /// Reuses the configured device view model when there is one, pointing it at the saved
        /// device, so the toolbar's bindings stay attached.
        /// </summary>
        private void UpdateConfiguredDevice()
        {
            var deviceInfo = _dataStorage.GetLastDeviceInfo();
            if (deviceInfo == null)
            {
                return;
            }

            if (ConfiguredDeviceInfo == null)
            {
                var device = new ConfiguredDeviceViewModel(
                    new SerialPortConnectedDevice(_deviceManager, deviceInfo, _logger), _deviceManager);
                device.Selected += WhenConfiguredDeviceSelected;
                ConfiguredDeviceInfo = device;
                return;
            }

            ConfiguredDeviceInfo.DeviceInfo.UpdateDevice(deviceInfo);
            ConfiguredDeviceInfo.RaiseBaudRateChanged();
            RaisePropertyChanged(nameof(ConfiguredDeviceInfo));
        }

        /// <summary>
        /// Only a Hemisphere receiver reports its correction source, so for any other receiver, or
        /// none, or one that is disabled, the indicator is hidden. A started NTRIP client wins over
        /// the reported source.
        /// </summary>
        private void UpdateCorrectionIndicator()
        {
            var receiver = _deviceManager.ReceiverHost.Current as HemisphereReceiver;
            if (receiver == null || !receiver.IsEnabled)
            {
                SetCorrectionIndicator(string.Empty, ColorCodes.Transparent, GeodeIcon.None);
                return;
            }

            var fixColor = GetFixColor(receiver.FixQuality);

            switch (receiver.NtripController.State)
            {
                case NtripState.Connecting:
                    SetCorrectionIndicator("NTRIP", ColorCodes.Orange, GeodeIcon.NetworkRtk);
                    return;

                case NtripState.CorrectionsApplied:
                    SetCorrectionIndicator("NTRIP", fixColor, GeodeIcon.NetworkRtk);
                    return;
            }

            switch (receiver.ActiveCorrectionSource)
            {
                case CorrectionSourceType.SBAS:
                    SetCorrectionIndicator("SBAS", fixColor, GeodeIcon.Gnss);
                    break;

                case CorrectionSourceType.ATLAS:
                    SetCorrectionIndicator("Atlas", fixColor, GeodeIcon.Gnss);
                    break;

                case CorrectionSourceType.BEIDOU:
                    SetCorrectionIndicator("BeiDou", fixColor, GeodeIcon.Gnss);
                    break;

                case CorrectionSourceType.ALTPPP:
                case CorrectionSourceType.B2BPPP:
                    SetCorrectionIndicator("PPP", fixColor, GeodeIcon.Gnss);
                    break;

                case CorrectionSourceType.NTRIP_CONNECTING:
                    SetCorrectionIndicator("NTRIP", ColorCodes.Orange, GeodeIcon.NetworkRtk);
                    break;

                case CorrectionSourceType.NTRIP:
                    SetCorrectionIndicator("NTRIP", fixColor, GeodeIcon.NetworkRtk);
                    break;

                case CorrectionSourceType.CMR:
                case CorrectionSourceType.DFX:
                case CorrectionSourceType.EDIF:
                case CorrectionSourceType.ROX:
                case CorrectionSourceType.RTCM2:
                case CorrectionSourceType.RTCM3:
                case CorrectionSourceType.RTCM_23:
                case CorrectionSourceType.ARTK:
                    // Corrections from a base station, e.g. over radio.
                    SetCorrectionIndicator(receiver.ActiveCorrectionSource.ToString().Replace('_', ' '), fixColor,
                        GeodeIcon.CpsBaseStationOn);
                    break;

                default:
                    SetCorrectionIndicator(string.Empty, ColorCodes.Transparent, GeodeIcon.None);
                    break;
            }
        }

        private void UpdateMenuItems()
        {
            MenuItems.Clear();

            foreach (var entry in _menuService.Items)
            {
                MenuItems.Add(new MenuItem(item =>
                {
                    // The chosen item becomes the only selected one.
                    foreach (var menuItem in MenuItems)
                    {
                        menuItem.IsSelected = menuItem == item;
                    }

                    entry.Action(item)?.Show();
                }, entry.Key, entry.DisplayText, entry.Icon));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Selecting the configured device connects it, or disconnects it when connected. The
        /// selection is cleared straight away so the next tap raises Selected again.
        /// </summary>
        private void WhenConfiguredDeviceSelected(object sender, EventArgs e)
        {
            var device = (ConfiguredDeviceViewModel) sender;
            device.IsSelected = false;

            if (device.IsConnected)
            {
                DisconnectAsync().DoNotAwait(_logger);
            }
            else
            {
                ConnectAsync(device).DoNotAwait(_logger);
            }
        }

        private void WhenCorrectionSourceChanges(object sender, EventArgs e)
        {
            UpdateCorrectionIndicator();
        }

        private void WhenCurrentGnssDeviceChanges(object sender, EventArgs e)
        {
            UnhookReceiver();
            HookReceiver();
            UpdateCorrectionIndicator();
        }

        private void WhenDataProviderIsEnabledChanges(object sender, bool e)
        {
            RaisePropertyChanged(nameof(ConfiguredDeviceInfo));
            UpdateCorrectionIndicator();
        }

        /// <summary>
        /// Backing out leaves the message's device as it was passed in, so only a newly chosen
        /// device is saved.
        /// </summary>
        private void WhenDeviceSetupScreenHides(object sender, EventArgs e)
        {
            var message = (DeviceConnectionScreenMessage) sender;
            message.Hidden -= WhenDeviceSetupScreenHides;

            if (message.Device == null || message.Device == ConfiguredDeviceInfo?.DeviceInfo)
            {
                return;
            }

            _dataStorage.SetLastDevice(message.Device);
            UpdateConfiguredDevice();
        }

        private void WhenFixQualityChanges(object sender, GnssFixQualityChangedEventArgs e)
        {
            UpdateCorrectionIndicator();
        }

        private void WhenMenuItemsChange(object sender, EventArgs e)
        {
            UpdateMenuItems();
        }

        private void WhenNtripStateChanges(object sender, EventArgs e)
        {
            UpdateCorrectionIndicator();
        }

        #endregion
    }
}
