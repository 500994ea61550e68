using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARRINIX.Devices;
using GARRINIX.Logging;
using GARRINIX.Properties;
using GARRINIX.Units;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Tracks the current position as reported from the GNSS device, as well as keeping track of the positions in a track that has been generated. 
    /// </summary>
    public class GnssPositionTracker
    {
        private static readonly GeoDistance? DefaultMinimumDistance = new GeoDistance(3);

        private readonly IGnssDevice _gnssDevice;
        private readonly Queue<GnssPosition> _lastTrackPositions = new Queue<GnssPosition>();
        private Timer _activityTimer;
        private GeoDistance? _minimumDistance;
        private double? _pdopThreshold;
        private double _tolerance = Math.Pow(1.05, 2);
        private GnssPosition _lastReceived = null;

        private object _locker = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="GnssPositionTracker" /> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <exception cref="System.ArgumentNullException">if device is null.</exception>
        public GnssPositionTracker(IGnssDevice device)
        {
            MinimumTime = new TimeSpan(0, 0, 10);

            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            _gnssDevice = device;
            _gnssDevice.GnssPositionReceived += WhenPositionIsReceived;
            _minimumDistance = DefaultMinimumDistance;
        }

        /// <summary>
        /// Raised when the status of the current GNSS position has changed, such as when a valid fix is received or lost.
        /// </summary>
        public event EventHandler<GnssPositionStatusChangedEventArgs> StatusChanged
        {
            add { _gnssDevice.GnssPositionStatusChanged += value; }
            remove { _gnssDevice.GnssPositionStatusChanged -= value; }
        }

        /// <summary>
        /// Raised when the track is changed, primarily when a new point has been added. 
        /// </summary>
        /// <remarks>
        /// Provides event data with the last point added.
        /// </remarks>
        public event EventHandler<TrackListChangedEventArgs> TrackListChanged;

        /// <summary>
        /// Gets or sets the minimum distance between two positions that should exist for the latter position to be added to the track. 
        /// </summary>
        /// <value>
        /// The minimum distance. The default value is 3 meters.
        /// </value>
        /// <exception cref="System.ArgumentException">TheMinimumDistanceCannotBeNegative - GARRINIX.Properties.Resources.TheMinimumDistanceCannotBeNegative</exception>
        public GeoDistance? MinimumDistance
        {
            get { return _minimumDistance; }
            set
            {
                if (value.HasValue && value.Value.Meters < 0)
                {
                    throw new ArgumentException(Resources.TheMinimumDistanceCannotBeNegative);
                }

                _minimumDistance = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum time that must elapse between positions received for the latest position to be added to the track.
        /// </summary>
        /// <value>
        /// The minimum time. The default value is 10 seconds.
        /// </value>
        public TimeSpan? MinimumTime { get; set; }

        /// <summary>
        /// Gets or sets the PDOP threshold that can be exceeded for a position to not be added to the track. This can be used to filter out jumps caused by inaccurate positioning, ensuring that a low quality position is not added to the track.
        /// </summary>
        /// <value>
        /// The PDOP threshold. By default, this value is null and no filtering will occur. If specified, then positions received with a PDOP greater than the specified value will not be added to the track.
        /// </value>
        /// <exception cref="System.ArgumentException">ThePdopThresholdCannotBeNegative - GARRINIX.Properties.Resources.ThePdopThresholdCannotBeNegative</exception>
        public double? PdopThreshold
        {
            get { return _pdopThreshold; }
            set
            {
                if (value.HasValue && value < 0.0)
                {
                    throw new ArgumentException(Resources.ThePdopThresholdCannotBeNegative);
                }

                _pdopThreshold = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not backlight should be kept on.
        /// </summary>
        /// <value><c>true</c> if backlight should be prevented from dimming; otherwise, <c>false</c>.</value>
        public bool PreventBacklightDim { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device should be prevented from suspending.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the device should be prevented from suspending; otherwise, <c>false</c>.
        /// </value>
        public bool PreventDeviceSuspend { get; set; }

        /// <summary>
        /// Gets the route accuracy represented as a value between 0.0 and 1.0 (the higher, the more accurate points will be added to the track).
        /// </summary>
        public double RouteAccuracy
        {
            get { return 2 - Math.Sqrt(_tolerance); }
            set
            {
                if (value < 0.0 || value > 1.0)
                {
                    throw new ArgumentException("RouteAccuracy must be a double between 0.0 and 1.0");
                }

                _tolerance = Math.Pow(2 - value, 2);
            }
        }

        /// <summary>
        /// Gets or sets the number of thrown points.
        /// </summary>
        /// <value>The number of thrown points.</value>
        internal int ThrownPoints { get; private set; }

        /// <summary>
        /// Gets the last position in the track, if there is one.
        /// </summary>
        /// <returns>The last position added to the track, or null if one is not available.</returns>
        public GnssPosition LastTrackPosition
        {
            get
            {
                if (_lastTrackPositions.Count > 0)
                {
                    return _lastTrackPositions.ElementAt(_lastTrackPositions.Count - 1);
                }

            return null;
            }
        }

        /// <summary>
        /// Starts this instance of the tracker.
        /// </summary>
        public void Start()
        {
            _gnssDevice.EnableAsync();
            _activityTimer = new Timer(WhenActivityTimerTicks, null, 50000, 50000);
        }

        /// <summary>
        /// Stops this instance of the tracker.
        /// </summary>
        public void Stop()
        {
            // have to manually add the last point received due to needed accuracy filtering
            if (_lastReceived != null)
            {
                lock (_locker)
                {
                    if (_lastTrackPositions.Count > 0)
                    {
                        if (_lastReceived != LastTrackPosition)
                        {
                            if (CanAddPointIfFixIsGood(_lastReceived.FixType))
                            {
                                ThrownPoints--;

                                RaiseTrackListChanged(_lastReceived);
                            }
                        }
                    }
                }
            }

            _lastReceived = null;

            if (_activityTimer != null)
            {
                _activityTimer.Dispose();
                _activityTimer = null;
            }
        }

        /// <summary>
        /// Raises the track list changed.
        /// </summary>
        /// <param name="lastPosition">The last position added to the track.</param>
        protected void RaiseTrackListChanged(GnssPosition lastPosition)
        {
            if (TrackListChanged != null)
            {
                TrackListChanged(this, new TrackListChangedEventArgs(lastPosition));
            }
        }

        private double SquareDistance(double x, double y)
        {
            return x*x + y*y;
        }

        private void WhenActivityTimerTicks(object state)
        {
        }

        private bool CanAddPointIfFixIsGood(FixType fixType)
        {
            var canAddPoint = false;

            switch (fixType)
            {
                case FixType.TwoDimensional:
                    canAddPoint = true;
                    break;
                case FixType.ThreeDimensional:
                    canAddPoint = true;
                    break;
            }

            return canAddPoint;
        }

        private void WhenPositionIsReceived(object sender, GnssPositionReceivedEventArgs e)
        {
            if (_activityTimer == null)
            {
                return;
            }

            if (e.Position == null)
            {
                return;
            }

            var currentPosition = _lastReceived = e.Position;

            if (!CanAddPointIfFixIsGood(currentPosition.FixType))
            {
                return;
            }

            lock (_locker)
            {
                int trackPointCount = _lastTrackPositions.Count;

                if (trackPointCount >= 1)
                {
                    if (PdopThreshold != null
                        && currentPosition.Accuracy.PositionalDilution != null
                        && currentPosition.Accuracy.PositionalDilution > PdopThreshold)
                    {
                        ThrownPoints++;

#if DEBUG
                        Logger.Instance.Debug($"Thrown data from the supplied pdop threshold. Current {ThrownPoints}.");
#endif
                        return;
                    }

                    var timeSinceLastByDevice = currentPosition.TimeStamp - LastTrackPosition.TimeStamp;

                    // don't accept points too often, just record the latest and skip the old ones
                    if (MinimumTime != null)
                    {
                        if (timeSinceLastByDevice < MinimumTime)
                        {
                            ThrownPoints++;

#if DEBUG
                            Logger.Instance.Debug($"Thrown data from the required interval. Current {ThrownPoints}.");
#endif
                            return;
                        }
                    }

                    var distance = currentPosition.DistanceTo(LastTrackPosition);

                    // don't accept points too close to each other, just record the latest and skip the old ones
                    if (_minimumDistance.HasValue && distance < _minimumDistance.Value)
                    {
                        ThrownPoints++;

#if DEBUG
                        Logger.Instance.Debug($"Thrown data from the required distance difference. Current {ThrownPoints}.");
#endif
                        return;
                    }

                    if (trackPointCount >= 2)
                    {
                        var secondLastPosition = _lastTrackPositions.ElementAt(_lastTrackPositions.Count - 2);

                        var dist1 = SquareDistance(currentPosition.Latitude - secondLastPosition.Latitude, currentPosition.Longitude - secondLastPosition.Longitude);
                        var dist2 = SquareDistance(LastTrackPosition.Latitude - currentPosition.Latitude, LastTrackPosition.Longitude - currentPosition.Longitude);
                        var distance2 = dist1 + dist2;

                        if (Math.Abs(dist1) > double.Epsilon && distance2 >= dist1 && distance2/dist1 < _tolerance)
                        {
                            ThrownPoints++;

#if DEBUG
                            Logger.Instance.Debug($"Thrown data from being generally inaccurate. Current {ThrownPoints}.");
#endif
                            return;
                        }
                    }
                }
            }

            _lastTrackPositions.Enqueue(currentPosition);

            if (_lastTrackPositions.Count > 2)
            {
                _lastTrackPositions.Dequeue();
            }

#if DEBUG
            Logger.Instance.Debug($"Current track count {_lastTrackPositions.Count}.");
#endif
            RaiseTrackListChanged(currentPosition);
        }
    }
}
