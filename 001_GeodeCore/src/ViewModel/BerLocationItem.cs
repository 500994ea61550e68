/*
 * Shows the correction signal's bit error rate for Hemisphere receivers. It subscribes to the
 * current receiver's Atlas diagnostic and JASC D1 activation events, moving those handlers
 * whenever the receiver changes, and fills Data from the diagnostic events. Position updates only
 * blank the display when no NMEA processor exists. IndicatorColor maps a rate and its age to a
 * colour string.
 */
using Geode.Core.Model;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Nmea;
using GARRINIX.Positioning;
using System;

namespace Geode.Core.ViewModel
{
    public class BerLocationItem : LocationItemViewModel
    {
        private HemisphereReceiver _hemisphereReceiver = null;

        public BerLocationItem(IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger, int sortOrderId) : 
            base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = "Correction Signal";
            Units = "Bit Error Rate";
            NoData = "N/A";
        }
        public static string IndicatorColor(int errorRate, DateTime lastUpdated)
        {
            var color = "#00FFFFFF";
            // Bands: above 250 gives #FF4500, 151 to 250 gives #FFAC00, 21 to 150 gives #32CD32,
            // and 20 or below gives #00c7ff; e.g. a rate of 100 gives #32CD32.
            if (errorRate > 250) color = "#FF4500";
            else if (errorRate <= 250 && errorRate > 150) color = "#FFAC00";
            else if (errorRate <= 150 && errorRate > 20) color = "#32CD32";
            else if (errorRate <= 20) color = "#00c7ff";
            else color = "#00FFFFFF";

            // Staleness overrides the band, so a reading updated 40 s ago returns #FF9800 whatever
            // its rate. The check uses DateTime.Now, so lastUpdated must be in local time.
            if (lastUpdated.AddSeconds(30) < DateTime.Now) color = "#FF9800";
            return color;
        }

        private void OnAtlasDiagnosticInfoReceived(object sender, AtlasDiagnosticInfoRecievedEventArgs e)
        {
            // No rate is shown while the differential status is 0 or an NTRIP connection is
            // active.
            if (e.NmeaStringJascD1.DiffStatus == 0 || _hemisphereReceiver.NtripController.Connected)
                Data = NoData;
            else
            {
                var berData = e.NmeaStringJascD1.BestBitErrorRate;
                Data = berData.ToString();
            }
        }

        protected override void OnEmptyDataReceived()
        {
            Data = NoData;
            ColorCode = "#00FFFFFF";
        }

        private void OnJascD1CommandActivationEvent(object sender, EventArgs e)
        {
            NoData = "N/A";
            // With an active Atlas subscription the placeholder becomes "-" and the current data
            // are kept; otherwise "N/A" replaces the display.
            if (_hemisphereReceiver.ActiveSubscription.IsAtlasSubscriptionActive)
                NoData = "-";
            else
                Data = NoData;
        }

        protected override void OnReceiverUpdated(IGnssReceiver previous, IGnssReceiver receiver)
        {
            if (previous is HemisphereReceiver oldreceiver)
            {
                oldreceiver.NmeaProcessor.AtlasDiagnosticInfoReceived -= OnAtlasDiagnosticInfoReceived;
                oldreceiver.JascD1CommandActivationEvent -= OnJascD1CommandActivationEvent;
            }

            if (receiver is HemisphereReceiver hemisphereReceiver)
            {
                _hemisphereReceiver = hemisphereReceiver;

                _hemisphereReceiver.NmeaProcessor.AtlasDiagnosticInfoReceived += OnAtlasDiagnosticInfoReceived;
                hemisphereReceiver.JascD1CommandActivationEvent += OnJascD1CommandActivationEvent;
            }

            Data = NoData;
            ColorCode = "#00FFFFFF";
        }

        protected override void Update(GnssPosition position)
        {                  
            if (ReceiverHost.Current?.NmeaProcessor == null)
            {
                Data = NoData;
                ColorCode = "#00FFFFFF";
            }
        }     
    }
}
