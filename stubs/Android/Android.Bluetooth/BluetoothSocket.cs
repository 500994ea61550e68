// Part of the plain stand-in for Android, which can't be had here: an RFCOMM socket, here a TCP connection to the
// device's port on 127.0.0.1. As on Android, a read on a socket that is closed, or whose peer went away, throws
// IOException.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Android.Bluetooth
{
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        private readonly BluetoothDevice _device;
        private readonly TcpClient _client = new TcpClient();

        internal BluetoothSocket(BluetoothDevice device)
        {
            _device = device;
        }

        /// <summary>
        /// In this stub the stream is null until ConnectAsync succeeds, whereas Android's socket
        /// provides its streams from creation, before connect.
        /// </summary>
        public Stream InputStream { get; private set; }

        public Stream OutputStream { get; private set; }

        /// <summary>
        /// Connects to the device; throws Java.IO.IOException where nothing answers, as Android does.
        /// </summary>
        public async Task ConnectAsync()
        {
            try
            {
                if (_device.Port == null)
                {
                    throw new SocketException((int)SocketError.HostUnreachable);
                }

                await _client.ConnectAsync(IPAddress.Loopback, _device.Port.Value).ConfigureAwait(false);
            }
            catch (SocketException)
            {
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            }

            // Both properties hold one shared stream object here, while Android returns separate
            // input and output stream objects.
            InputStream = OutputStream = new SocketStream(_client.GetStream());
        }

        public void Close() => _client.Close();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _client.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The connection's stream, failing with IOException as Android's Bluetooth streams do.
        /// </summary>
        private sealed class SocketStream : Stream
        {
            private readonly NetworkStream _stream;

            public SocketStream(NetworkStream stream)
            {
                _stream = stream;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int read;
                try
                {
                    read = _stream.Read(buffer, offset, count);
                }
                catch (Exception e) when (!(e is IOException))
                {
                    throw new IOException("bt socket closed, read return: -1", e);
                }

                return read > 0 ? read : throw new IOException("bt socket closed, read return: -1");
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                try
                {
                    _stream.Write(buffer, offset, count);
                }
                catch (Exception e) when (!(e is IOException))
                {
                    throw new IOException("Broken pipe", e);
                }
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _stream.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
