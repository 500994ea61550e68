/*
 * Wraps an IConnectedDevice for display in a list. It passes most properties straight through to
 * the device and derives display flags from its timestamps and name. Setting IsSelected to true,
 * directly or through SelectCommand, makes this item the parent's SelectedItem and raises
 * Selected. FindPortNameAsync and RefreshAsync show a working message and do the device calls on a
 * background task. They set the _findingPorts and _refreshing flags that IsWorking combines, and
 * Cleanup clears both flags, which also ends a running refresh loop early.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELVEREN.Common.Logging;
using Geode.Core.Model;
using Mvvm.Core;
using Mvvm.Core.Notification;

namespace Geode.Core.ViewModel
{
    public class ConnectedDeviceViewModel : UIDispatcherViewModelBase, IConnectedDevice
    {
        /// <summary>
        /// Owning list, which receives this item as SelectedItem on selection and supplies Logger;
        /// the design-time constructor leaves it null.
        /// </summary>
        private readonly IListViewModel<ConnectedDeviceViewModel> _parent;
        private bool _findingPorts;
        private bool _isSelected;
        private bool _refreshing;
        private ICommand _selectCommand;

        public ConnectedDeviceViewModel(IConnectedDevice device, IListViewModel<ConnectedDeviceViewModel> parent)
        {
            Device = device;
            _parent = parent;
        }

        public ConnectedDeviceViewModel()
        {
            // Only valid at design time; outside the designer this throws, so real instances must
            // use the two-argument constructor.
            if (!IsInDesignMode) throw new InvalidOperationException("Constructor should only be used for design mode");

            Device = new TestDevice
            {
                DeviceName = "Test Name",
                Address = "Address",
                LastUsed = DateTime.Now
            };
        }

        public virtual string Address => Device.Address;

        public virtual bool BatteryHasError => false;
        public virtual bool BatteryIsAvailable => false;
        public virtual bool BatteryIsCharging => false;
        public virtual bool BatteryIsFaulty => false;
        public virtual string BatteryPercentage => null;

        public int BaudRate => Device.BaudRate;

        public IConnectedDevice Device { get; }

        public DeviceClass DeviceClass => Device.DeviceClass;

        public string DeviceName => Device.DeviceName;

        public bool HasComPort => !string.IsNullOrWhiteSpace(Device.LastPortName);

        public bool IsAuthenticated => Device.IsAuthenticated;

        public virtual bool IsConnected => Device.IsConnected;

        public bool IsDiscovered
        {
            get
            {
                if (IsConnected) return true;
                // Counts as discovered when seen within the last 60 seconds, e.g. LastSeen 30 s
                // ago gives true and 90 s ago gives false, unless the device is connected.
                if (Device.LastSeen > DateTime.Now.Subtract(TimeSpan.FromSeconds(60))) return true;
                return false;
            }
        }

        public bool IsSelected
        {
                get { return _isSelected; }
            set
            {
                // Set returns true only when the value actually changes, so setting true twice
                // notifies the parent and raises Selected once, and setting false raises neither.
                if (Set(ref _isSelected, value) && value)
                {
                    if (_parent != null)
                        _parent.SelectedItem = this;
                    RaiseSelected();
                }
            }
        }

        public bool IsSerial => DeviceClass == DeviceClass.Serial;

        public bool IsWorking => _findingPorts || _refreshing;

        public string LastPortName
        {
            get { return Device.LastPortName; }
            set
            {
                Device.LastPortName = value;
                RaisePropertyChanged();
            }
        }

        public DateTime LastSeen => Device.LastSeen;

        public DateTime LastUsed => Device.LastUsed;
        public ILogger Logger => _parent.Logger;

        /// <summary>
        ///     The command to select this device
        /// </summary>
        public ICommand SelectCommand => _selectCommand ?? (_selectCommand = new RelayCommand(Select));

        public bool ShowClass
        {
            get
            {
                // True when the name with colons removed equals Address, e.g. DeviceName
                // "00:1A:2B" and Address "001A2B"; an empty name gives false.
                if (!string.IsNullOrEmpty(Device.DeviceName) && Device.DeviceName.Replace(":", string.Empty) == Address)
                    return true;
                return false;
            }
        }

        public bool WasUsedPreviously
        {
            get
            {
                // A default LastUsed means never used; otherwise it must fall within the last 365
                // days.
                if (default(DateTime) != LastUsed && DateTime.Now.Subtract(TimeSpan.FromDays(365)) <= LastUsed)
                    return true;
                return false;
            }
        }

        public event EventHandler Selected;

        public override void Cleanup()
        {
            base.Cleanup();
            // Clearing _refreshing makes a RefreshAsync loop in progress break at its next check.
            _refreshing = false;
            _findingPorts = false;
        }

        public string FindPortName() => Device.FindPortName();

        public async Task FindPortNameAsync()
        {
            _findingPorts = true;
            var msg = WorkingMessage.Send(Device);
            // The lookup runs only for an authenticated device; otherwise a warning is logged, but
            // the message is still hidden and the flag reset below.
            if (Device.IsAuthenticated)
                await Task.Run(() =>
                {
                    var name = Device.FindPortName();

                    // FindPortName is expected to have updated Device.LastPortName, so bindings
                    // are told to reread LastPortName and HasComPort only when a name came back.
                    if (!string.IsNullOrEmpty(name))
                    {
                        RaisePropertyChanged(() => LastPortName);
                        RaisePropertyChanged(() => HasComPort);
                    }
                });
            else
                Logger.Warn("Cannot find a port name when device is not authenticated");

            msg.Hide();
            _findingPorts = false;
            RaisePropertyChanged(() => IsWorking);
        }

        protected virtual void RaiseSelected()
        {
            Selected?.Invoke(this, EventArgs.Empty);
        }

        public void Refresh() => Device.Refresh();

        public async Task RefreshAsync()
        {
            _refreshing = true;
            var msg = WorkingMessage.Send(this);
            var watch = Stopwatch.StartNew();

            var name = DeviceName;
            long elapsed = 0;
            await
                Task.Run(() =>
                {
                    Device.Refresh();

                    // Polls every 10 ms until the name changes or elapsed reaches 3200. elapsed
                    // grows only when the stopwatch passes 1000 ms, which also triggers another
                    // Refresh. So an unchanged name adds about 1010 per cycle and the loop stops
                    // after the fourth cycle, roughly 4 s.
                    while (name == DeviceName && elapsed < 3200)
                    {
                        // Lets Cleanup end the wait without waiting for the time limit.
                        if (!_refreshing) break;

                        Task.Delay(10).Wait();

                        if (watch.ElapsedMilliseconds > 1000)
                        {
                            Device.Refresh();
                            elapsed += watch.ElapsedMilliseconds;
                            watch.Restart();
                        }
                    }
                });
            // DeviceName and ShowClass are read from the device, so bindings are notified once the
            // background work has finished.
            RaisePropertyChanged(() => DeviceName);
            RaisePropertyChanged(() => ShowClass);
            msg.Hide();
            // elapsed holds only completed one-second cycles, so a name that changes within the
            // first second is logged as 0 ms.
            Logger.DebugFormatted("Refreshed {0} -> {1} in {2} ms", name, DeviceName, elapsed);
            _refreshing = false;
            RaisePropertyChanged(() => IsWorking);
        }

        protected virtual void Select()
        {
            IsSelected = true;
        }

        #region Nested type: TestDevice

        /// <summary>
        /// Design-time device with settable display values; FindPortName and Refresh throw
        /// NotSupportedException, so the async methods cannot be used on a design instance.
        /// </summary>
        private class TestDevice : IConnectedDevice
        {
            #region IConnectedDevice Members

            public string Address { get; set; }
            public int BaudRate { get; }
            public DeviceClass DeviceClass { get; }
            public string DeviceName { get; set; }
            public bool IsAuthenticated { get; }
            public bool IsConnected { get; }
            public string LastPortName { get; set; }
            public DateTime LastSeen { get; }
            public DateTime LastUsed { get; set; }

            #endregion

            public string FindPortName() => throw new NotSupportedException();
            public void Refresh() => throw new NotSupportedException();
        }

        #endregion
    }
}
