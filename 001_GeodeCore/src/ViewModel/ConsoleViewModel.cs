/*
 * Shows a GNSS receiver's NMEA sentences, processed data, parse failures, errors, pulses and
 * position timing in a console text box, and sends typed commands to the receiver or applies them
 * as local console settings. Receiver events enter through handlers such as OnDataProcessed and
 * WhenNmeaParseFails, become colored text, and go to AppendText, which queues bursts and flushes
 * them in batches. InternalAppendText then drops, filters and rewrites lines, and FinalAppend
 * posts the result to the UI thread, trims the text box, throttles scrolling and counts slow UI
 * updates. After enough slow updates it hides logging on its own. UpdateReceiver has to run on
 * every change of receiver so that event subscriptions move from the old receiver to the new one,
 * and LoadTextBox has to supply the text box before anything can be shown.
 */
using GalaSoft.MvvmLight.Command;
using Geode.Core.Model;
using SELVEREN.Common.Logging;
using GARRINIX;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Nmea;
using GARRINIX.Positioning;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel.FormOverlay;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// Appends, clears and deferred scrolls are posted through _application.BeginInvokeOnUI,
    /// because receiver events and timers can arrive on other threads.
    /// </summary>
    public class ConsoleViewModel :
        UIDispatcherViewModelBase
    {
        #region Fields

        /// <summary>
        /// Used as the key of the "Send custom" quick command and as the field key of the
        /// custom-command form, and SendCustom reads the entered value back by this key.
        /// </summary>
        public const string CustomCommand = "CUSTOM";
        /// <summary>
        /// When the text box holds more lines than this, FinalAppend and WhenNmeaErrorOccurs cut it
        /// down before they append.
        /// </summary>
        private const int MaxLineCount = 1000;
        private readonly Stopwatch _additionalOverhead = new Stopwatch();
        private readonly IApplication _application;
        /// <summary>
        /// Holds pending (text, color) pairs while appends arrive less than 100 ms apart. The queue
        /// is also the lock object for every access to it across threads, and AppendText caps it at
        /// 60 entries.
        /// </summary>
        private readonly Queue<Tuple<string, string>> _appendTextBuffer = new Queue<Tuple<string, string>>();
        /// <summary>
        /// Starts at construction and restarts on every flush of the buffer. AppendText compares
        /// its elapsed time against 100 ms to decide whether to queue, and the flush task waits for
        /// 250 ms.
        /// </summary>
        private readonly Stopwatch _appendTextElapsed = Stopwatch.StartNew();
        private readonly ILogger _logger;

        private readonly Dictionary<string, Queue<DateTime>> _nmeaReceiveTimes =
            new Dictionary<string, Queue<DateTime>>();

        private readonly IGnssReceiverHost _receiverHost;
        private readonly AppSettings _settings;
        private readonly IStorageManager _storageManager;
        /// <summary>
        /// Restarted when a synchronized sentence set arrives. WhenPositionReceived reports its
        /// elapsed time as position overhead when that exceeds 1 ms.
        /// </summary>
        private readonly Stopwatch _positionOverhead = new Stopwatch();
        /// <summary>
        /// One-shot timer for a deferred scroll. InvalidateScroll starts it when an immediate
        /// scroll would come too soon after the last one.
        /// </summary>
        private readonly Timer _scrollQueuedTimer = new Timer();
        /// <summary>
        /// Measures the time since the last immediate scroll, and InvalidateScroll uses it to
        /// throttle scrolling.
        /// </summary>
        private readonly Stopwatch _scrollStopWatch = new Stopwatch();
        /// <summary>
        /// Restarted whenever FinalAppend posts a slow-update warning. For 110 ms after that,
        /// InternalAppendText drops new text unless logging is hidden.
        /// </summary>
        private readonly Stopwatch _slowTimer = new Stopwatch();
        /// <summary>
        /// Entries typed as "REPLACE: search|replacement". The marker "[lf]" stands for a newline
        /// on either side of the bar.
        /// </summary>
        private readonly List<string> _textToReplace = new List<string>();
        /// <summary>
        /// Substrings typed after "HIDE: ". Any output line that contains one of them is dropped.
        /// </summary>
        private readonly List<string> _textToSkip = new List<string>();
        /// <summary>
        /// Shows the capture duration while input data is being captured, and goes back to the
        /// capture resource text when capture is disabled.
        /// </summary>
        private string _captureDataButtonText = Properties.Resources.Terminal_Capture;
        private bool _captureButtonIsChecked;
        private RelayCommand _clearCommand;
        private ITextBox _console;
        /// <summary>
        /// Set by "AS ASCII" and cleared by Clear. While set, OnDataProcessed shows non-binary
        /// payloads as plain UTF-8 text instead of in brackets.
        /// </summary>
        private bool _displayAscii;
        /// <summary>
        /// While true, NMEA sentences, processed data, pulses and synchronized sets are not
        /// displayed. The flag is set by HIDE LOG or HIDE NMEA, or automatically by FinalAppend
        /// after repeated slow updates.
        /// </summary>
        private bool _hideLogging;
        private DateTime _invalidateScrollTime;
        private bool _isPerformanceClocking;
        private bool _isRunning = true;
        private bool _isVisible;
        /// <summary>
        /// The "LAST" quick command. It is created with the first new command that is sent, and
        /// Send keeps its Text equal to the last command forwarded to the receiver.
        /// </summary>
        private MenuItem _lastCommand;
        private string _lastReceived;
        private DateTime? _lastTime;
        /// <summary>
        /// Number of sentences in the last synchronized set. It decides how far the text box is cut
        /// back when it grows too long.
        /// </summary>
        private int _linesPerSet;
        private bool _pausedScroll;
        /// <summary>
        /// Counts fast UI appends after the console enters the slow state. More than 15 of them end
        /// the slow state.
        /// </summary>
        private int _quickUpdates;
        private IGnssReceiver _receiver;
        private RelayCommand _sendCommand;
        private string _sendText;
        private bool _showBinary;
        private bool _showTimestamps;
        /// <summary>
        /// True after a slow-update warning. It limits those warnings to one per 500 ms and makes
        /// fast appends count toward recovery.
        /// </summary>
        private bool _slowUpdate;
        /// <summary>
        /// Counts slow UI appends. Above 9 it becomes -1, which marks logging as auto-hidden and
        /// makes FinalAppend drop every append until IsVisible changes.
        /// </summary>
        private int _slowUpdateCounter;
        /// <summary>
        /// The provider whose PulseReceived event is subscribed. It is kept so the handler can be
        /// removed from the same provider after the receiver changes.
        /// </summary>
        private IGnssDataProvider _subscribedProvider;
        private ICommand _togglerPerformanceClockingCommand;
        private ICommand _toggleRunningCommand;
        private bool _unpausedScroll;

        #endregion
        #region Constructors

        public ConsoleViewModel(IGnssReceiverHost receiverHost,
                                IApplication application,
                                ILocations locations,
                                ILogger logger,
                                AppSettings settings,
                                IStorageManager storageManager)
        {
            _receiverHost = receiverHost;
            _application = application;
            Locations = locations;
            _logger = logger;
            _settings = settings;
            _storageManager = storageManager;

            // After this subscription, every later change of current device reruns UpdateReceiver.
            // Cleanup removes the subscription.
            _receiverHost.CurrentGnssDeviceChanged += WhenCurrentDeviceChanges;
            // Binds the host's current receiver now. If that receiver is a HemisphereReceiver,
            // this also creates its new capture stream.
            UpdateReceiver();
            // As on a change of receiver, the capture stream UpdateReceiver made is given the
            // receiver, or a capture would get no data.
            CaptureDataStream?.UpdateReceiver();

            // Seeds the command history with the two logging keywords that Send handles locally.
            Commands.Add("HIDE LOG");
            Commands.Add("SHOW LOG");

            // The LOG item goes through ToggleLogging, which calls Send, so toggling gives the
            // same effect, history entry and echo as typing the command.
            QuickCommands.Add(new MenuItem(ToggleLogging, "LOG", "Hide logging", "Show/Hide NMEA string visibility in terminal"));
            QuickCommands.Add(new MenuItem(SendCustom, CustomCommand, "Send custom", "Displays a prompt to allow entry of a custom ASCII/Binary command"));

            // Both constructors wire the deferred-scroll timer, because InvalidateScroll relies on
            // its Elapsed handler.
            InitScrollQueueTimer();
        }

        /// <summary>
        /// Leaves the receiver host, Locations, settings and storage manager unset and subscribes
        /// to no receiver events. Cleanup checks the host for null before unsubscribing from it.
        /// </summary>
        protected internal ConsoleViewModel(IApplication application, ILogger logger)
        {
            _application = application;
            _logger = logger;

            InitScrollQueueTimer();
        }

        #endregion
        #region Events

        /// <summary>
        /// Raised with this view model as sender when the current receiver's capture stream cancels
        /// a capture. OnCancelCaptureCallback relays it.
        /// </summary>
        public event EventHandler CancelCaptureCallback;

        #endregion
        #region Public Properties

        /// <summary>
        /// Command history with the most recent command first. Send inserts a new command at index
        /// 0 or moves an existing one there.
        /// </summary>
        public ObservableCollection<string> Commands { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Holds LOG and CUSTOM from construction. LAST is added after the first new command, and
        /// JshowCommand is added once a HemisphereReceiver becomes current; a key check stops it
        /// being added twice.
        /// </summary>
        public ObservableCollection<MenuItem> QuickCommands { get; } = new ObservableCollection<MenuItem>();

        /// <summary>
        /// WhenNmeaStringSetReceived flips IsAlternateColor for every set, so sets shown with the
        /// default brush alternate between these two color strings.
        /// </summary>
        public string AlternatingBrush
        {
            get
            {
                if (IsAlternateColor)
                    return "#2F4F4F";
                return "#483D8B";
            }
        }

        public bool CaptureButtonIsChecked
        {
            get { return _captureButtonIsChecked; }
            set { Set(ref _captureButtonIsChecked, value); }
        }

        public string CaptureDataButtonText
        {
            get { return _captureDataButtonText; }
            set { Set(ref _captureDataButtonText, value); }
        }

        /// <summary>
        /// Gets if the current receiver is a Hemisphere and has the <see cref="CaptureDataStream"/>
        /// currently receiving data.
        /// </summary>
        public CaptureDataStream CaptureDataStream =>
            (_receiver as HemisphereReceiver)?.CaptureDataStream;

        public ICommand ClearCommand
        {
            get
            {
                // Created on first access and then reused.
                return _clearCommand ?? (_clearCommand = new RelayCommand(Clear));
            }
        }

        /// <summary>
        /// Prefers the bound receiver's provider and falls back to the host's current device when
        /// no receiver is bound.
        /// </summary>
        public IGnssDataProvider DataProvider => _receiver?.DataProvider ?? _receiverHost.Current?.DataProvider;
        
        /// <summary>
        /// Gets the directory that new export files will be created in.
        /// </summary>
        public string ExportFilesDirectory => Locations.ExportFilesFolder;

        /// <summary>
        /// The same folder that CreateCaptureDataStream hands to every new CaptureDataStream.
        /// </summary>
        public string FileSaveDirectory => Locations.CaptureInputDataFolder;

        /// <summary>
        /// Plain auto-property with no change notification. Only the set handler and the brush
        /// lookup use it.
        /// </summary>
        public bool IsAlternateColor { get; set; }

        /// <summary>
        /// When on, NMEA lines get timestamps and WhenPositionReceived prints per-position timing.
        /// The toggle command and SHOW/HIDE DIAGNOSTICS switch it.
        /// </summary>
        public bool IsPerformanceClocking
        {
            get { return _isPerformanceClocking; }
            set { Set(ref _isPerformanceClocking, value); }
        }

        /// <summary>
        ///     Gets or sets whether appending new messages to the log is enabled
        /// </summary>
        public bool IsRunning
        {
            get { return _isRunning; }
            // InvalidateScroll also scrolls only while this is true, and WhenPositionReceived
            // requires it as well.
            set { Set(ref _isRunning, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Runs only on a real change of value. Leaving the slow state then stops the 110
                // ms append suppression.
                if (Set(ref _isVisible, value))
                {
                    _slowUpdate = false;
                    _slowTimer.Stop();

                    // If logging was hidden automatically (counter -1), a change of visibility
                    // shows it again with the counter at 5. Five more slow appends (6, 7, 8, 9,
                    // 10) then hide it again.
                    if (_hideLogging && _slowUpdateCounter == -1)
                    {
                        _slowUpdateCounter = 5;
                        _hideLogging = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="ILocations"/> object and derived project
        /// file locations.
        /// </summary>
        public ILocations Locations { get; }

        /// <summary>
        /// The NMEA processor of the bound receiver, or null when no receiver is bound.
        /// </summary>
        protected INmeaGnssDevice NmeaDevice => _receiver?.NmeaProcessor;

        /// <summary>
        /// While true, FinalAppend discards text, InvalidateScroll does nothing and Send refuses to
        /// send.
        /// </summary>
        public bool PausedScroll
        {
            get { return _pausedScroll; }
            set { Set(ref _pausedScroll, value); }
        }

        public ICommand SendCommand
        {
            get
            {
                // CanExecute comes from CanSend, and InvalidateCommands makes the UI ask again
                // whenever SendText or the receiver changes.
                return _sendCommand ??
                       (_sendCommand = new RelayCommand(Send, CanSend));
            }
        }

        public string SendText
        {
            get { return _sendText; }
            set
            {
                // Re-evaluates CanSend on the UI thread only when the text actually changed.
                if (Set(ref _sendText, value))
                {
                    InvalidateCommands();
                }
            }
        }

        public bool ShowTimestamps
        {
            get { return _showTimestamps; }
            set { Set(ref _showTimestamps, value); }
        }

        /// <summary>
        /// Mirrors the capture duration while data is captured. It starts at "00:00", and
        /// DisableDataCapture resets it to that text.
        /// </summary>
        public string TimerText
        {
            get { return _timerText; }
            set { Set(ref _timerText, value); }
        }

        public ICommand TogglePerformanceClockingCommand
        {
            get
            {
                return _togglerPerformanceClockingCommand ?? (_togglerPerformanceClockingCommand = new RelayCommand(TogglePerformanceClocking));
            }
        }

        public ICommand ToggleRunningCommand
        {
            get
            {
                return _toggleRunningCommand ?? (_toggleRunningCommand = new RelayCommand(ToggleRunning));
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Drops text while the console is hidden. If less than 100 ms have passed since the last
        /// flush and lagging is allowed, the text is queued, and a background task flushes the
        /// queue once 250 ms have passed since that flush. For example, appends at 20, 50 and 90 ms
        /// after a flush are all queued and shown together at about 250 to 300 ms. Otherwise the
        /// queue is flushed first and this text follows it directly.
        /// </summary>
        internal void AppendText(string text, string color = null, bool invalidateScroll = true, bool lagAppend = true)
        {
            if (!IsVisible)
                return;

            if (_appendTextElapsed.ElapsedMilliseconds < 100 && lagAppend)
            {
                lock (_appendTextBuffer)
                {
                    // Starting the task under the buffer lock makes sure only one flush task runs
                    // at a time, even when events arrive on several threads.
                    if (_appendTask == null || _appendTask.IsCompleted)
                    {
                        _appendTask = Task.Run(async () =>
                        {
                            // Polls every 100 ms and also stops waiting when the console is
                            // hidden. Whatever is left in the queue is still flushed.
                            while (_appendTextElapsed.ElapsedMilliseconds < 250 && IsVisible)
                            {
                                await Task.Delay(100);
                            }
                            if (_appendTextBuffer.Count > 0)
                                InvalidateAppendTextBuffer();
                        });
                    }

                    _appendTextBuffer.Enqueue(new Tuple<string, string>(text, color));

                    // On the 61st queued entry the oldest one is removed and logged instead of
                    // shown, so a burst loses its oldest text first.
                    if (_appendTextBuffer.Count > 60)
                    {
                        var arg = _appendTextBuffer.Dequeue();
                        _logger.InfoFormatted("Too much data to display {0}", arg);
                    }
                }

                return;
            }

            // Flushing first keeps the order, so text queued earlier is appended before this text.
            InvalidateAppendTextBuffer();
            InternalAppendText(text, color, invalidateScroll);
        }

        /// <summary>
        /// A null text counts as sendable, so the command stays enabled before anything is typed,
        /// and Send then warns about the empty text. Text made only of whitespace disables sending.
        /// </summary>
        private bool CanSend()
        {
            if (SendText == null)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(SendText))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called whenever the capture stream writes input data. The button and the timer both show
        /// the stream's formatted capture duration.
        /// </summary>
        private void CaptureDateStreamOnWriteDataFromInput(object sender, EventArgs e)
        {
            if (_receiver is HemisphereReceiver hemisphereReceiver)
            {
                CaptureDataButtonText = hemisphereReceiver.CaptureDataStream?.CaptureDurationFormatted;
                TimerText = hemisphereReceiver.CaptureDataStream?.CaptureDurationFormatted;
            }
        }

        /// <summary>
        /// Removes the receiver and host subscriptions. Setting IsVisible to false then makes
        /// AppendText drop everything and, through the setter, clears the slow-update state.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            UnsubscribeReceiver();

            if (_receiverHost != null)
                _receiverHost.CurrentGnssDeviceChanged -= WhenCurrentDeviceChanges;

            IsVisible = false;
        }

        /// <summary>
        /// Also switches off ASCII display, and the text box is cleared on the UI thread.
        /// </summary>
        private void Clear()
        {
            _displayAscii = false;
           _application.BeginInvokeOnUI(() => _console.Clear());
        }

        /// <summary>
        ///     Creates the <see cref="CaptureDataStream" /> if the <see cref="_receiverHost.Current" />
        ///     is a <see cref="HemisphereReceiver"/>
        /// </summary>
        private void CreateCaptureDataStream(IGnssReceiver previousReceiver)
        {
            // If we've changed receivers, then check if the previous gets unsubscribed
            if (previousReceiver is HemisphereReceiver previous)
            {
                // Removing the handlers from the old stream stops it from updating this view's
                // button, timer and cancel event.
                previous.CaptureDataStream.WriteDataFromInput -= CaptureDateStreamOnWriteDataFromInput;
                previous.CaptureDataStream.CancelCaptureCallback -= OnCancelCaptureCallback;
            }

            // Create the CaptureDataStream if it is required
            if (_receiverHost.Current is HemisphereReceiver hemisphere)
            {
                // Every call replaces the receiver's capture stream with a new one that writes
                // into the capture input folder, and subscribes to the new stream's events.
                hemisphere.CaptureDataStream = new CaptureDataStream(_receiverHost, Locations.CaptureInputDataFolder);
                hemisphere.CaptureDataStream.WriteDataFromInput += CaptureDateStreamOnWriteDataFromInput;
                hemisphere.CaptureDataStream.CancelCaptureCallback += OnCancelCaptureCallback;
            }
        }

        /// <summary>
        /// Awaits the stream's result, then puts the button text and timer back to their idle
        /// values. Without a capture stream it returns the capture resource text and changes
        /// nothing.
        /// </summary>
        public async Task<string> DisableDataCapture()
        {
            var receiver = _receiver as HemisphereReceiver;
            if (receiver?.CaptureDataStream != null)
            {
                var result = await receiver.CaptureDataStream.DisableDataCapture();

                CaptureDataButtonText = Properties.Resources.Terminal_Capture;
                TimerText = @"00:00";
                
                return result;
            }

            return Properties.Resources.Terminal_Capture;
        }

        /// <summary>
        /// Builds one multi-line block for all sentences of the event and appends it in a single
        /// AppendText call, so a set stays together and in one color. It returns early when there
        /// is no text box, or when running is off, the call is not overriding it and scrolling is
        /// paused, all three at once.
        /// </summary>
        private void DisplayNmeaData(NmeaEventArgs e, bool overrideIsRunning = false, string brush = null)
        {
            if (_console == null || (!IsRunning && !overrideIsRunning && PausedScroll))
                return;

            // Without an explicit brush, the alternating set color is used.
            if(brush == null)
            brush= AlternatingBrush;

            var sb = new StringBuilder();
            foreach (var nmeaString in e.NmeaStrings)
            {
                var time = string.Empty;

                // Prefixes each line with "HH:mm:ss.fff ", taken from the local receive time or,
                // when that is absent, from UTC now.
                if (IsPerformanceClocking || ShowTimestamps)
                {
                    time = (e.LocalReceiveTime ?? DateTime.UtcNow).ToString("HH:mm:ss.fff") + " ";
                }

                if (brush == "#0000FF" && IsBinary(nmeaString))
                {
                    if (!_showBinary)
                        continue;

                    var bytes = new List<byte>();
                    if(e.RawData != null)
                    {
                        bytes = new List<byte>(e.RawData);
                    }

                    foreach (var character in nmeaString.ToCharArray())
                    {
                        // The cast keeps only the low 8 bits of each character.
                        bytes.Add((byte)character);
                    }

                    var hexText = BitConverter.ToString(bytes.ToArray());
                    sb.AppendLine(time + hexText);
                }

                // This is a multiline add of just one of the multiple
                sb.AppendLine(time + nmeaString.Trim());
            }

            AppendText(sb.ToString(), brush);
        }

        /// <summary>
        /// This function is the final append.  Takes care of actually marshalling the appending
        /// to the UI thread, maintaining line-count, and invalidating scroll.
        /// </summary>
        private void FinalAppend(string text, string color, bool invalidateScroll = true)
        {
            // Text arriving while scrolling is paused is dropped, not kept for later.
            if (PausedScroll)
                return;

            // Logged at debug level before the UI dispatch, so the log also holds text that the UI
            // callback later drops.
            _logger.DebugFormatted("CONSOLE: {0}", text.TrimEnd());
            
            _application.BeginInvokeOnUI(() =>
                                         {
                                             // A counter of -1 means logging was hidden
                                             // automatically, and then every append is dropped
                                             // until IsVisible changes.
                                             if (_slowUpdateCounter < 0)
                                                 return;

                                             if (_console != null)
                                             {
                                                 var w = Stopwatch.StartNew();
                                                 // Cuts the box down to four sets plus three lines,
                                                 // but never below 10 lines. For example, 8 sentences
                                                 // per set gives 35 lines, and 0 sentences gives 10.
                                                 if (_console.LineCount > MaxLineCount)
                                                 {
                                                     
                                                     _console.ReduceTo(Math.Max(_linesPerSet * 4 + 3, 10));
                                                 }

                                                 _console.AppendText(text, color);

                                                 // Appends scroll at most once every 750 ms, and
                                                 // later requests are deferred by the timer.
                                                 if (invalidateScroll)
                                                     InvalidateScroll(750);

                                                 //When the process time is > our timerbased ui update settings, increment the counter
                                                 if (!_hideLogging &&  w.ElapsedMilliseconds > GetMaximumAllowedUIUpdateTime())
                                                 {
                                                     if (_receiver != null)
                                                         _logger.WarnFormatted(
                                                                               "Console screen is slower than the estimated update rate {0}. UI update time: {1:N1} ms",
                                                                               _receiver.EstimatedUpdateRate,
                                                                               w.ElapsedMilliseconds);
                                                     // A slow append breaks any streak of fast appends,
                                                     // so recovery has to start counting again.
                                                     _quickUpdates = 0;
                                                     _slowUpdateCounter++;

                                                     // The counter is not reset by fast appends, only
                                                     // capped at 5 after a recovery, so the tenth slow
                                                     // append counted from zero hides logging
                                                     // automatically.
                                                     if (_slowUpdateCounter > 9)
                                                     {
                                                         _console.AppendText("Update rate is too fast with too many NMEA messages enabled for terminal diagnostics.  Automatically hiding NMEA strings. Try decreasing the update rate.", "#FF0000");
                                                         _hideLogging = true;
                                                         _slowUpdateCounter = -1;
                                                     }
                                                     else if (!_slowUpdate || _slowTimer.ElapsedMilliseconds > 500)
                                                     {
                                                      // Repeats the warning at most once every 500 ms
                                                      // while the slow state lasts, and restarts
                                                      // _slowTimer, which suppresses appends for the next
                                                      // 110 ms.
                                                      _slowUpdate = true;
                                                      _console.AppendText("Update rate is too fast for terminal to keep up on this device.  Messages will be missed.  HIDE LOG is recommended.", "#FF0000");
                                                      _slowTimer.Restart();
                                                     }
                                                 }
                                                 else
                                                 {
                                                     if (_slowUpdate)
                                                     {
                                                      _quickUpdates++;

                                                      // After 16 fast appends in the slow state, the state
                                                      // is cleared and the counter is capped at 5, so five
                                                      // more slow appends are then needed to hide logging
                                                      // automatically.
                                                      if (_quickUpdates > 15)
                                                      {
                                                          _logger.Info("Removing slow append restriction after succesful 15 updates");
                                                          _slowUpdate = false;
                                                          _slowTimer.Stop();

                                                          if (_slowUpdateCounter > 5)
                                                              _slowUpdateCounter = 5;
                                                      }
                                                     }
                                                 }
                                             }
                                         });
        }

        /// <summary>
        ///     Retrieves the maximum time the UI should take to update in milliseconds based on the estiamted device update rate.
        /// </summary>
        /// <returns></returns>
        private int GetMaximumAllowedUIUpdateTime()
        {
            // Without a receiver, a fixed limit of 60 ms applies.
            if (_receiver == null)
            {
                return 60;
            }

            ReceiverUpdateRates updateRate = ReceiverUpdateRates.Zero;

            // A HemisphereReceiver's target rate is used unless it is Zero or One. Otherwise the
            // estimated rate is used, and One replaces an estimate of Zero.
            if (_receiver is HemisphereReceiver hemisphereReceiver && hemisphereReceiver.TargetUpdateRate != ReceiverUpdateRates.Zero && hemisphereReceiver.TargetUpdateRate != ReceiverUpdateRates.One)
            {
                updateRate = hemisphereReceiver.TargetUpdateRate;
            }

            if (updateRate == ReceiverUpdateRates.Zero && _receiver != null)
            {
                updateRate = _receiver.EstimatedUpdateRate;

                if (updateRate == ReceiverUpdateRates.Zero)
                {
                    updateRate = ReceiverUpdateRates.One;
                }
            }

            // The rate's interval minus 15 ms, clamped to 15 to 250 ms. For example, 100 ms gives
            // 85, 1000 ms gives 250 and 20 ms gives 15.
            return Math.Min(250, Math.Max(15, updateRate.ToMilliseconds() - 15));
        }

        private void InitScrollQueueTimer()
        {
            // Fires once per Start. The Elapsed handler runs on a timer thread, so the scroll is
            // posted to the UI thread.
            _scrollQueuedTimer.AutoReset = false;
            _scrollQueuedTimer.Elapsed += (sender, args) =>
                                          {
                                              _application.BeginInvokeOnUI(_console.ScrollToEnd);
                                              _logger.Debug($"INVALIDATING scroll after {_scrollQueuedTimer.Interval} ms");
                                          };
        }

        /// <summary>
        /// Text is dropped for 110 ms after a slow-update warning unless logging is hidden.
        /// Otherwise skip filters and replacements are applied before FinalAppend, and text left
        /// blank after either step is not shown.
        /// </summary>
        private void InternalAppendText(string text, string color, bool invalidateScroll = true)
        {
            if ((_slowTimer.IsRunning && _slowTimer.ElapsedMilliseconds < 110 && !_hideLogging))
            {
                _logger.DebugFormatted("Skipping append of '{0}' to UI because update rate is too fast", text);
                return;
            }

            if (_textToSkip.Count > 0)
            {
                var builder = new StringBuilder();

                // Splits only on Environment.NewLine and drops empty lines, and each kept line
                // gets a newline again. Matching is case-sensitive. For example, with "GSV" in the
                // list, a block of a GGA line and a GSV line keeps only the GGA line.
                foreach (var line in text.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!_textToSkip.Any(t => line.Contains(t)))
                    {
                        builder.AppendLine(line);
                    }
                }

                text = builder.ToString();

                if (string.IsNullOrWhiteSpace(text))
                {
                    return;
                }
            }

            if (_textToReplace.Count > 0)
            {
                foreach (var item in _textToReplace)
                {
                    // The text before the first bar is the search text and the text after it is
                    // the replacement. Entries without a bar are ignored, and entries are applied
                    // in the order they were added, so later ones see the output of earlier ones.
                    var items = item.Split('|');
                    if (items.Length > 1)
                    {
                        text = text.Replace(items[0].Replace("[lf]", Environment.NewLine),
                                            items[1].Replace("[lf]", Environment.NewLine));
                    }
                }
                if (string.IsNullOrWhiteSpace(text))
                {
                    return;
                }
            }

            FinalAppend(text, color, invalidateScroll);
        }

        private void InvalidateAppendTextBuffer()
        {
            // The clock restarts even when the queue is empty, so appends in the next 100 ms are
            // queued.
            _appendTextElapsed.Restart();
            lock (_appendTextBuffer)
            {
                if (_appendTextBuffer.Count == 0)
                {
                    return;
                }

                _logger.DebugFormatted("Appending {0} delayed console messages", _appendTextBuffer.Count);

                var currentColor = (string) null;
                var currentBuffer = string.Empty;

                while (_appendTextBuffer.Count > 0)
                {
                    var item = _appendTextBuffer.Dequeue();

                    // Merges consecutive entries of the same color into one append, and a change
                    // of color emits the merged text first. For example, (a, X), (b, X), (c, Y)
                    // gives "ab" in X, then "c" in Y. A first entry with a null color takes on the
                    // next entry's color.
                    if (currentColor == null || currentColor == item.Item2)
                    {
                        currentBuffer += item.Item1;
                        currentColor = item.Item2;
                    }
                    else
                    {
                        // Flushed text does not request a scroll, so a batch does not force
                        // scrolling on its own.
                        InternalAppendText(currentBuffer, currentColor, false);
                        currentBuffer = item.Item1;
                        currentColor = item.Item2;
                    }
                }

                InternalAppendText(currentBuffer, currentColor, false);
            }
        }

        private void InvalidateCommands()
        {
            // Raises CanExecuteChanged on the UI thread, because callers include the background
            // receiver events.
            _application.BeginInvokeOnUI(() =>
                                         {
                                             _sendCommand?.RaiseCanExecuteChanged();
                                         });
        }

        /// <summary>
        /// Scrolls at once when there was no earlier scroll or at least requiredTimeElapsed ms have
        /// passed. Otherwise it schedules one deferred scroll for the remaining time. For example,
        /// with 750 ms required and the last scroll 300 ms ago, the timer is set to 450 ms.
        /// </summary>
        private void InvalidateScroll(int requiredTimeElapsed = 350)
        {
            if (PausedScroll)
            {
                return;
            }

            if (IsRunning)
            {
                if (!_scrollStopWatch.IsRunning || _scrollStopWatch.ElapsedMilliseconds >= requiredTimeElapsed)
                {
                    _scrollStopWatch.Restart();
                    _scrollQueuedTimer.Stop();
                    _console.ScrollToEnd();
                }
                else if (!_scrollQueuedTimer.Enabled)
                {
                    var remainingTime = requiredTimeElapsed - _scrollStopWatch.ElapsedMilliseconds;
                    _scrollQueuedTimer.Interval = remainingTime;
                    _scrollQueuedTimer.Start();
                }
            }
        }
        /// <summary>
        /// A string counts as binary if any character is above 127. Null and empty strings do not
        /// count.
        /// </summary>
        bool IsBinary(string data)
        {
            if (string.IsNullOrEmpty(data))
                return false;
            for (var i = 0; i < data.Length; i++)
            {
                if (data[i] > 127)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Bytes below 9 or above 127 count as binary, so tab, line feed and carriage return do
        /// not. A null array does not count.
        /// </summary>
        private bool IsBinary(byte[] data)
        {
            return data?.Any(t => t < 9 || t > 127) == true; //This considers all binary
        }

        /// <summary>
        /// Must be called before any text can appear, because display and append code check for the
        /// text box.
        /// </summary>
        public void LoadTextBox(ITextBox consoleTextBox)
        {
            _console = consoleTextBox;
            _console.IsReadOnly = true;
        }

        /// <summary>
        /// Used for parse failures while the console is hidden, where only a non-null message is
        /// written, at debug level.
        /// </summary>
        private void LogNmeaData(NmeaEventArgs e)
        {
            var builder = string.Empty;

            if (e.RawData != null)
            {
                builder = BitConverter.ToString(e.RawData);
            }
            else if (e.NmeaStrings != null)
            {
                foreach (var nmeaString in e.NmeaStrings)
                {
                    builder = builder + nmeaString.Trim() + Environment.NewLine;
                }
            }

            if (e.Message != null)
                _logger.DebugFormatted("PARSE FAIL MESSAGE: {0}", e.Message);
        }

        private void OnCancelCaptureCallback(object sender, EventArgs e)
        {
            // Relays the stream's cancel event with this view model as sender.
            CancelCaptureCallback?.Invoke(this, EventArgs.Empty);
        }

        private void OnDataProcessed(object sender, GnssProcessedDataEventArgs e)
        {
            // With a receiver bound, UpdateReceiver does not subscribe NmeaReceived, so NMEA
            // sentences reach WhenNmeaReceived through this branch.
            if (e.IsNmea && e.NmeaEventArgs != null)
            {
                    WhenNmeaReceived(sender, e.NmeaEventArgs);
                return;
            }

            if (!_hideLogging)
            {
                var time = string.Empty;
                if (ShowTimestamps)
                {
                    if (e.Timestamp.HasValue)
                    {
                        time = string.Format("{0:HH:mm:ss.fff} ", e.Timestamp);
                    }
                    else
                    {
                        time = string.Format("{0:HH:mm:ss.fff} ", DateTime.UtcNow);
                    }
                }

                var data = string.Empty;
                if (e.Data != null)
                {
                    // ASCII mode shows the payload as plain UTF-8 unless the event flags it as
                    // binary. Otherwise it is shown in brackets, as hex when flagged or detected
                    // as binary and as text when not. For example, {0x01, 0x02} gives " [01-02]".
                    if (_displayAscii && e.IsBinary != true)
                    {
                        data = Encoding.UTF8.GetString(e.Data, 0, e.Data.Length);
                    }
                    else
                    {
                        var start = " [";
                        var end = string.Empty;

                        if (e.IsBinary == true || IsBinary(e.Data))
                            end = BitConverter.ToString(e.Data);
                        else
                            end = Encoding.UTF8.GetString(e.Data, 0, e.Data.Length);

                        data = start + end +"]";
                    }
                }
                AppendText(time + e.Message + data + Environment.NewLine, "#9932CC");
            }
        }

        /// <summary>
        /// Refuses empty text, a missing or disabled provider, and a paused terminal. It then tests
        /// local keywords in order, and the first match wins, so "HIDE LOG" is handled before
        /// "HIDE: " could match. Local keywords are never sent to the receiver. Except when the
        /// provider is not enabled, every path ends by updating history, echoing "&gt;&gt; text"
        /// and clearing SendText.
        /// </summary>
        private void Send()
        {
            if (string.IsNullOrEmpty(SendText))
            {
                ToastNotification.SendWarning(Properties.Resources.TheCommandWasEmptyWarning, Properties.Resources.NoDataSent);
                return;
            }

            if (DataProvider == null || !DataProvider.IsEnabled)
            {
                ToastNotification.SendWarning(string.Format(Properties.Resources.NoEnabledSerialDevice, SendText), Properties.Resources.FailedToSendCommand);
                return;
            }

            if (PausedScroll)
            {
                ToastNotification.SendWarning(Properties.Resources.CannotSendCommandTerminalPaused, Properties.Resources.TerminalIsPaused);
                return;
            }

            var isHemRec = _receiver is HemisphereReceiver;
            var hemRec = _receiver as HemisphereReceiver;
            // A copy is taken, so the background send still has the text after SendText is set to
            // null at the end.
            var text = SendText;

            if (SendText == "HIDE NMEA" || SendText.Contains("HIDE LOG"))
            {
                _hideLogging = true;
                FinalAppend(Properties.Resources.HidingNmeaLogging, "#FF4500");
            }
            else if ((SendText == "SHOW NMEA" || SendText.Contains("SHOW LOG")) && _hideLogging)
            {
                _hideLogging = false;
                FinalAppend(Properties.Resources.ShowingNmeaLogging, "#32CD32");
            }
            else if (SendText == "SHOW DIAGNOSTICS")
            {
                IsPerformanceClocking = true;
                FinalAppend("Enabling diagnostic data" + Environment.NewLine, "#9932CC");
            }
            else if (SendText == "HIDE DIAGNOSTICS")
            {
                IsPerformanceClocking = false;
                FinalAppend("Hiding diagnostic data" + Environment.NewLine, "#9932CC");
            }
            else if (SendText.Contains("HIDE: "))
            {
                // Removes every occurrence of "HIDE: ", and what remains becomes a case-sensitive
                // skip substring.
                var commandToSkip = SendText.Replace("HIDE: ", string.Empty);
                _textToSkip.Add(commandToSkip);
                FinalAppend($"Hiding based on search string: {commandToSkip}{Environment.NewLine}", "#9932CC");
            }
            else if (SendText.Contains("SHOW: "))
            {
                // Only an exact match with a stored skip string removes it, and the confirmation
                // appears only on removal.
                var removed = _textToSkip.Remove(SendText.Replace("SHOW: ", string.Empty));
                if (removed)
                {
                    FinalAppend("Reshowing search string" + Environment.NewLine, "#9932CC");
                }
            }
            else if (SendText.ToLowerInvariant().Contains("show binary"))
            {
                _showBinary = true;
            }
            else if (SendText.ToLowerInvariant().Contains("hide binary"))
            {
                _showBinary = false;
            }
            else if (SendText.ToLowerInvariant().Contains("stop jdiff") & isHemRec)
            {
                if (hemRec.PollCorrectionSource)
                {
                    hemRec.PollCorrectionSource = false;
                    FinalAppend("STOPPING JDIFF correction polling. Send 'start jdiff' to resume" + Environment.NewLine, "#FF9800");
                }
            }
            else if (SendText.ToLowerInvariant().Contains("start jdiff") & isHemRec)
            {
                if (!hemRec.PollCorrectionSource)
                {
                    hemRec.PollCorrectionSource = true;
                    FinalAppend("Resuming JDIFF correction polling" + Environment.NewLine, "#9932CC");
                }
            }
            else if (SendText.Contains("REPLACE: ") && SendText.Contains("|"))
            {
                // A "REPLACE: " entry needs a bar, and entries without one match the later
                // branches instead.
                var commandToReplace = SendText.Replace("REPLACE: ", string.Empty);
                _textToReplace.Add(commandToReplace);
                FinalAppend($"Repacing based on search string: {commandToReplace}{Environment.NewLine}", "#9932CC");
            }
            else if (SendText.Contains("CLEAR REPLACE"))
            {
                // Clears the skip list as well as the replacements.
                _textToReplace.Clear();
                _textToSkip.Clear();
                FinalAppend("Clearing all replacement text", "#9932CC");
            }
            else if (SendText.Contains("AS ASCII"))
            {
                _displayAscii = true;
            }
            else if (SendText.ToUpper().Contains("TOGGLE POINT CAPTURE") & isHemRec)
            {
                hemRec.TogglePointCaptureVisibility();
            }
            else if (SendText.ToUpper().Contains("TOGGLE DEV MODE") & isHemRec)
            {
                // Flips developer mode and saves the settings at once through the storage manager.
                _settings.IsDeveloperMode = !_settings.IsDeveloperMode;
                _settings.Save(_storageManager);
                FinalAppend($"Developer Mode: {_settings.IsDeveloperMode}", "#673AB7");
            }
            else
            {
                // Keeps the LAST quick command equal to the newest forwarded command.
                if (_lastCommand != null)
                {
                    _lastCommand.Text = SendText;
                }

                if (DataProvider.IsEnabled)
                {
                    // Writes on the thread pool with "\r\n" appended, so the UI does not block.
                    // The bound receiver is preferred over the provider, and failures are logged
                    // and shown to the user.
                    Task.Run(() =>
                             {
                                 try
                                 {
                                     if(_receiver != null)
                                     _receiver.SendCommand(text + "\r\n");
                                     else
                                     DataProvider.SendCommand(text + "\r\n");
                                 }
                                 catch (Exception ex)
                                 {
                                     _logger.ErrorFormatted("Failed to send command: {0}", text);
                                     _logger.Error(ex.Message, ex);
                                     UserNotification.SendError(ex.Message, $"Failed to send '{text}'");
                                 }
                             });
                }
                else
                {
                    ToastNotification.SendError(Properties.Resources.ReceiverNotEnabledToSend,Properties.Resources.ReceiverIsNotEnabled);
                    // Returning here leaves the command out of the history and the echo.
                    return;
                }
            }

            // History holds no duplicates. A repeated command only moves to the front, and LAST is
            // created with the first new command.
            if (!Commands.Contains(SendText))
            {
                Commands.Insert(0, SendText);
                if (_lastCommand == null)
                {
                    _lastCommand = new MenuItem(SendLastCommand, "LAST", SendText, "The last command sent");
                    QuickCommands.Add(_lastCommand);
                }
            }
            else
            {
                var index = Commands.IndexOf(SendText);
                Commands.Move(index, 0);
            }

            var time = string.Empty;
            if (ShowTimestamps)
            {
                time = string.Format("{0:HH:mm:ss.fff} ", DateTime.UtcNow);
            }
            // The echo goes straight to FinalAppend, so skip filters and the append queue do not
            // affect it.
            FinalAppend(string.Format("{1}>> {0}\n", SendText, time), "#32CD32");
            // Clearing through the setter also re-evaluates CanSend.
            SendText = null;
        }

        private void SendCustom(MenuItem obj)
        {
            var dictionary = new Dictionary<string, FormItem>();
            dictionary.Add(CustomCommand, new StringFormItem(CustomCommand, "Command"));

            // The overlay is shown without waiting, and the Hidden handler does the sending.
            var msg = FormOverlayMessage.Show(dictionary);
            msg.Hidden += (sender, args) =>
                          {
                              // Runs when the overlay closes; only a command confirmed with OK is
                              // sent. Send then checks the command text and rejects it if it is empty.
                              if (msg.Result != MessageResult.OK)
                                  return;

                              SendText = msg.Data[CustomCommand].Value as string;
                              SendCommand.Execute(null);
                          };
        }

        private void SendJShow(MenuItem obj)
        {
            // Goes through Send, so the command is echoed, kept in history and stored as LAST like
            // a typed one.
            SendText = "$JSHOW";
            Send();
        }

        private void SendLastCommand(MenuItem obj)
        {
            // Resends the item's Text, which Send keeps as the last forwarded command.
            SendText = obj.Text;
            Send();
        }

        public void ShowCapturedDataScreen()
        {
            var receiver = _receiver as HemisphereReceiver;
            // The file name is null when the current receiver has no capture stream.
            var model = new CapturedInputDataMessage(Locations, receiver?.CaptureDataStream?.CapturingFileName);
            model.Show();
        }

        private void ToggleLogging(MenuItem item)
        {
            // IsSelected tracks whether this item last hid logging, and the item's text names the
            // next action.
            if (!item.IsSelected)
            {
                SendText = "HIDE LOG";
                Send();
                item.Text = "Show logging";
            }
            else
            {
                SendText = "SHOW LOG";
                Send();
                item.Text = "Hide logging";
            }
            item.IsSelected = !item.IsSelected;
        }

        private void TogglePerformanceClocking()
        {
            IsPerformanceClocking = !IsPerformanceClocking;
        }

        private void ToggleRunning()
        {
            IsRunning = !IsRunning;
        }

        /// <summary>
        /// Must run while _receiver still refers to the old receiver, because NmeaDevice is read
        /// from it. Removing a handler that was never added has no effect.
        /// </summary>
        private void UnsubscribeReceiver()
        {
            var receiver = _receiver;

            if (receiver != null)
            {
                receiver.DataProcessed -= OnDataProcessed;
            }

            if (NmeaDevice != null)
            {
                NmeaDevice.NmeaReceived -= WhenNmeaReceived;
                NmeaDevice.NmeaParseFailed -= WhenNmeaParseFails;
                NmeaDevice.Error -= WhenNmeaErrorOccurs;
                NmeaDevice.GnssPositionReceived -= WhenPositionReceived;

                if (_subscribedProvider != null)
                {
                    _subscribedProvider.PulseReceived -= WhenPulseReceived;
                }
                if (NmeaDevice is SynchronizedNmeaGnssDevice)
                {
                    var synchronizedNmeaGnssDevice = (SynchronizedNmeaGnssDevice) NmeaDevice;
                    synchronizedNmeaGnssDevice.NmeaStringSetReceived -= WhenNmeaStringSetReceived;
                    synchronizedNmeaGnssDevice.InformationalLog -= WhenInformationalLogReceived;
                }
            }
        }

        /// <summary>
        /// Updates the <see cref="_receiver"/> based on the <see cref="IGnssReceiverHost"/>
        /// </summary>
        private void UpdateReceiver()
        {
            // Runs before _receiver is reassigned, so the handlers come off the old receiver's
            // processor.
            UnsubscribeReceiver();

            // Get a reference to the previous receiver
            var previousReceiver = _receiver;

            // Assign the current receiver to the receiver on the host
            _receiver = _receiverHost.Current;

            if (_receiver != null)
            {
                _receiver.DataProcessed += OnDataProcessed;
            }

            if (NmeaDevice != null)
            {
                if (_receiver == null)
                {
                    NmeaDevice.NmeaReceived += WhenNmeaReceived;
                }
                NmeaDevice.NmeaParseFailed += WhenNmeaParseFails;
                NmeaDevice.Error += WhenNmeaErrorOccurs;
                NmeaDevice.GnssPositionReceived += WhenPositionReceived;

                if (_subscribedProvider != null)
                {
                    _subscribedProvider.PulseReceived -= WhenPulseReceived;
                }

                // Prefers the receiver's provider, and the old provider's pulse handler is removed
                // before the new one is attached.
                _subscribedProvider = _receiver?.DataProvider ?? ((INmeaProcessor) NmeaDevice).DataProvider;

                if (_subscribedProvider != null)
                {
                    _subscribedProvider.PulseReceived += WhenPulseReceived;
                }
            }

            if (_receiver is HemisphereReceiver)
            {
                // The JSHOW quick command is added once and kept even after a different receiver
                // becomes current.
                if (QuickCommands.All(i => i.Key != "JshowCommand"))
                {
                    QuickCommands.Add(new MenuItem(SendJShow, "JshowCommand", "JSHOW", "Show the current receiver configurations", GeodeIcon.DeviceSetup));
                }

                // Handlers are moved off the previous receiver's stream, and the new receiver gets
                // a fresh stream.
                CreateCaptureDataStream(previousReceiver);
            }

            InvalidateCommands();
        }

        /// <summary>
        /// <see cref="IGnssReceiverHost"/> event
        /// </summary>
        private void WhenCurrentDeviceChanges(object sender, EventArgs e)
        {
            UpdateReceiver();
            // Like the constructor, this gives the capture stream created by UpdateReceiver its
            // receiver.
            if (_receiver is HemisphereReceiver hemisphereReceiver)
                hemisphereReceiver.CaptureDataStream?.UpdateReceiver();
        }

        /// <summary>
        /// Shows receiver informational messages in their own color.
        /// </summary>
        private void WhenInformationalLogReceived(object sender, NmeaEventArgs e)
        {
            if (e.Message != null)
            {
                AppendText(e.Message + Environment.NewLine, "#FF4500");
            }
        }

        /// <summary>
        /// The error is logged only while the console is visible. On the UI thread the box is cut
        /// to one set plus one line when it is over the limit, and the message goes through
        /// AppendText, so it can be queued or dropped like other text.
        /// </summary>
        private void WhenNmeaErrorOccurs(object sender, GnssDeviceErrorEventArgs e)
        {
            if (e.Exception != null)
            {
                if (IsVisible)
                    _logger.Error(@"Error received from attached GNSS device", e.Exception);

                _application.BeginInvokeOnUI(() =>
                                             {
                                                 if (_console != null)
                                                 {
                                                     if (_console.LineCount > MaxLineCount)
                                                     {
                                                         _console.ReduceTo(_linesPerSet+1);
                                                     }

                                                     AppendText(e.Exception.Message + Environment.NewLine, "#FF0000");

                                                     // Uses the default 350 ms scroll throttle.
                                                     InvalidateScroll();
                                                 }
                                             });
            }
        }

        private void WhenNmeaParseFails(object sender, NmeaEventArgs e)
        {
            if (IsVisible)
            {
                // Raw data counts as binary when a byte is below 9 or above 127. For example,
                // {0x02, 0x41} is shown as "02-41", with no newline added, and only when "show
                // binary" is on.
                if (e.RawData != null && IsBinary(e.RawData))
                {
                    if (!_showBinary)
                        return;

                    var time = string.Empty;

                    if (ShowTimestamps)
                    {
                        time = string.Format("{0:HH:mm:ss.fff} ", DateTime.UtcNow);
                    }

                    AppendText(time + BitConverter.ToString(e.RawData), "#0000FF");
                    return;
                }

                // The override makes parse failures show even while running is off and scrolling
                // is paused.
                DisplayNmeaData(e, true, "#0000FF");
            }
            else
            {
                LogNmeaData(e);
            }
        }

        private void WhenNmeaReceived(object sender, NmeaEventArgs e)
        {
            var receiveTime = DateTime.UtcNow;

            _additionalOverhead.Restart();
            // The message of the first sentence decides between showing the sentences and showing
            // the event's message text.
            _lastReceived = NmeaString.GetMessage(e.NmeaStrings.FirstOrDefault());
            // An event without a timestamp keeps the previous time.
            _lastTime = e.TimeStamp ?? _lastTime;

            if (_lastReceived != null)
            {
                    if (!_hideLogging)
                    {
                     DisplayNmeaData(e);
                }
            } else if (e.Message != null && !_hideLogging)
            {
                var time = string.Empty;

                if (ShowTimestamps)
                {
                    time = string.Format("{0:HH:mm:ss.fff} ", e.LocalReceiveTime ?? DateTime.UtcNow);
                }

                AppendText(time + e.Message, "#9932CC");
            }
        }

        private void WhenNmeaStringSetReceived(object sender, NmeaEventArgs e)
        {
            // Flipping on every set makes consecutive sets use different default colors.
            IsAlternateColor = !IsAlternateColor;

            _positionOverhead.Restart();
            // The set size is recorded even when logging is hidden, because trimming depends on
            // it.
            _linesPerSet = e.NmeaStrings.Count;

            if (_hideLogging)
            {
                return;
            }

            var color = (string) null;
            var part = (string) null;

            DisplayNmeaData(e);

            if (part != null)
            {
                AppendText(part, "#0000FF");
            }
            if (color != null)
            {
                AppendText(color, "#FF9800");
            }
        }

        private void WhenPositionReceived(object sender, GnssPositionReceivedEventArgs e)
        {
            // Needs clocking on, running on, scrolling not paused and a position present.
            if (IsPerformanceClocking && IsRunning && e.Position != null && !PausedScroll)
            {
                var text = string.Empty;

                if (_positionOverhead.ElapsedMilliseconds > 1)
                {
                    text = $"\\t{_positionOverhead.ElapsedMilliseconds} ms position overhead\\n";
                }

                // The timing text goes straight to FinalAppend, so the append queue and the skip
                // and replace filters do not apply to it.
                text = text + $"{DateTime.UtcNow:HH:mm.ss.fff} {e.Position.GetElapsedTime().TotalMilliseconds:N2} ms RX time." + Environment.NewLine +
                       $" GNSS: {e.Position.TimeStamp:HH:mm.ss.fff} Local: {e.Position.ReceiveTime:HH:mm.ss.fff}" + Environment.NewLine;

                if (NmeaDevice is INmeaProcessor processor)
                {
                    // A failure to read the estimated rate only logs a warning, and the remaining
                    // timing text is still shown.
                    try
                    {
                        text = text + "update rate: " + processor.EstimatedUpdateRate.AsHemisphereString() + " hz" + Environment.NewLine;
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn(ex.Message);
                    }
                }

                FinalAppend(text, "#FF9800");
            }
        }

        private void WhenPulseReceived(object sender, EventArgs e)
        {
            if (_hideLogging)
            {
                return;
            }

            // Adds one line per pulse, formatted from the resource text with the current UTC time.
            AppendText(string.Format(Properties.Resources.PPSSignalReceived, DateTime.UtcNow), "#0000FF");
        }

        #endregion
        #region Private Fields
        /// <summary>
        /// The current delayed-flush task. It is only checked and replaced while the buffer lock is
        /// held.
        /// </summary>
        private Task _appendTask;
        /// <summary>
        /// Starts at the same "00:00" text that DisableDataCapture restores.
        /// </summary>
        private string _timerText = "00:00";
        #endregion
    }
}
