/*
 * Turns parsed NMEA sentences into positions whose local receive times are corrected against GPS
 * time. ProcessNmeaString groups sentences that share a GPS time into one set and builds a
 * position from it. For the first position of each new set, AdjustPosition tracks the update rate,
 * keeps a rolling average of local-minus-GPS clock offsets, picks a reference position and shifts
 * later receive times to match that reference. A pending timing pulse, timed by a stopwatch that
 * the pulse handler restarts, overrides the reference when it is under 950 ms old. A timer marks
 * the fix invalid when positions stop arriving within the expected interval.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using SELVEREN.Common.Logging;
using GARRINIX.Nmea;
using GARRINIX.Positioning;

namespace GARRINIX.Devices
{
    public class SynchronizedNmeaGnssDevice : NmeaGnssDevice
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Starting watchdog period in ms, and the upper bound on the interval derived from the
        /// update rate.
        /// </summary>
        private const int DefaultTimeout = 10000;

        public SynchronizedNmeaGnssDevice(IGnssDataProvider dataProvider, ILogger logger) : base(dataProvider, logger)
        {
            _logger = logger;
        }

        public SynchronizedNmeaGnssDevice(ILogger logger) : base(logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// When true, the watchdog still logs a timeout but neither raises an error nor clears the
        /// fix.
        /// </summary>
        public bool DisableDataWatchdog { get; set; }
        public bool IsVariableRateNmea
        {
            get => _isVariableRateNmea;
            // Setting this to true reports a device error flagged false.
            private set
            {
                _isVariableRateNmea = value;
                if (value)
                    RaiseError(new GnssDeviceErrorEventArgs(new InvalidDataException(Properties.Resources.NmeaIsComingAtVariableRate), false));
            }
        }

        private Timer _dataWatchdog;
        /// <summary>
        /// Watchdog period in ms: three update intervals clamped to 1000..10000. It is zero until
        /// the first set is processed, then DefaultTimeout until a rate is learned.
        /// </summary>
        private int _expectedDataIntervalMs;
        private TimeSpan? _updateRate;
        private GnssPosition _referencePosition;
        private uint _positionsReceived;
        /// <summary>
        /// Clock offset average saved when the current reference was chosen; compared with the new
        /// average to decide whether to choose again.
        /// </summary>
        private double _referenceAverage;
        /// <summary>
        /// The 30 most recent local-minus-GPS offsets in ms, oldest first.
        /// </summary>
        private readonly List<double> _clockOffsets = new List<double>();
        /// <summary>
        /// Restarted by the pulse handler and stopped by InvalidatePpsSignal, both under a lock on
        /// the stopwatch itself.
        /// </summary>
        private readonly Stopwatch _pulseStopwatch = new Stopwatch();
        private readonly Stopwatch _referenceAge = new Stopwatch();
        /// <summary>
        /// Sentences collected for the current GPS time, with that time and the local time the set
        /// started.
        /// </summary>
        private NmeaStringSet _nmeaSet = new NmeaStringSet();
        private DateTime? _lastPulseCorrection;
        private bool _isVariableRateNmea;
        private int _invalidReceiveTimeCount;
        /// <summary>
        /// Sentence type whose GPS time last started a set.
        /// </summary>
        private string _syncMessage;

        protected override void WhenPulseReceieved(object sender, EventArgs e)
        {
            // A stopwatch still running means the previous pulse was never matched to a position;
            // this is reported and the pulse is then overwritten.
            if (_pulseStopwatch.IsRunning)
                RaiseError(new GnssDeviceErrorEventArgs(new InvalidDataException($"PPS signal received and previous signal from {_pulseStopwatch.ElapsedMilliseconds} ms ago had not been processed"), false));

            lock (_pulseStopwatch)
                _pulseStopwatch.Restart();
        }

        protected override void InternalDisable()
        {
            base.InternalDisable();
            _logger.Info("Disabling Snychronized NMEA GNSS Device.");
            _dataWatchdog?.Dispose();
            _dataWatchdog = null;
            Position = null;
        }

        protected override void InternalEnable()
        {
            try
            {
                _logger.Info("Enabling Synchronized NMEA GNSS Device.");
                _clockOffsets.Clear();

                _referencePosition = null;

                _referenceAge.Restart();
                _referenceAverage = 0;

                // The watchdog starts at 10 s and is recreated with the learned interval after
                // each processed sentence.
                _dataWatchdog = new Timer(OnWatchdogTimeout, null, DefaultTimeout, DefaultTimeout);
                base.InternalEnable();
            }
            catch (Exception ex)
            {
                // Enable failures are reported flagged true, and the device is rolled back through
                // InternalDisable.
                RaiseError(new GnssDeviceErrorEventArgs(ex, true));

                InternalDisable();
            }
        }

        private void OnWatchdogTimeout(object state)
        {
            // A paused or disabled device never times out.
            if (!IsEnabled || IsPaused)
                return;
            var position = Position;
            // Example: with a 1000 ms interval, a position 1200 ms old triggers the timeout; the
            // 50 ms floor applies while the interval is still zero.
            if (position == null || position.GetElapsedTime().TotalMilliseconds > Math.Max(50, _expectedDataIntervalMs))
            {
                // Only the change to Invalid is reported, so repeated ticks during one outage
                // raise a single error.
                if (FixQuality != FixQuality.Invalid)
                {
                    _logger.Warn("Timeout receiving NMEA data");
                    if (DisableDataWatchdog) return;
                    RaiseError(new GnssDeviceErrorEventArgs(new TimeoutException(string.Format(Properties.Resources.NMEADataTimeout, _expectedDataIntervalMs)), false));

                    FixQuality = FixQuality.Invalid;
                    FixType = FixType.Unknown;
                    RaiseGnssFixQualityChanged(new GnssFixQualityChangedEventArgs(FixQuality.Invalid, FixType.Unknown));
                }
            }
        }

        public double AverageClockOffset { get; private set; }

        private void AdjustPosition(GnssPosition position, DateTime receiveTime)
        {
            if (position == null)
                return;
            // The first position is only counted, because there is no earlier position to compare
            // it with.
            _positionsReceived++;
            // On wrap-around the count restarts at 2, so adjustment keeps running instead of
            // treating the next position as a first one.
            if (_positionsReceived == 0) //if we overflow...jump to 2
                _positionsReceived = 2;

            if (_positionsReceived < 2)
                return;

            var lastPosition = Position;

            if (lastPosition == null)
                return;
            InvalidateUpdateRate(position, lastPosition);

            // Keeps an existing receive time; otherwise uses the set's receive time that was
            // passed in.
            if (position.ReceiveTime == null)
                position.ReceiveTime = receiveTime;

            // Reference selection runs before the pulse check, so a usable pulse can replace the
            // reference that was just chosen.
            InvalidateReferencePosition(position);

            InvalidatePpsSignal(position);

            //then we adjust if needed
            if (_referencePosition != null && position != _referencePosition)
            {
                // Example: with a reference stamped 12:00:00.000 and received 12:00:00.080, a
                // position stamped 12:00:01.000 gets receive time 12:00:01.080, keeping the
                // reference's lag.
                if (position.TimeStamp != null)
                {
                    var age = position.TimeStamp.Value - _referencePosition.TimeStamp.Value;
                    var newReceiveTime = _referencePosition.ReceiveTime.Value.Add(age);
                    position.ReceiveTime = newReceiveTime;
                }
            }
        }

        private void InvalidateUpdateRate(GnssPosition position, GnssPosition lastPosition)
        {
            if (lastPosition.TimeStamp == null || position.TimeStamp == null)
                return;
            // Difference between consecutive GPS stamps, for example 200 ms when stamps advance
            // five times a second.
            var updateRate = position.TimeStamp.Value - lastPosition.TimeStamp.Value;
            // Equal stamps are ignored because sentences from the same epoch say nothing about the
            // rate.
            if (updateRate == TimeSpan.Zero)
                return;
            // A gap over 2 s is reported and clears the learned rate instead of being taken as a
            // rate.
            if (updateRate.TotalSeconds > 2)
            {
                RaiseError(new GnssDeviceErrorEventArgs(new InvalidDataException($"Update rate is {updateRate.TotalSeconds} s which is larger than expected between positions"), false));
                _updateRate = null;
                return;
            }
            // A rate change is logged only when a previous rate exists.
            if (updateRate != _updateRate && _updateRate != null)
                RaiseInformationalLog(new NmeaEventArgs{Message = string.Format(Properties.Resources.UpdateRateChanged, updateRate.TotalMilliseconds, _updateRate.Value.TotalMilliseconds)});

            if (updateRate.TotalMilliseconds > 0)
            {
                _updateRate = updateRate;

                // Examples: 200 ms gives 600, raised to the 1000 floor; 1 s gives 3000; 2 s gives
                // 6000, which is under the 10000 cap.
                var timeoutDelay = (int) (updateRate.TotalMilliseconds * 3);
                timeoutDelay = Math.Min(timeoutDelay, DefaultTimeout);
                timeoutDelay = Math.Max(1000, timeoutDelay);
                _expectedDataIntervalMs = timeoutDelay;
            }
            else if (updateRate.TotalMilliseconds < 0)
            {
                // A negative gap means GPS time went backwards; the rate is forgotten but the
                // watchdog interval is kept.
                _updateRate = null;
            }
        }

        private void InvalidateReferencePosition(GnssPosition position)
        {
            if (_referencePosition != null)
            {
                // A reference younger than 1.5 s is kept without any re-evaluation.
                if (_referencePosition.GetElapsedTime().TotalSeconds < 1.5)
                    return;
            }
            // Tries to give Average below at least one value when no offset was recorded yet; an
            // empty list would throw, so nothing is done while it stays empty.
            if (_clockOffsets.Count == 0)
                UpdateClockOffset(position);
            if (_clockOffsets.Count == 0)
                return;
            // Mean over up to 30 offsets, published through AverageClockOffset.
            double newAverage = _clockOffsets.Average();
            AverageClockOffset = newAverage;

            // Up to the third position, only the published average is updated.
            if (_positionsReceived <= 3)
                return;

            // Example: with the reference chosen at an average of 100 ms and a new average of 120,
            // the 20 ms shift exceeds 12, so the reference is reconsidered.
            var averageDelta = Math.Abs(_referenceAverage - newAverage);
            if ((averageDelta < 12 && _referencePosition != null))
                return;
            if (position.ClockOffset == null)
                return;
            double currentDelta = Math.Abs(position.ClockOffset.Value.TotalMilliseconds - newAverage);
            _logger.DebugFormatted("New Avg: {0:N2}.  Current Diff: {1:N2}", newAverage, currentDelta);
            // Continuing that example, an offset of 130 ms is within 15 of 120, so this position
            // becomes the reference with its receive time unchanged.
            if (currentDelta < 15)
            {
                UpdateReferencePosition(position, newAverage);
                return;
            }

            // When this position is far from the average but the average moved over 50 ms, its
            // receive time is rebuilt as GPS time plus the average offset, and the position is
            // made the reference.
            if (averageDelta > 50)
            {
                _logger.DebugFormatted("New Avg: {0:N2}.", newAverage);
                position.ReceiveTime = position.TimeStamp.Value.AddMilliseconds(newAverage);
                UpdateReferencePosition(position, newAverage);
            }
        }

        private void UpdateClockOffset(GnssPosition position)
        {
            if (position == null || position.ClockOffset == null)
                return;
            // Offsets from the first three positions are skipped.
            if (_positionsReceived < 4)
                return;
            double offset = position.ClockOffset.Value.TotalMilliseconds;
            UpdateClockOffset(offset);
        }

        private void UpdateClockOffset(double offset)
        {
            _clockOffsets.Add(offset);

            // Adding the 31st offset drops the oldest, keeping a window of 30.
            if (_clockOffsets.Count > 30)
                _clockOffsets.RemoveAt(0);
        }

        private void UpdateReferencePosition(GnssPosition position, double averageClockOffsetAtTimeOfReference)
        {
            _referenceAge.Restart();
            _referenceAverage = averageClockOffsetAtTimeOfReference;
            _referencePosition = position;

            RaiseInformationalLog(new NmeaEventArgs { Message = $"New Ref. Pos. GPS: {_referencePosition.TimeStamp:HH:mm:ss.fff} Local: {_referencePosition.ReceiveTime:HH:mm:ss.fff} Avg offset {averageClockOffsetAtTimeOfReference:N1}"});
        }

        private void InvalidatePpsSignal(GnssPosition position)
        {
            // Runs only when a pulse has arrived since the last one was consumed.
            if (_pulseStopwatch.IsRunning)
            {
                if (position.TimeStamp != null)
                {
                    // Millisecond part of the GPS stamp, meaning how far past the whole second
                    // this epoch lies.
                    var fraction = position.TimeStamp.Value.Millisecond;
                    lock (_pulseStopwatch)
                    {
                        // Stopping marks the pulse as consumed, so it applies to one position
                        // only, whether that position uses it or rejects it.
                        _pulseStopwatch.Stop();
                        if (_pulseStopwatch.ElapsedMilliseconds > 950)
                        {
                            RaiseError(new GnssDeviceErrorEventArgs(new InvalidDataException($"PPS was too old ({_pulseStopwatch.ElapsedMilliseconds} ms) to use"), false));

                            return;
                        }
                        // Example: with the pulse seen 300 ms ago and a stamp at .200, the 100 ms
                        // beyond the stamp's fraction is subtracted from the receive time.
                        var elapsedSincePulse = _pulseStopwatch.Elapsed.Subtract(TimeSpan.FromMilliseconds(fraction));
                        // The pulse-corrected position becomes the reference without updating
                        // _referenceAverage.
                        _referencePosition = position;
                        position.ReceiveTime = position.ReceiveTime?.Subtract(elapsedSincePulse) ?? DateTime.UtcNow.Subtract(elapsedSincePulse);
                        _lastPulseCorrection = DateTime.UtcNow;
                    }
                }
            }
        }

        protected internal override void ProcessNmeaString(string message, string rawString, DateTime localReceiveTime, DateTime? gpsTime)
        {
            // An unparseable sentence is logged at debug level and dropped, leaving the set and
            // the watchdog untouched.
            if (!NmeaString.TryParseString(rawString, out var nmeaString, false))
            {
                _logger.DebugFormatted("Failed to parse string: {0}", rawString);
                return;
            }
            bool resetKeys = false;

            // First sentence after start: only the sync message, or any message when none is set
            // yet, stamps the set, but resetKeys is set either way.
            if (_nmeaSet.TimeStamp == null)
            {
                if (message == _syncMessage || _syncMessage == null)
                {
                    _nmeaSet.TimeStamp = gpsTime;
                    _nmeaSet.ReceiveTime = localReceiveTime;
                    _syncMessage = message;
                }

                resetKeys = true;
            }
            else if (gpsTime != null && gpsTime > _nmeaSet.TimeStamp && message != "ZDA")
            {
                // A strictly later GPS time from any sentence except ZDA starts a new set, and
                // that sentence type becomes the sync message.
                _nmeaSet.TimeStamp = gpsTime;
                _nmeaSet.ReceiveTime = localReceiveTime;
                _syncMessage = message;
                resetKeys = true;
            }
            // Recognised sentences feed position building; generic ones stop here after being
            // stored.
            if (NmeaString.CanProcessMessage(message))
            {
                _nmeaSet.Add(nmeaString, localReceiveTime);

                if (nmeaString is GenericNmeaString)
                    return; //we're not interested in this right now.

                if (nmeaString is NmeaStringGga gga)
                    RaiseGgaReceived(gga, localReceiveTime);
            }
            else
            {
                // Other sentences are kept in the set but never update the position or restart the
                // watchdog.
                _nmeaSet.AddOther(nmeaString, localReceiveTime);
                return;
            }

            _nmeaSet.RemoveStaleKeys();
            var pos = ProcessStringSet(_nmeaSet);

            // Gives the watchdog a 10 s period until an update rate has been learned.
            if (_expectedDataIntervalMs <= 0)
                _expectedDataIntervalMs = DefaultTimeout;
            if (pos != null)
            {
                // Only the first position of a new set gets an offset recorded and is adjusted;
                // later sentences of that set reuse its corrected receive time.
                if (resetKeys)
                {
                    if (gpsTime != null)
                        UpdateClockOffset((localReceiveTime - gpsTime.Value).TotalMilliseconds);
                    AdjustPosition(pos, _nmeaSet.ReceiveTime ?? localReceiveTime);
                    // The corrected time is stored back on the set so later positions from the
                    // same set share it.
                    if (pos.ReceiveTime != _nmeaSet.ReceiveTime)
                        _nmeaSet.ReceiveTime = pos.ReceiveTime;
                }
                else
                {
                    pos.ReceiveTime = _nmeaSet.ReceiveTime;
                }
            }

            if (_dataWatchdog != null)
            {
                // Recreating the timer restarts its countdown, acting as a keep-alive with the
                // latest interval.
                _dataWatchdog.Dispose();
                _dataWatchdog = new Timer(OnWatchdogTimeout, null, _expectedDataIntervalMs, _expectedDataIntervalMs);
            }

            // Nothing is raised while there is still no position, or when the new one is
            // equivalent to the current one.
            if (pos == null && Position == null)
                return;
            if (pos != null && Position != null && GnssPosition.AreEquivalent(pos, Position))
                return;

            Position = pos;
            RaiseGnssPositionReceived(new GnssPositionReceivedEventArgs(pos));
        }

        public event EventHandler<NmeaEventArgs> InformationalLog;

        protected virtual void RaiseInformationalLog(NmeaEventArgs e)
        {
            // Copies the delegate before the null check; with no subscriber, the message and
            // sentences go to the logger at Info level.
            var informationalLog = InformationalLog;
            if (informationalLog != null)
                informationalLog(this, e);
            else
            {
                if (e.Message != null)
                    _logger.Info(e.Message);
                if (e.NmeaStrings != null)
                {
                    foreach (string s in e.NmeaStrings)
                        _logger.Info(s);
                }
            }
            
        }

        protected void RaiseInformationalLog(string message)
        {
            RaiseInformationalLog(new NmeaEventArgs(DateTime.UtcNow, null, null, null) { Message = message});
        }
    }
}
