/*
 * Decides whether a data stream carries NMEA sentences and then passes that data to the NMEA
 * processor. While detection runs, each incoming chunk is queued and its ASCII text is added to a
 * buffer that is scanned for NMEA markers. A match, too many errors, or more than 1800 unmatched
 * characters sets DetectionSuccessful and signals the base class. After a successful detection,
 * the queued chunks are replayed to the processor in arrival order. Once detection is over, chunks
 * go straight to the processor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SELVEREN.Common.Logging;

namespace GARRINIX.Devices
{
    public class NmeaGnssReceiver : GnssReceiver
    {
        /// <summary>
        /// Holds the ASCII text of every chunk received since detection started, so a sentence
        /// split across several chunks can still be matched.
        /// </summary>
        private readonly StringBuilder _dataDetectBuffer = new StringBuilder();

        /// <summary>
        /// Holds the raw chunks received during detection until they can be replayed; it also
        /// serves as the lock shared by the detection paths.
        /// </summary>
        private readonly List<GnssDataReceivedEventArgs> _detectionDataReceived = new List<GnssDataReceivedEventArgs>();

        public NmeaGnssReceiver(ILogger logger) : base(logger, null)
        {
        }

        protected NmeaGnssReceiver(ILogger logger, INmeaProcessor nmeaProcessor) : base(logger, nmeaProcessor)
        {
        }

        public override string ReceiverName => Properties.Resources.GenericNmeaReceiver;

        public override DetectionResult Detect(IGnssDataProvider dataProvider)
        {
            // The processor is enabled before base detection starts, so that replayed and live
            // data reach an enabled device.
            if (!((IGnssDevice)NmeaProcessor).IsEnabled)
                ((IGnssDevice)NmeaProcessor).Enable();
            return base.Detect(dataProvider);
        }

        protected override bool OnDetectionCompleted()
        {
            // The buffered text is only needed for matching, so it is dropped whether detection
            // passed or failed.
            _dataDetectBuffer.Clear();
            return DetectionSuccessful;
        }

        protected override DetectionResult OnDetectionSuccessful()
        {
            base.OnDetectionSuccessful();

            // The chunks are replayed under the same lock that HandleDetectionData takes, so a
            // chunk arriving during the replay waits and is then processed directly, because
            // DetectionSuccessful is already set.
            lock (_detectionDataReceived)
            {
                foreach (var rd in _detectionDataReceived)
                {
                    NmeaProcessor.ProcessRawNmeaData(rd);
                }

                _detectionDataReceived.Clear();
            }

            return DetectionResult.Success;
        }

        protected override void OnDetectionStart(IGnssDataProvider dataProvider)
        {
            _dataDetectBuffer.Clear();
            lock (_detectionDataReceived)
            {
                _detectionDataReceived.Clear();
            }
        }

        protected override bool OnPreviewDataReceived(GnssDataReceivedEventArgs e)
        {
            // Both branches return true.
            if (IsDetecting)
            {
                HandleDetectionData(e);
                return true;
            }

            NmeaProcessor.ProcessRawNmeaData(e);
            return true;
        }

        protected bool CheckForNmeaData(string data)
        {
            // "$GP" matches even without a line end, while any other "$" sentence needs a "\r\n"
            // as well: "$GNRMC,..." matches only once its "\r\n" has arrived.
            if ((data.Contains("$GP")) || ((data.Contains("$") && (data.Contains("\r\n")))))
            {
                return true;
            }

            // A complete line with no NMEA marker is logged and discarded, so the 1800-character
            // limit counts only text received since the last Environment.NewLine.
            if (data.Contains(Environment.NewLine))
            {
                Logger.InfoFormatted("Found data on {0}. NMEA not yet determined.  Data [{1}]", ReceiverName, data);
                _dataDetectBuffer.Clear();
            }

            return false;
        }

        private void HandleDetectionData(GnssDataReceivedEventArgs e)
        {
            lock (_detectionDataReceived)
            {
                // A chunk that arrives after detection has stopped or has already succeeded is not
                // queued, because no replay would pick it up.
                if (!IsDetecting || DetectionSuccessful)
                {
                    Logger.Debug("Received data in the process of completing the detection. Processing data immediately");
                    NmeaProcessor.ProcessRawNmeaData(e);
                    return;
                }

                _detectionDataReceived.Add(e);
            }

            // The chunk has already been queued, but once the error count exceeds the limit,
            // detection fails without the text being checked.
            if (ErrorCount > MaxDetectionErrorCount)
            {
                Logger.WarnFormatted("Error count {0}", ErrorCount);
                DetectionSuccessful = false;
                SignalDetectionResponseReceived();
                return;
            }

            string rcvd = e.AsciiData;
            _dataDetectBuffer.Append(rcvd);
            Logger.DebugFormatted("Data received {0}: [{1}]", ReceiverName, rcvd);
            string data = _dataDetectBuffer.ToString();
            if (CheckForNmeaData(data))
            {
                if (!DetectionSuccessful)
                {
                    Logger.InfoFormatted("Detected NMEA data on {0}", ReceiverName);
                }

                DetectionSuccessful = true;
                SignalDetectionResponseReceived();
            }
            else if (data.Length > 1800)
            {
                Logger.InfoFormatted(
                    "Found a lot of data, but does not appear to be NMEA data.  Assuming this is not an NMEA device");
                DetectionSuccessful = false;
                SignalDetectionResponseReceived();
            }
        }
    }
}
