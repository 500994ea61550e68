/*
 * Forwards raw receiver bytes in batches rather than parsing them. Incoming chunks are buffered
 * under a lock, and a background task raises one processed-data event once the buffer holds over
 * 100 bytes or its first byte is over 50 ms old. That task ends 5 s after the latest batch began,
 * or when disposal stops the timer, and the next chunk starts another. "PARSE NMEA" and "STOP
 * NMEA" switch this buffering off and on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;

namespace Geode.Core
{
    public class TerminalReceiver : GnssReceiver
    {
        public static readonly string Name = "Terminal Receiver";

        private bool _parseNmea = false;
        private Task? _parseThread;
        private DateTime _receiveTime;
        private readonly List<byte> _received = new List<byte>();
        private readonly Stopwatch _timer = Stopwatch.StartNew();

        public TerminalReceiver(ILogger logger) : base(logger)
        {

        }


        public override string ReceiverName => Name;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _timer.Stop();
        }

        protected override bool OnDetectionCompleted()
        {
            return true;
        }

        /// <summary>
        /// Detection succeeds at once whenever the provider is enabled; with a disabled provider no
        /// response is signalled.
        /// </summary>
        protected override void OnDetectionStart(IGnssDataProvider dataProvider)
        {
            if (dataProvider.IsEnabled)
            {
                DetectionSuccessful = true;
                SignalDetectionResponseReceived();
            }
        }

        protected override bool OnPreviewDataReceived(GnssDataReceivedEventArgs e)
        {
            if (_parseNmea)
            {
                return false;
            }

            lock (_received)
            {
                if (_received.Count == 0)
                {
                    // Stamps the batch with the time its first chunk actually arrived, by backing
                    // off how long that chunk waited before this call.
                    _receiveTime = DateTime.UtcNow.Subtract(e.ReceiveTimeElapsed);
                    _timer.Restart();
                }

                // Checked and set under the same lock the flush task uses to clear it, so at most
                // one flush task runs at a time.
                if (_parseThread == null)
                {
                    _parseThread = Task.Run(ParseData);
                }

                _received.AddRange(e.Data);
            }
            return true;
        }

        private void ParseData()
        {
            while (_timer.Elapsed.TotalSeconds < 5 && _timer.IsRunning)
            {

                // Waits 10 ms while nothing, or only a couple of bytes, arrived within the first
                // 50 ms; e.g. 40 bytes at 60 ms, or 120 bytes at 10 ms, are flushed.
                if (_received.Count == 0 || (_received.Count <= 2 && _timer.ElapsedMilliseconds <= 50))
                {
                    Task.Delay(10).Wait();
                }
                else if ((_timer.ElapsedMilliseconds > 50) || (_received.Count > 100))
                {
                    GnssProcessedDataEventArgs?  args;

                    lock (_received)
                    {
                        args = new GnssProcessedDataEventArgs(null, _received.ToArray(), _receiveTime);

                        _received.Clear();
                    }

                    if (args.Data.Length > 0)
                    {
                        RaiseDataProcessed(args);
                    }

                }

            }

            lock (_received)
            {
                _parseThread = null;
            }
        }

        public override void SendCommand(string? command)
        {
            if (command?.Trim() == "PARSE NMEA")
            {
                _parseNmea = true;
                RaiseDataProcessed(new GnssProcessedDataEventArgs("ENABLING NMEA PARSING", new byte[0]));
            }
            else if (command?.Trim() == "STOP NMEA")
            {
                _parseNmea = false;
                RaiseDataProcessed(new GnssProcessedDataEventArgs("DISABLING NMEA PARSING", new byte[0]));
            }
            else
            {
                base.SendCommand(command);
            }
        }
    }
}
