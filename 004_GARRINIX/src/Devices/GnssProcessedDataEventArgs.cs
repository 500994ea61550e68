/*
 * Wraps processed device data, either an NMEA event or a plain message with its bytes. Message and
 * Data return the NMEA event's values when they are not null, and otherwise fall back to the
 * fields passed to the other constructors. Timestamp comes from the NMEA event's local receive
 * time or from an explicit receive time. The third constructor leaves Timestamp null and sets
 * IsBinary instead.
 */
using System;
using GARRINIX.Nmea;

namespace GARRINIX.Devices
{
    public class GnssProcessedDataEventArgs : EventArgs
    {
        private readonly byte[] _data;
        private readonly string _message;

        public GnssProcessedDataEventArgs(NmeaEventArgs nmeaEventArgs)
        {
            NmeaEventArgs = nmeaEventArgs;
            // IsNmea is set to true even when the argument is null, and then Timestamp, Message
            // and Data all stay null.
            IsNmea = true;

            if (nmeaEventArgs != null)
                Timestamp = nmeaEventArgs.LocalReceiveTime;
        }

        /// <summary>Creates a non-NMEA GnssProcessedDataEventArgs instance with the given receive time</summary> 
        public GnssProcessedDataEventArgs(string message, byte[] data, DateTime receiveTime)
        {
            _message = message;
            _data = data;
            Timestamp = receiveTime;
        }

        public GnssProcessedDataEventArgs(string message, byte[] data, bool? isBinary = null)
        {
            _message = message;
            _data = data;
            IsBinary = isBinary;
        }

        public NmeaEventArgs NmeaEventArgs { get; }

        public bool IsNmea { get; private set; }
        
        public DateTime? Timestamp { get; private set; }

        public string Message
        {
            get
            {
                if (NmeaEventArgs != null && NmeaEventArgs.Message != null)
                    return NmeaEventArgs.Message;

                return _message;
            }
        }

        public byte[] Data
        {
            get
            {
                if (NmeaEventArgs != null && NmeaEventArgs.RawData != null)
                    return NmeaEventArgs.RawData;

                return _data;
            }
        }

        public bool? IsBinary { get; private set; }
    }
}
