/*
 * Presents a serial-port device as the configured GNSS device and tracks its connection and
 * battery state. The constructor subscribes to three device-manager events, and each handler calls
 * InvalidateConnection. InvalidateConnection sets DeviceInfo.IsConnected from the current data
 * provider, attaches the battery handler to the current receiver's NMEA processor, and announces
 * the connection-related properties. Each battery message stores BatteryInfo, computes a fill
 * value and announces the battery properties. Cleanup detaches the manager events and the
 * receiver's battery handler.
 */
using System;
using System.Linq.Expressions;
using Geode.Core.Model;
using Geode.Core.ViewModel.Profiles;
using GalaSoft.MvvmLight;
using SELVEREN.Common.Logging;
using GARRINIX;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Nmea;
using AsyncAwaitBestPractices;

namespace Geode.Core.ViewModel
{
    public class ConfiguredDeviceViewModel : ConnectedDeviceViewModel
    {
        public ConfiguredDeviceViewModel(
            SerialPortConnectedDevice device, IDeviceManager manager)
            : base(device, null)
        {
            DeviceInfo = device;
            _deviceManager = manager;

            _deviceManager.ReceiverHost.CurrentGnssDeviceChanged += WhenCurrentGnssDeviceChanges;
            _deviceManager.CurrentGnssDataProviderChanged += WhenDataProviderChanges;
            _deviceManager.CurrentDataProviderIsEnabledChanged += WhenDataProvidedEnabledChanges;

            InvalidateConnection();
        }

        public override string Address
        {
            get
            {
                // Falls back to "port @ baud" when the base address is empty, or names a COM port
                // without an "@" part. For example, "COM3" with LastPortName COM3 and BaudRate
                // 115200 gives "COM3 @ 115200".
                if (string.IsNullOrEmpty(base.Address) ||
                    (base.Address.Contains("COM") && !base.Address.Contains("@")))
                {
                    return string.Format("{0} @ {1}", LastPortName, BaudRate);
                }

                return base.Address;
            }
        }

        public int BatteryFill
        {
            get => _batteryFill;
            set => Set(ref _batteryFill, value);
        }

        /// <summary>
        /// Both Fault and Unknown count as an error. With no battery info, both comparisons are
        /// false.
        /// </summary>
        public override bool BatteryHasError => BatteryInfo?.Status == BatteryState.Fault 
                                                || BatteryInfo?.Status == BatteryState.Unknown;

        public BatteryInfo BatteryInfo
        {
            get => _batteryInfo;
            set => Set(ref _batteryInfo, value);
        }

        /// <summary>
        /// Requires both a connection and at least one received battery message.
        /// </summary>
        public override bool BatteryIsAvailable => IsConnected && BatteryInfo != null;

        public override bool BatteryIsCharging => BatteryInfo?.Status == BatteryState.OnCharge;

        [System.ComponentModel.Localizable(false)]
        public override string BatteryPercentage => BatteryInfo != null ? $"{BatteryInfo.Percentage}%" : string.Empty;

        public SerialPortConnectedDevice DeviceInfo { get; }

        public override bool IsConnected
        {
            get
            {
                // An enabled data provider counts as connected even when the base device reports
                // otherwise.
                if (_deviceManager.CurrentGnssDataProvider != null &&
                    _deviceManager.CurrentGnssDataProvider.IsEnabled)
                {
                    return true;
                }

                return base.IsConnected;
            }
        }

        /// <summary>
        /// Gets the current receiver.
        /// </summary>
        public IGnssReceiver Receiver => _deviceManager.ReceiverHost.Current;

        /// <summary>
        /// Gets the name of the receiver.
        /// </summary>
        public string ReceiverName
        {
            get
            {
                // Falls back to the localized Unknown when there is no host or no current
                // receiver.
                if (_deviceManager.ReceiverHost != null
                    && _deviceManager.ReceiverHost.Current != null)
                {
                    return _deviceManager.ReceiverHost.Current.ReceiverName;
                }

                return Properties.Resources.Unknown;
            }
        }

        /// <summary>
        /// Cleans up references and events from the Device Manager
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            _deviceManager.ReceiverHost.CurrentGnssDeviceChanged -= WhenCurrentGnssDeviceChanges;
            _deviceManager.CurrentGnssDataProviderChanged -= WhenDataProviderChanges;
            _deviceManager.CurrentDataProviderIsEnabledChanged -= WhenDataProvidedEnabledChanges;
            // Receiver's event forwards to Receiver.NmeaProcessor's, where InvalidateConnection
            // attaches.
            if (Receiver != null)
            {
                Receiver.BatteryInfoReceived -= OnBatteryInfoReceived;
            }
        }


        /// <summary>
        /// Invalidates the connection information and updates the UI
        /// </summary>
        private void InvalidateConnection()
        {
            // Without a data provider, the device is marked as disconnected.
            if (_deviceManager.CurrentGnssDataProvider != null)
            {
                DeviceInfo.IsConnected =
                    _deviceManager.CurrentGnssDataProvider.IsEnabled;
            }
            else
            {
                DeviceInfo.IsConnected = false;
            }

            if (Receiver != null)
            {
                // Removing the handler before adding it keeps at most one subscription on this
                // processor when InvalidateConnection runs again for the same receiver.
                Receiver.NmeaProcessor.BatteryInfoReceived -= OnBatteryInfoReceived;
                Receiver.NmeaProcessor.BatteryInfoReceived += OnBatteryInfoReceived;
            }

            RaisePropertyChanged(() => IsConnected);
            RaisePropertyChanged(() => IsDiscovered);
            RaisePropertyChanged(() => ReceiverName);
            RaisePropertyChanged(() => BatteryIsAvailable);
        }

        private void OnBatteryInfoReceived(object sender, BatteryInfoReceivedEventArgs e)
        {
            BatteryInfo = e.BatteryInfo;
            SetBatteryFill();
            RaisePropertyChanged(() => BatteryIsAvailable);
            RaisePropertyChanged(() => BatteryPercentage);
            RaisePropertyChanged(() => BatteryIsCharging);
            RaisePropertyChanged(() => BatteryIsFaulty);
            RaisePropertyChanged(() => BatteryHasError);
        }

        /// <summary>
        /// Raises the baud rate changed event.
        /// </summary>
        public void RaiseBaudRateChanged()
        {
            // Announces the properties that depend on the baud rate, including Address, whose
            // fallback text contains the baud rate.
            RaisePropertyChanged(() => BaudRate);
            RaisePropertyChanged(() => DeviceName);
            RaisePropertyChanged(() => IsConnected);
            RaisePropertyChanged(() => Address);
        }

        private void SetBatteryFill()
        {
            // With no battery info, the previous fill value is kept.
            if (BatteryInfo != null)
            {
                // Scales the percentage to a truncated value out of 28. For example, 75% gives
                // 0.75 * 28 = 21.
                double batteryFillPercentage = BatteryInfo.Percentage / 100.0;
                BatteryFill = (int)(28 * 
                    batteryFillPercentage);
            }
        }

        private void WhenCurrentGnssDeviceChanges(object sender, EventArgs e)
        {
            InvalidateConnection();
        }

        private void WhenDataProvidedEnabledChanges(object sender, bool e)
        {
            InvalidateConnection();
        }

        private void WhenDataProviderChanges(object sender, EventArgs e)
        {
            InvalidateConnection();
        }

        /// <summary>
        /// Supplies the receiver host, the current data provider and the three events this view
        /// model follows.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        private int _batteryFill;
        private BatteryInfo _batteryInfo;
    }
}
