/*
 * Wraps one chunk of data received from a receiver, as bytes or text, while commands try to parse
 * it. Each instance starts a stopwatch at construction, and Elapsed adds it to the receive-time
 * offset passed in, giving the data's age. A parser that consumes only part of the chunk adds the
 * rest to UnhandledData and then calls UpdateToUnhandledData. That turns the leftovers into the
 * new BinaryData and clears Handled, so the next consumer sees only what remains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using SELVEREN.Common.Logging;

namespace GARRINIX.Devices.Commands
{
    public class ReceiverReplyArgs : EventArgs
    {
        #region fields
        readonly Stopwatch _timer = Stopwatch.StartNew();
        readonly List<byte> _unhandledData = new List<byte>();
        private string _decodedData;
        #endregion

        #region constructor
        /// <summary>
        /// receiveTime is how long ago the data arrived, so ReceiveTime is the current UTC time
        /// minus that span.
        /// </summary>
        private ReceiverReplyArgs(TimeSpan receiveTime, ILogger logger)
        {
            Logger = logger;
            _receiveTimeOffset = receiveTime;
            ReceiveTime = DateTime.UtcNow.Subtract(receiveTime);
        }

        public ReceiverReplyArgs(byte[] binaryData, TimeSpan receiveTime, ILogger logger)
            : this(receiveTime, logger)
        {
            BinaryData = binaryData;
        }

        public ReceiverReplyArgs(string asciiData, TimeSpan receiveTime, ILogger logger)
            : this(receiveTime, logger)
        {
            AsciiData = asciiData;
            IsAsciiData = true;
        }
        #endregion

        #region properties

        public ILogger Logger { get; private set; }


        private TimeSpan _receiveTimeOffset;

        public bool IsAsciiData { get; private set; }

        public byte[] BinaryData { get; private set; }

        public String AsciiData { get; private set; }

        public bool Handled { get; set; }

        public DateTime ReceiveTime { get; private set; }

        /// <summary>
        /// Example: created with a 40 ms offset and read 10 ms later, this gives 50 ms.
        /// </summary>
        public TimeSpan Elapsed => _timer.Elapsed.Add(_receiveTimeOffset);

        public List<byte> UnhandledData => _unhandledData;

        #endregion

        #region methods
        public string GetDecodedData()
        {
            if (_decodedData == null)
            {
                // Decoded once and cached: bytes as UTF-8, otherwise the text as given.
                _decodedData = BinaryData != null ? Encoding.UTF8.GetString(BinaryData, 0, BinaryData.Length) : AsciiData;
            }
            return _decodedData;
        }
        private string _binaryString;

        /// <summary>
        /// For text, the trimmed form is cached in the same field GetDecodedData uses, so a later
        /// GetDecodedData returns trimmed text. Byte data shows up to 20 bytes in hex, with longer
        /// data cut after 20 and marked.
        /// </summary>
        public override string ToString()
        {
            if (_decodedData != null)
            {
                return _decodedData;
            }
            if (IsAsciiData && AsciiData != null)
            {
                return _decodedData = AsciiData.Trim();
            }
            if (BinaryData != null)
            {
                if (_binaryString != null)
                {
                    return _binaryString;
                }
                if (BinaryData.Length < 20)
                {
                    return _binaryString = BitConverter.ToString(BinaryData);
                }

                return _binaryString = $"{BitConverter.ToString(BinaryData, 0, 20)}...[TRUNCATED]";
            }

            return string.Empty;
        }

        /// <summary>
        /// Leftovers always become byte data, even when the original was text, and the decoded
        /// cache is cleared so decoding reflects them.
        /// </summary>
        public void UpdateToUnhandledData()
        {
            BinaryData = UnhandledData.ToArray();
            UnhandledData.Clear();
            Handled = false;
            _decodedData = null;
        }

        /// <summary>
        /// The offset only moves forward: passing 30 ms when it is already 50 ms keeps 50 ms.
        /// </summary>
        public void UpdateToUnhandledData(TimeSpan timeSpan)
        {
            if (timeSpan > _receiveTimeOffset)
            {
                _receiveTimeOffset = timeSpan;
            }
            UpdateToUnhandledData();
        }
    }
    #endregion
}
