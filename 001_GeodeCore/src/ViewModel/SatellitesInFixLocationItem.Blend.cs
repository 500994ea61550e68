/*
 * Shows how many satellites the receiver is using in its fix, as Data and, when a total is known,
 * an "of N" Units suffix. There are two update paths: Update receives a GnssPosition, and
 * WhenSatelliteInfoReceived handles the receiver's satellite-info event. OnReceiverUpdated moves
 * the event subscription from the previous receiver to the new one. Cleanup detaches it from the
 * current receiver. The position's own SatellitesInFix count is the fallback whenever the receiver
 * has no satellite list to read.
 */
using System;
using System.Linq;
using Geode.Core.Model;
using GARRINIX.Devices;
using GARRINIX.Positioning;

namespace Geode.Core.ViewModel
{
    public class SatellitesInFixLocationItem : LocationItemViewModel
    {
        public SatellitesInFixLocationItem(IGnssReceiverHost receiverHost, AppSettings settings, SELVEREN.Common.Logging.ILogger logger, int sortOrderId)
            : base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = Properties.Resources.SatellitesInFix;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            if (Receiver != null)
            {
                Receiver.GnssSatelliteInfoReceived -= WhenSatelliteInfoReceived;
                Logger.Info("Cleanup removed GnssSatelliteInfoReceived");
            }
        }

        /// <summary>
        /// The old handler is removed before the new one is added, so the item never stays
        /// subscribed to a receiver it no longer shows.
        /// </summary>
        protected override void OnReceiverUpdated(IGnssReceiver previous, IGnssReceiver receiver)
        {
            base.OnReceiverUpdated(previous, receiver);

            if (previous != null)
            {
                previous.GnssSatelliteInfoReceived -= WhenSatelliteInfoReceived;
                Logger.Info("OnReceiverUpdated removed GnssSatelliteInfoReceived");
            }

            if (receiver != null)
            {
                receiver.GnssSatelliteInfoReceived += WhenSatelliteInfoReceived;
                Logger.Info("OnReceiverUpdated added GnssSatelliteInfoReceived");
            }
        }


        /// <summary>
        /// Without a receiver or satellite info, the position count is shown when positive. An
        /// existing Data value is kept when that count is zero, and NA is shown only if nothing was
        /// shown yet.
        /// </summary>
        protected override void Update(GnssPosition position)
        {
            if (Receiver == null || Receiver.SatelliteInfo == null)
            {
                if (position.SatellitesInFix > 0)
                {
                    Data = position.SatellitesInFix.ToString();
                }
                else if (string.IsNullOrEmpty(Data))
                {
                    Data = Properties.Resources.NA;
                }
                Units = null;
            }
            else
            {
                var satelliteInfo = Receiver.SatelliteInfo;
                if (satelliteInfo?.SatellitesInFix != null)
                {
                    // An empty fix list with a satellite list present means the fix membership has
                    // to be worked out from the individual satellites. With an empty fix list and
                    // no satellite list, control falls to the plain count below and shows "0".
                    if (satelliteInfo.SatellitesInFix.Count == 0 && satelliteInfo.Satellites != null)
                    {
                        // A satellite whose UsedInFix is null counts as not used.
                        int satellitesUsedInFix = satelliteInfo.Satellites.Count(c => c.UsedInFix.GetValueOrDefault());

                        if (satellitesUsedInFix > 0)
                        {
                            Data = satellitesUsedInFix.ToString();
                        }
                        else if (satelliteInfo.Satellites.Count > 0)
                        {
                            if (position.SatellitesInFix > 0)
                            {
                                Data = position.SatellitesInFix.ToString();

                                // Example: 10 satellites listed, none flagged UsedInFix, position
                                // reports 7 in fix, 12 in view. Data is "7" and Units is "of 12",
                                // the largest of in view (12), listed (10) and position count (7).
                                if (satelliteInfo.Satellites.Count >= position.SatellitesInFix)
                                {
                                    Units = "of " + Math.Max(satelliteInfo.NumberOfSatellitesInView.GetValueOrDefault(), Math.Max(satelliteInfo.Satellites.Count, position.SatellitesInFix));
                                    return;
                                }
                            }

                            // Reached when the position count is zero or larger than the listed
                            // satellites. The total is known but the used count is not. If the
                            // satellite list is empty, Data keeps its old value.
                            Data = string.Format(Properties.Resources.UnknownOf_XFormat, satelliteInfo.Satellites.Count);
                        }

                        Units = null;
                        return;
                    }

                    Data = satelliteInfo.SatellitesInFix.Count.ToString();
                    // The denominator is the larger of the in-view count and the position's count.
                    // A missing in-view count reads as 0.
                    Units = "of " + Math.Max(satelliteInfo.NumberOfSatellitesInView.GetValueOrDefault(), position.SatellitesInFix);
                }
                else
                {
                    Data = position.SatellitesInFix.ToString();
                }
            }
        }

        /// <summary>
        /// Writes only Data, never Units. A non-empty fix list wins. Otherwise a "zero of N" text
        /// is shown only while the receiver has no position or an invalid fix; with a valid fix,
        /// Data is left for Update to set. A non-null satellite list is used for N even when it is
        /// empty, in preference to the in-view count.
        /// </summary>
        private void WhenSatelliteInfoReceived(object sender, GnssSatelliteInfoReceivedEventArgs e)
        {
            if (e.GnssSatelliteInfo != null)
            {
                if (e.GnssSatelliteInfo.SatellitesInFix != null && e.GnssSatelliteInfo.SatellitesInFix.Count > 0)
                {
                    Data = e.GnssSatelliteInfo.SatellitesInFix.Count.ToString();
                }
                else if (e.GnssSatelliteInfo.Satellites != null)
                {
                    if (Receiver.Position == null || Receiver.Position.FixQuality == FixQuality.Invalid)
                    {
                        Data = string.Format(Properties.Resources.ZeroOf_X, e.GnssSatelliteInfo.Satellites.Count);
                    }
                }
                else if (e.GnssSatelliteInfo.NumberOfSatellitesInView != null)
                {
                    if (Receiver.Position == null || Receiver.Position.FixQuality == FixQuality.Invalid)
                    {
                        Data = string.Format(Properties.Resources.ZeroOf_X, e.GnssSatelliteInfo.NumberOfSatellitesInView);
                    }
                }
            }
        }
    }
}
