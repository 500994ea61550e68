/*
 * Describes one satellite for a sky-plot display: its signal strength as a percentage, its
 * constellation and display number, and a canvas position derived from azimuth and elevation. The
 * constructor does the work in a fixed order. The radius scale comes from the diameter and the
 * centre from the canvas size, and both are needed for the offsets. The constellation is derived
 * from the Id, which must already be set. Commands show the position or the signal details as
 * toast notifications.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Geometry;
using GARRINIX.Positioning;
using Mvvm.Core;
using Mvvm.Core.Notification;
using static GalaSoft.MvvmLight.ObservableObject;

namespace Geode.Core.ViewModel
{
    public class SatelliteData : UIDispatcherViewModelBase
    {
        private const int BorderWidth = 1;
        /// <summary>
        /// Scale denominator: the distance from the centre is (90 - elevation) times radius / 180.
        /// </summary>
        private const int MaxRadius = 180;
        private const int Padding = 0;
        private static readonly Point2D CenterPoint = new Point2D();
        private readonly double _diameter;
        private readonly int _signalToNoiseRatio;
        private int? _adjustedPrn;
        private double _azimuth;
        private ICommand _clickCommand;
        private double _elevation;
        private string _id;
        private int _radius;
        private double _radiusMultiplier;
        private SatelliteConstellation _satelliteConstellation;
        private ICommand _showSignalStrengthInfoCommand;
        private int _signalStrenthPercentage;
        private double _xPositionFromCanvasLeft;
        private double _yPositionFromCanvasTop;
        public SatelliteData(Satellite satellite, double diameter, double canvasSize, int diffStatusOfCorrectionSatelliteInUse)
        {
            Satellite = satellite;
            DiffStatusOfCorrectionSatelliteInUse = diffStatusOfCorrectionSatelliteInUse;
            _signalToNoiseRatio = Satellite.SignalToNoiseRatio;
            // Integer scaling in which a ratio of 70 maps to 100, clamped to 0..100: a ratio of 35
            // gives 50, 80 gives 114 and is clamped to 100, and a negative ratio gives 0.
            _signalStrenthPercentage = _signalToNoiseRatio * 100 / 70;
            if (_signalStrenthPercentage > 100)
            {
                _signalStrenthPercentage = 100;
            }
            if (_signalStrenthPercentage < 0)
            {
                _signalStrenthPercentage = 0;
            }
            Azimuth = Satellite.Azimuth;
            Elevation = Satellite.Elevation;
            _diameter = diameter;
            // The radius has to be known before the offsets are computed, and it depends on
            // _diameter, which is assigned just above.
            UpdateRadius();
            CenterInTheMiddle((int)canvasSize);
            var xOffset = GetPlotXOffset();
            // Example: diameter 200 gives radius 198 and multiplier 1.1, and a 300 canvas puts the
            // centre at 150. Elevation 45 at azimuth 90 then gives an X offset of 49.5, rounded to
            // 50, and a Y offset of 0, placing the satellite at (200, 150).
            XPositionFromCanvasLeft = (int)CenterPoint.X + xOffset;
            var yOffset = GetPlotYOffset();
            YPositionFromCanvasTop = (int)CenterPoint.Y + yOffset;
            Id = Satellite.Id.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            // Needs Id, assigned just above. An undetected constellation leaves
            // SatelliteConstellation at its default value and PrnPrefix null.
            var constellation = GetConstellation();
            if (constellation.HasValue)
            {
                SatelliteConstellation = constellation.Value;
                PrnPrefix = GetPrnPrefix(SatelliteConstellation);
            }
            if (Satellite.UsedInFix.GetValueOrDefault())
            {
                UsedInFix = true;
            }
            // SBAS satellites also count as used when their ratio is negative or above 10,
            // whatever the receiver's own flag says.
            if (SatelliteConstellation == SatelliteConstellation.Sbas)
            {
                if (Satellite.SignalToNoiseRatio < 0 || Satellite.SignalToNoiseRatio > 10)
                {
                    UsedInFix = true;
                }
            }
        }

        public int AdjustedPrn
        {
            get
            {
                // Computed on first read and cached; a non-numeric Id gives 0. For SBAS, 87 is
                // added and the result is kept only within 120..138: Id 33 becomes 120, while Id
                // 60 gives 147 and so stays 60.
                if (!_adjustedPrn.HasValue)
                {
                    int prn;
                    int.TryParse(Id, out prn);
                    _adjustedPrn = prn;
                    if (SatelliteConstellation == SatelliteConstellation.Sbas)
                    {
                        int adjustedPrn = prn + 87;
                        if (adjustedPrn >= 120 && adjustedPrn <= 138)
                        {
                            _adjustedPrn = adjustedPrn;
                        }
                    }
                }
                return _adjustedPrn.GetValueOrDefault();
            }
        }

        public double Azimuth
        {
            get { return _azimuth; }
            set { Set(ref _azimuth, value); }
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand ?? (_clickCommand = new RelayCommand(Click)); }
        }

        public int DiffStatusOfCorrectionSatelliteInUse { get; }

        public string DisplayNumber
        {
            // A null prefix concatenates as empty, so an undetected constellation shows just the
            // number.
            get { return PrnPrefix + AdjustedPrn; }
        }

        public double Elevation
        {
            get { return _elevation; }
            set { Set(ref _elevation, value); }
        }

        public bool HasSkyPlotData
        {
            get
            {
                // Negative angles, or both angles exactly zero, are treated as having no sky
                // position.
                if (Azimuth < 0 || Elevation < 0)
                {
                    return false;
                }
                if (Azimuth.Equals(0))
                {
                    if (Elevation.Equals(0))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public string Id
        {
            get { return _id; }
            set { Set(ref _id, value); }
        }

        public bool IsTracking
        {
            get
            {
                // A satellite counts as tracked if it has any signal or, outside SBAS, if it is
                // used in the fix. In either case its constellation must also be something other
                // than Unknown.
                if (SignalStrenthPercentage > 0 ||
                    (UsedInFix.GetValueOrDefault() && SatelliteConstellation != SatelliteConstellation.Sbas))
                {
                    return SatelliteConstellation != SatelliteConstellation.Unknown;
                }
                return false;
            }
        }

        public string PrnPrefix { get; internal set; }

        public Satellite Satellite { get; }

        public SatelliteConstellation SatelliteConstellation
        {
            get { return _satelliteConstellation; }
            set { Set(ref _satelliteConstellation, value); }
        }

        public ICommand ShowSignalStrengthInfoCommand
        {
            get { return _showSignalStrengthInfoCommand ?? (_showSignalStrengthInfoCommand = new RelayCommand(ShowInfo)); }
        }

        public int SignalStrengthDisplay
        {
            get
            {
                // Zero strength is reported as 1, so this never returns 0; other values pass
                // through unchanged.
                if (_signalStrenthPercentage == 0)
                {
                    return 1;
                }
                return _signalStrenthPercentage;
            }
        }

        public int SignalStrenthPercentage
        {
            get { return _signalStrenthPercentage; }
            set { Set(ref _signalStrenthPercentage, value); }
        }

        public bool? UsedInFix { get; }

        public double XPositionFromCanvasLeft
        {
            get { return _xPositionFromCanvasLeft; }
            set { Set(ref _xPositionFromCanvasLeft, value); }
        }

        public double YPositionFromCanvasTop
        {
            get { return _yPositionFromCanvasTop; }
            set { Set(ref _yPositionFromCanvasTop, value); }
        }

        /// <summary>
        /// Writes the static centre, which moves the reference point for every instance, not just
        /// this one.
        /// </summary>
        public void CenterInTheMiddle(int canvasSize)
        {
            CenterPoint.X = canvasSize / 2.0;
            CenterPoint.Y = canvasSize / 2.0;
        }

        private void Click()
        {
            var title = $"Az: {Azimuth} El: {Elevation}";
            ToastNotification.SendNormal(title, title);
        }

        /// <summary>
        /// Detection order matters: the SBAS check on the Id wins over the talker, a recognised
        /// talker wins over the PRN ranges, and null means nothing matched. GPS is returned only
        /// from its talker. For example, Id "70" with no talker falls in 65..96 and gives Glonass.
        /// </summary>
        public SatelliteConstellation? GetConstellation()
        {
            if (SbasCluster.IsSbas(Id))
            {
                return SatelliteConstellation.Sbas;
            }

            if (Satellite.Talker != null)
            {
                // Case-insensitive; an unrecognised talker falls through to the PRN ranges.
                switch (Satellite.Talker.ToUpperInvariant())
                {
                    case "GL":
                        return SatelliteConstellation.Glonass;
                    case "GA":
                        return SatelliteConstellation.Galileo;
                    case "GB":
                        return SatelliteConstellation.Beidou;
                    case "GQ":
                        return SatelliteConstellation.Qzss;
                    case "GP":
                        return SatelliteConstellation.Gps;
                }
            }
            
            int prn;
            if (int.TryParse(Id, out prn))
            {
                if (prn >= 65 && prn <= 96)
                {
                    return SatelliteConstellation.Glonass;
                }
                if (prn >= 193 && prn <= 200)
                {
                    return SatelliteConstellation.Qzss;
                }
                if (prn >= 201 && prn <= 235)
                {
                    return SatelliteConstellation.Beidou;
                }
            }

            return null;
        }

        public int GetPlotXOffset()
        {
            // Distance from the centre grows as elevation falls: elevation 90 plots at the centre
            // and elevation 0 at the full radius. Sine takes the horizontal share, so azimuth 90
            // points right. Convert.ToInt32 rounds halves to even.
            var dblM = (90 - Elevation) * _radiusMultiplier;
            var dblOffset = dblM * Math.Sin(Azimuth * (Math.PI / 180));
            var intOffset = Convert.ToInt32(dblOffset);
            return intOffset;
        }

        public int GetPlotYOffset()
        {
            var dblM = (90 - Elevation) * _radiusMultiplier;
            var dblOffset = dblM * Math.Cos(Azimuth * (Math.PI / 180));
            var intOffset = Convert.ToInt32(dblOffset);
            // Negated because canvas Y grows downward, so azimuth 0 plots above the centre:
            // elevation 0 with multiplier 1.1 gives -99.
            intOffset = -intOffset;
            return intOffset;
        }

        private string GetPrnPrefix(SatelliteConstellation satelliteConstellation)
        {
            switch (satelliteConstellation)
            {
                case SatelliteConstellation.Unknown:
                    return "";
                case SatelliteConstellation.Gps:
                    return "";
                case SatelliteConstellation.Glonass:
                    return "";
                case SatelliteConstellation.Sbas:
                    return "";
                case SatelliteConstellation.Beidou:
                    return "C";
                case SatelliteConstellation.Galileo:
                    return "E";
                case SatelliteConstellation.Qzss:
                    return "J0";
                default:
                    throw new ArgumentOutOfRangeException(nameof(satelliteConstellation), satelliteConstellation, null);
            }
        }
        private static int GetRadius(double diameter)
        {
            // Convert.ToInt16 rounds the diameter and throws OverflowException outside the Int16
            // range; 200 gives 198.
            var result = Convert.ToInt16(diameter);
            return result - (2*BorderWidth);
        }

        private static double GetRadiusMultipler(int radius)
        {
            return radius / (double)MaxRadius;
        }

        public bool IsCorrection()
        {
            // True when this satellite's adjusted PRN equals the number supplied for the
            // correction satellite in use.
            return DiffStatusOfCorrectionSatelliteInUse == AdjustedPrn;
        }

        private void ShowInfo()
        {
            ToastNotification.SendNormal(string.Empty,
                $"{AdjustedPrn}: {SignalStrenthPercentage}% snr: {_signalToNoiseRatio}");
        }

        /// <summary>
        /// Recomputes only the scale; the stored canvas position is not moved until the offsets are
        /// recalculated and assigned.
        /// </summary>
        public void UpdateRadius()
        {
            _radius = GetRadius(_diameter);
            _radiusMultiplier = GetRadiusMultipler(_radius);
        }
    }
}
