/*
 * Carries one chunk of GNSS input, either raw bytes or an already decoded string, and tracks how
 * long ago it was received. A stopwatch starts in the constructor, and an optional offset adds
 * time that passed before construction. ReceiveTime subtracts that age from the current UTC clock.
 * AsciiData picks a text form on first read and caches it.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace GARRINIX.Devices
{
    public class GnssDataReceivedEventArgs : EventArgs
    {
        private readonly TimeSpan? _receiveTimeOffset;
        private readonly Stopwatch _receiveStopwatch;

        private string _asciiData;

        public GnssDataReceivedEventArgs(byte[] data, TimeSpan? receiveTimeOffset = null)
        {
            _receiveStopwatch = Stopwatch.StartNew();
            _receiveTimeOffset = receiveTimeOffset;

            Data = data;
        }
        
        /// <summary>
        /// Keeps only the low 8 bits of each char, so 'A' (65) becomes byte 65 but characters above
        /// 255 are truncated. A null string leaves Data null.
        /// </summary>
        public GnssDataReceivedEventArgs(string decodedString, TimeSpan? receiveTimeOffset = null)
        {
            _receiveStopwatch = Stopwatch.StartNew();
            _receiveTimeOffset = receiveTimeOffset;

            DecodedString = decodedString;

            if (decodedString != null)
            {
                var data = new byte[decodedString.Length];
                for (int i = 0; i < decodedString.Length; i++)
                {
                    data[i] = (byte)decodedString[i];
                }

                Data = data;
            }
        }

        public TimeSpan ReceiveTimeElapsed
        {
            get
            {
                // The offset is added so the age includes time spent before this object existed.
                if (_receiveTimeOffset.HasValue)
                    return _receiveStopwatch.Elapsed.Add(_receiveTimeOffset.Value);

                return _receiveStopwatch.Elapsed;
            }
        }

        public DateTime ReceiveTime
        {
            get
            {
                // Computed on every read from the current clock and the running stopwatch rather
                // than stored.
                var now = DateTime.UtcNow;
                return now.Subtract(ReceiveTimeElapsed);
            }
        }

        /// <summary>
        ///     Gets the raw data received from the GNSS device.
        /// </summary>
        public byte[] Data { get; private set; }

        public bool ResetMessageOrder { get; set; }

        /// <summary>Gets ASCII decoded representation of the data, which may be Nmea data.</summary>
        /// <returns>The decoded data or null if the argument has no valid data</returns>
        public string AsciiData
        {
            get
            {
                // A non-null result is cached for later reads, but a null result is not cached, so
                // it is computed again on each read.
                if (_asciiData != null)
                    return _asciiData;

                // An empty DecodedString is passed over, so the UTF-8 decode of Data is used
                // instead.
                if (!string.IsNullOrEmpty(DecodedString))
                {
                    _asciiData = DecodedString;
                    return _asciiData;
                }

                if (Data != null)
                {
                    _asciiData = Encoding.UTF8.GetString(Data, 0, Data.Length);
                    return _asciiData;
                }
                return null;
            }
        }

        public string DecodedString { get; private set; }

        /// <summary>
        /// Same as the two-argument string constructor with no offset; the typed null selects the
        /// TimeSpan? parameter.
        /// </summary>
        public GnssDataReceivedEventArgs(string decodedString)
            : this(decodedString, null as TimeSpan?)
        {
        }
    }
}
