/*
 * Wraps one chunk of bytes read from the Bluetooth input stream.
 */
using System;

namespace SELVEREN.Common.Android
{
    public class DataAvailableArgs : EventArgs
    {
        public DataAvailableArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
