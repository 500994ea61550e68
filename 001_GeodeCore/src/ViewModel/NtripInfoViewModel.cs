/*
 * Drives the NTRIP status screen. On load it takes the NTRIP device from the parent MainViewModel
 * and subscribes to the controller's status log, the start button's label changes and, for NMEA
 * devices, incoming sentences. It then replays recent log entries into a lazily created console.
 * Live log events append to the console and refresh the byte count, GNS and GGA sentences fill the
 * differential fields, and the toggle command runs the start button's action off the UI thread.
 * Cleanup, also reached through Cancel, tears down the console and removes the handlers OnLoad
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Nmea;
using GARRINIX.Ntrip;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using LogLevel = GARRINIX.Ntrip.LogLevel;

namespace Geode.Core.ViewModel
{
    public class NtripInfoViewModel : ScreenViewModel<NtripInfoMessage>
    {
        private readonly IApplication _app;
        private readonly ILogger _logger;

        private ICommand _cancelCommand;
        private ConsoleViewModel _consoleViewModel;
        private NtripInfoMessage _currentMessage;
        private string _diffAge;
        private string _diffStatus;
        private string _diffUsed;
        private MainViewModel _mainViewModel;
        /// <summary>
        /// Device whose controller events this screen listens to; UnhookNtripDevice removes the
        /// handlers but leaves the field assigned.
        /// </summary>
        private INtripDevice _ntripDevice;
        private ICommand _toggleNtripCommand;

        public NtripInfoViewModel(IApplication app, ILogger logger)
        {
            _app = app;
            _logger = logger;
        }

        /// <summary>
        /// Falls back to 0 when no device is attached; the view only learns of new values when
        /// OnLogStatusChanged raises the change.
        /// </summary>
        public int BytesReceived => _ntripDevice?.NtripController.TotalBytesReceived ?? 0;

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));

        /// <summary>
        /// Created on first access; Cleanup sets the field back to null, so the next load builds a
        /// fresh console.
        /// </summary>
        public ConsoleViewModel ConsoleViewModel => _consoleViewModel ?? (_consoleViewModel = new ConsoleViewModel(_app, _logger));

        public string DiffAge
        {
            get { return _diffAge; }
            set { Set(ref _diffAge, value); }
        }

        public string DiffStatus
        {
            get { return _diffStatus; }
            set { Set(ref _diffStatus, value); }
        }

        public string DiffUsed
        {
            get { return _diffUsed; }
            set { Set(ref _diffUsed, value); }
        }

        /// <summary>
        /// Mirrors the checked state of the controller's start button parameter, and is false with
        /// no device; refreshed from OnLabelChanged and after each toggle.
        /// </summary>
        public bool IsNtripStarted => _ntripDevice?.NtripController.StartNtripConfiguration.StartButtonParameter.IsChecked ?? false;

        public MainViewModel MainViewModel
        {
            get { return _mainViewModel; }
            set { Set(ref _mainViewModel, value); }
        }

        /// <summary>
        /// The label is read straight from the controller's start button parameter, with a fixed
        /// fallback when no device is attached.
        /// </summary>
        public string NtripButtonText => _ntripDevice?.NtripController.StartNtripConfiguration.StartButtonParameter.Label ?? "Disabled";

        public ICommand ToggleNtripCommand => _toggleNtripCommand ?? (_toggleNtripCommand = new RelayCommand(ToggleNtrip));

        private void AppendLog(Tuple<DateTime, LogLevel, string> item, bool lagAppend = true)
        {
            // Debug entries never reach the console; the Debug colour in ToColor is that of the
            // AdvancedDebug entries, such as the bytes received.
            if (item.Item2 == LogLevel.Debug)
            {
                return;
            }

            // Each line is prefixed with the entry time to the millisecond, for example
            // 14:03:07.250, and coloured by its level through ToColor.
            ConsoleViewModel.AppendText($"{item.Item1:HH:mm:ss.fff} {item.Item3}{Environment.NewLine}", ToColor(item.Item2), true, lagAppend);
        }

        private void Cancel()
        {
            _currentMessage.Hide();
            Cleanup();
        }

        public override void Cleanup()
        {
            base.Cleanup();

            if (_consoleViewModel != null)
            {
                _consoleViewModel.IsVisible = false;
                _consoleViewModel.Cleanup();
                _consoleViewModel = null;
            }

            UnhookNtripDevice();
        }

        /// <summary>
        /// Both dependent properties read the same start button parameter, so they are refreshed
        /// together.
        /// </summary>
        private void OnLabelChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => NtripButtonText);
            RaisePropertyChanged(() => IsNtripStarted);
        }

        public override void OnLoad(NtripInfoMessage message)
        {
            _currentMessage = message;
            MainViewModel = message.Parent;

            ConsoleViewModel.IsVisible = true;

            // Covers a second load without a cleanup in between, so the old device's handlers are
            // removed before new ones are attached.
            if (_ntripDevice != null)
            {
                _logger.Warn("NTRIP device existed previously when NTRIP info screen was loaded");
                UnhookNtripDevice();
            }

            _ntripDevice = MainViewModel.NtripDevice;
            // Without a device the screen shows only an error line in the console and subscribes
            // to nothing.
            if (_ntripDevice == null)
            {
                _logger.Error("No NTRIP device available when NTRIP info screen loaded");
                AppendLog(new Tuple<DateTime, LogLevel, string>(DateTime.Now, LogLevel.Error, "NO NTRIP DEVICE DETECTED"));
                return;
            }

            _ntripDevice.NtripController.LogStatusChanged += OnLogStatusChanged;
            _ntripDevice.NtripController.StartNtripConfiguration.StartButtonParameter.LabelChanged += OnLabelChanged;

            if (_ntripDevice is INmeaGnssDevice device)
            {
                device.NmeaReceived += OnNmeaReceived;
            }

            var count = 0;
            List<Tuple<DateTime, LogLevel, string>> items;
            // The status log is copied under a lock on the log object, and the replay walks the
            // copy, so entries the controller adds during the loop do not disturb it.
            lock (_ntripDevice.NtripController.StatusLog)
            {
                items = new List<Tuple<DateTime, LogLevel, string>>(_ntripDevice.NtripController.StatusLog);
            }

            foreach (var item in items)
            {
                count++;

                // An entry is replayed if it is under 20 seconds old, if the log has fewer than 5
                // entries, or if it is among the last five. With 12 entries, count runs 1 to 12
                // and count > 7 keeps entries 8 to 12. The count comes from the live log, not the
                // copy.
                if ((DateTime.Now - item.Item1).TotalSeconds < 20 ||
                    _ntripDevice.NtripController.StatusLog.Count < 5 ||
                    count > (_ntripDevice.NtripController.StatusLog.Count - 5))
                {
                    // Replayed entries pass false for lagAppend, while live entries from
                    // OnLogStatusChanged use the default true.
                    AppendLog(item, false);
                }
            }
        }

        /// <summary>
        /// Raised by the controller for each new status entry; the byte count is refreshed here
        /// because BytesReceived has no change event of its own.
        /// </summary>
        private void OnLogStatusChanged(object sender, Tuple<DateTime, LogLevel, string> e)
        {
            AppendLog(e);
            RaisePropertyChanged(() => BytesReceived);
        }

        private void OnNmeaReceived(object sender, NmeaEventArgs e)
        {
            foreach (var nmea in e.NmeaStrings)
            {
                // Only GNS and GGA sentences are used; other message types are ignored, as is any
                // sentence that fails to parse.
                var message = NmeaString.GetMessage(nmea);
                if (message == "GNS")
                {
                    if (!NmeaString.TryParseString(nmea, out NmeaStringGns gns, false))
                    {
                        continue;
                    }

                    // An absent age leaves the previous DiffAge in place rather than clearing it.
                    if (gns.AgeOfDiffCorr != null)
                    {
                        DiffAge = Convert.ToString(gns.AgeOfDiffCorr);
                    }

                    if (gns.GpsMode == null)
                    {
                        continue;
                    }

                    // Mode letters match in either case: 'R' or 'r' gives "RTK", and 'F' gives
                    // "RTK Float".
                    switch (gns.GpsMode.Value)
                    {
                        case 'N':
                        case 'n':
                            DiffStatus = "No fix";
                            break;

                        case 'A':
                        case 'a':
                            DiffStatus = "Autonomous";
                            break;

                        case 'D':
                        case 'd':
                            DiffStatus = "Differential";
                            break;

                        case 'P':
                        case 'p':
                            DiffStatus = "Precise";
                            break;

                        case 'R':
                        case 'r':
                            DiffStatus = "RTK";
                            break;

                        case 'F':
                        case 'f':
                            DiffStatus = "RTK Float";
                            break;

                        case 'E':
                        case 'e':
                            DiffStatus = "Estimated";
                            break;

                        case 'M':
                        case 'm':
                            DiffStatus = "Manual input";
                            break;

                        case 'S':
                        case 's':
                            DiffStatus = "Simulator";
                            break;

                        default:
                            DiffStatus = gns.GlonassMode.ToString();
                            break;
                    }
                }
                else if (message == "GGA")
                {
                    if (NmeaString.TryParseString(nmea, out NmeaStringGga gga, false))
                    {
                        if (gga.AgeOfDiffCorr != null)
                        {
                            DiffAge = Convert.ToString(gga.AgeOfDiffCorr);
                        }
                    }
                }
            }
        }

        private string ToColor(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Trace:
                    return "#004D40";

                case LogLevel.Info:
                    return "#483D8B";

                case LogLevel.Warn:
                    return "#FFAC00";

                case LogLevel.Error:
                    return "#F44336";

                case LogLevel.Fatal:
                    return "#FF0000";

                case LogLevel.AdvancedDebug:
                case LogLevel.Debug:
                    return "#2F4F4F";
            }

            throw new ArgumentOutOfRangeException(nameof(level), level, null);
        }

        /// <summary>
        /// Runs the first action registered on the start button parameter on the thread pool while
        /// a progress message is shown. The device is passed as IGnssReceiver, which is null when
        /// the device does not implement that interface.
        /// </summary>
        private async void ToggleNtrip()
        {
            if (_ntripDevice != null)
            {
                var msg = ProgressMessage.Show();
                await Task.Run(async () =>
                {
                    try
                    {
                        await _ntripDevice.NtripController.StartNtripConfiguration.StartButtonParameter.Actions.First().Action(_ntripDevice as IGnssReceiver);
                    }
                    catch (Exception ex)
                    {
                        msg.Hide();
                        // A failing action is reported to the user as an error carrying the
                        // exception message, instead of propagating out of the command.
                        UserNotification.SendError(ex.Message, "NTRIP Failure");
                    }
                });
                msg.Hide();
            }

            RaisePropertyChanged(() => IsNtripStarted);
        }

        /// <summary>
        /// Returns at once when no device was loaded. Removing an event handler that is not
        /// attached has no effect, so a repeated call changes nothing.
        /// </summary>
        private void UnhookNtripDevice()
        {
            if (_ntripDevice == null)
            {
                return;
            }

            _ntripDevice.NtripController.LogStatusChanged -= OnLogStatusChanged;
            _ntripDevice.NtripController.StartNtripConfiguration.StartButtonParameter.LabelChanged -= OnLabelChanged;

            if (_ntripDevice is INmeaGnssDevice device)
            {
                device.NmeaReceived -= OnNmeaReceived;
            }
        }
    }
}
