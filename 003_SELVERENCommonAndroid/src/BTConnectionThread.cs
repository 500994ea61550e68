/*
 * Runs a blocking read loop on a Java thread over a connected Bluetooth socket's streams, and
 * hands each chunk read to DataAvailable subscribers as a new byte array. Cancel only sets a flag
 * that is checked between reads, so a read already in progress keeps blocking until data arrives
 * or the stream fails. An IOException from the read raises ConnectionLost and ends the loop. Both
 * streams are closed when Run exits, while Write sends bytes on the output stream from whichever
 * thread calls it.
 */
using System;
using System.IO;
using Android.Bluetooth;
using Android.Util;
using Java.Lang;
using SELVEREN.Common.Logging;

namespace SELVEREN.Common.Android
{
    public class BTConnectionThread : Thread
    {
        private readonly Stream _inStream;
        private readonly ILogger _logger;
        private readonly Stream _outStream;

        /// <summary>
        /// Checked only at the top of each pass of the loop in Run, so setting it cannot interrupt
        /// a read that is already blocked.
        /// </summary>
        private bool _cancelRequested;

        public BTConnectionThread(BluetoothSocket socket, ILogger logger)
        {
            _logger = logger;
            _logger.Debug("create BTConnectionThread");

            _inStream = socket.InputStream;
            _outStream = socket.OutputStream;
        }

        public event EventHandler<EventArgs> ConnectionLost;
        public event EventHandler<DataAvailableArgs> DataAvailable;

        public void Cancel()
        {
            _cancelRequested = true;
        }

        private void CloseStream()
        {
            try
            {
                _inStream.Close();
                _outStream.Close();
            }
            catch (IOException ioe)
            {
                Log.Error(BluetoothConstants.TAG, "Unable to close stream", ioe);
            }
        }

        public override void Run()
        {
            Log.Info(BluetoothConstants.TAG, "BEGIN mConnectedThread");

            // Each read returns at most 1024 bytes, so one message from the device may arrive
            // split across several DataAvailable events.
            var buffer = new byte[1024];
            int count;

            // Keep listening to the InputStream while connected
            while (!_cancelRequested)
            {
                try
                {
                    // Read from the InputStream
                    count = _inStream.Read(buffer, 0, buffer.Length);

                    // Each handler gets an array sized exactly to count, because the shared buffer
                    // is overwritten by the next read.
                    var data = new byte[count];
                    System.Array.Copy(buffer, data, count);

                    DataAvailable?.Invoke(this, new DataAvailableArgs(data));

                }
                catch (IOException e)
                {
                    _logger.Error("BTConnectedThread disconnected", e);
                    ConnectionLost?.Invoke(this, EventArgs.Empty);
                    break;
                }
            }

            // Reached after either a cancel or a lost connection, so the streams are closed in
            // both cases.
            CloseStream();
        }

        /// <summary>
        /// Write to the connected OutStream.
        /// </summary>
        /// <param name="buffer">The bytes to write</param>
        public void Write(byte[] buffer)
        {
            try
            {
                // A failed write is only logged: the caller gets no exception and ConnectionLost
                // is not raised from here.
                _outStream.Write(buffer, 0, buffer.Length);
            }
            catch (IOException e)
            {
                Log.Error(BluetoothConstants.TAG, "Exception during bluetooth write", e);
            }
        }
    }
}
