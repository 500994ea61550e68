/*
 * Shows the fix quality of each GNSS position as a text, with the 2D or 3D fix type as the units.
 * For RTK fixed and float fixes on a Hemisphere receiver it checks the active correction source
 * and shows Atlas or GALHAS converged or converging text instead of the generic RTK text. Unknown
 * fix qualities show as invalid and are logged through the current receiver's logger.
 */
using Geode.Core.Model;
using Geode.Core.Properties;

using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Positioning;

using SELVEREN.Common.Logging;

namespace Geode.Core.ViewModel
{
    public class FixQualityLocationItem : LocationItemViewModel
    {
        #region Fields

        private readonly IGnssReceiverHost _receiverHost;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FixQualityLocationItem"/> class.
        /// </summary>
        public FixQualityLocationItem(IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger, int sortOrderId) :
            base(receiverHost, settings, logger, sortOrderId)
        {
            // Kept so the current receiver can be checked for its correction source on every
            // update.
            _receiverHost = receiverHost;
            Caption = Resources.FixInfo;
        }

        protected override void Update(GnssPosition position)
        {
            switch (position.FixQuality)
            {
                case FixQuality.NoFix:
                    Data = Resources.Invalid;
                    break;

                case FixQuality.AutonomousGps:
                    Data = Resources.GPS;
                    break;

                case FixQuality.DifferentialGps:
                    Data = Resources.DGPS;
                    break;

                case FixQuality.Pps:
                    Data = Resources.PPS;
                    break;

                case FixQuality.RtkFixed:
                    // Only a Hemisphere receiver gives the correction source; any other receiver
                    // gets the plain RTK fixed text.
                    if (_receiverHost.Current is HemisphereReceiver receiver)
                    {
                        if (receiver.ActiveCorrectionSource == CorrectionSourceType.ATLAS)
                        {
                            Data = "Atlas Converged";
                            // The break leaves the switch here, so the generic RTK fixed text
                            // below is skipped.
                            break;
                        }

                        // ALTPPP is shown with the GALHAS name.
                        if (receiver.ActiveCorrectionSource == CorrectionSourceType.ALTPPP)
                        {
                            Data = "GALHAS Converged";
                            break;
                        }
                    }
                    Data = Resources.RTKFix;
                    break;

                case FixQuality.RtkFloat:
                    // Same source check as the fixed case, but with "converging" texts for a float
                    // solution.
                    if (_receiverHost.Current is HemisphereReceiver receiver2)
                    {
                        if (receiver2.ActiveCorrectionSource == CorrectionSourceType.ATLAS)
                        {
                            Data = "Atlas Converging";
                            break;
                        }

                        if (receiver2.ActiveCorrectionSource == CorrectionSourceType.ALTPPP)
                        {
                            Data = "GALHAS Converging";
                            break;
                        }
                    }
                    Data = Resources.RTKFloat;
                    break;

                case FixQuality.Estimated:
                    Data = Resources.DeadReckoning_Estimated;
                    break;

                case FixQuality.Manual:
                    Data = Resources.Manual;
                    break;

                case FixQuality.Simulator:
                    Data = Resources.Simulated;
                    break;

                case FixQuality.SbasWaas:
                    Data = Resources.WAAS;
                    break;

                default:
                    Data = Resources.Invalid;
                    // Logging goes through null-conditional calls, so a missing receiver or logger
                    // only skips the log.
                    _receiverHost?.Current?.Logger?.Error($"{"Update"} - {"FixQuality"} not fou value: {position.FixQuality}");
                    break;
            }

            // The units field shows the fix dimension, separately from the fix quality text above.
            switch (position.FixType)
            {
                case FixType.Fix2D:
                    Units = Resources.TwoDimensional;
                    break;

                case FixType.Fix3D:
                    Units = Resources.ThreeDimensional;
                    break;

                default:
                    // For other fix types the units are cleared only when Receiver or its
                    // SatelliteInfo is null; otherwise the previous text stays.
                    if (Receiver == null || Receiver.SatelliteInfo == null)
                    {
                        Units = string.Empty;
                    }

                    break;
            }
        }
    }
}
