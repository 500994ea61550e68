/*
 * Runs a firmware update on a receiver over a serial link. Update turns off correction-source
 * polling and attaches a YModemClient to the receiver's data provider. It sends commands to enter
 * the bootloader and polls the ASCII text gathered by DataProviderOnDataReceived for the
 * bootloader prompt. It then streams the file over YModem and sends closing commands, and polling
 * is restored in finally. The client frames a header packet and 1024-byte blocks with a CRC, and
 * queues incoming bytes from the same DataReceived event the host listens to. Client progress is
 * relayed through ProgressChanged together with the latest status text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SELVEREN.Common;
using GARRINIX.Devices;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Hemisphere;

namespace GARRINIX
{
    public class GeodeFirmwareUpdateHost : IDisposable
    {
        /// <summary>
        /// Text of everything received since the last clear; the event handler and the polling loop
        /// in Update both lock on it.
        /// </summary>
        private readonly StringBuilder _receivedData;
        private readonly HemisphereReceiver _receiver;
        private YModemClient _client;
        /// <summary>
        /// Last progress values reported by the client, kept so that status-only events repeat the
        /// same progress.
        /// </summary>
        private long _currentWork;
        /// <summary>
        /// Latest status text, attached to every ProgressChanged event.
        /// </summary>
        private string _status;
        private long _totalWork;

        public GeodeFirmwareUpdateHost(HemisphereReceiver receiver)
        {
            _receivedData = new StringBuilder();
            _receiver = receiver;
            // This subscription lasts until Dispose removes it, so the buffer grows with all
            // traffic, not just traffic during an update.
            _receiver.DataProvider.DataReceived += DataProviderOnDataReceived;
        }

        public event EventHandler<ProgressEventArgs> ProgressChanged;

        private void DataProviderOnDataReceived(object sender, Devices.GnssDataReceivedEventArgs e)
        {
            lock (_receivedData)
                _receivedData.Append(Encoding.ASCII.GetString(e.Data));
        }

        public Task Update(string fileName)
        {
            // The full path is used only for logging; the YModem header gets just the file name.
            return Update(File.Open(fileName, FileMode.Open), fileName);
        }

        public async Task Update(Stream stream, string fileName)
        {
            // Saved before the try so that finally restores the caller's setting on success or
            // failure.
            var correctionLoopEnabled = _receiver.PollCorrectionSource;
            _status = string.Empty;
            _currentWork = 0;
            _totalWork = 0;

            try
            {
                _receiver.PollCorrectionSource = false;
                await Task.Delay(50);
                _receiver.Logger.Info($"Beginning firmware update process with file {fileName}.");
                // Disposing the previous client detaches its handler, so a stale queue no longer
                // collects bytes.
                _client?.Dispose();
                // A non-serial provider throws ArgumentException inside the try, so it is logged
                // and rethrown, and polling is still restored.
                _client = new YModemClient(_receiver.DataProvider as ISerialGnssDataProvider ??
                                           throw new ArgumentException(
                                               "Receiver must be connected via USB or serial to perform a firmware update."));
                _client.ProgressUpdated += OnProgressUpdated;

                UpdateStatus("Entering bootloader...");
                _receiver.Logger.Debug("Entering bootloader mode.");


                // These go through the local SendCommand, so a failed command aborts the update
                // before the bootloader step.
                SendCommand(new JOffCommand(true));
                SendCommand(new JConnCommand("PortU", "PortA"));
                await Task.Delay(250);

                // Cleared just before the next command so the prompt search sees only replies that
                // come after it.
                lock (_receivedData)
                    _receivedData.Clear();
                _receiver.DataProvider.SendCommand("at+ab invalidateapplication\r\n");

                // Checks the buffer every 250 ms for at most about 6 s; if the prompt never
                // appears, the update fails.
                var timer = Stopwatch.StartNew();
                var inBootloader = false;
                while (timer.ElapsedMilliseconds < 6000)
                {
                    lock (_receivedData)
                        inBootloader = _receivedData.ToString().Contains("Download Application Image");
                    if (inBootloader) break;
                    await Task.Delay(250);
                }

                if (!inBootloader)
                    throw new Exception("Failed to enter bootloader mode.");
                
                // "1" is sent only after the prompt appears, and 250 ms pass before the YModem
                // transfer starts.
                _receiver.DataProvider.SendCommand("1");
                await Task.Delay(250);
                _receiver.Logger.Debug("Beginning file transfer.");
                UpdateStatus("Transferring binary....");
                await _client.SendFile(stream, Path.GetFileName(fileName));

                _receiver.Logger.Debug("Firmware binary transferred correctly.");
                UpdateStatus("Cleaning up...");

                // Closing sequence after the transfer: "A", a 250 ms pause, "2", then a
                // JConnCommand with no arguments.
                _receiver.DataProvider.SendCommand("A");
                await Task.Delay(250);
                _receiver.DataProvider.SendCommand("2");
                SendCommand(new JConnCommand());
                _receiver.Logger.Info("Firmware update completed successfully.");
                UpdateStatus("Done.");
            }
            catch (Exception ex)
            {
                // The exception is rethrown unchanged after logging, so the caller sees the
                // original failure.
                _receiver.Logger.Error("Error occurred during firmware update process.", ex);
                throw;
            }
            finally
            {
                _receiver.PollCorrectionSource = correctionLoopEnabled;
            }
        }

        /// <summary>
        /// Re-raises client progress with the host as sender and the current status text.
        /// </summary>
        private void OnProgressUpdated(object sender, ProgressEventArgs e)
        {
            _currentWork = e.CurrentWork;
            _totalWork = e.TotalWork;
            ProgressChanged?.Invoke(this, new ProgressEventArgs(_currentWork, _totalWork, _status));
        }

        /// <summary>
        /// An unsuccessful result becomes an Exception naming the command and carrying the result's
        /// exception text.
        /// </summary>
        private void SendCommand(HemisphereAsciiCommand command)
        {
            var result = _receiver.SendCommand(command, true);
            if (!result.CompletedSuccessfully)
                throw new Exception($"Configuration command '{command}' failed: {result.Exception}");
        }

        /// <summary>
        /// Raises an event with the stored work values, so listeners get the new text without a
        /// change in progress.
        /// </summary>
        private void UpdateStatus(string status)
        {
            _status = status;
            ProgressChanged?.Invoke(this, new ProgressEventArgs(_currentWork, _totalWork, _status));
        }

        #region IDisposable

        /// <summary>
        /// Dispose of any resources.
        /// </summary>
        public void Dispose()
        {
            // Only this handler and the client are released; the receiver stays owned by the
            // caller.
            _receiver.DataProvider.DataReceived -= DataProviderOnDataReceived;
            _client?.Dispose();
        }
        #endregion

        /// <summary>
        /// Sends one file with YModem over a serial provider: a header packet, numbered 1024-byte
        /// blocks, then EOT, each sent until an ACK arrives.
        /// </summary>
        public class YModemClient : IDisposable
        {
            /// <summary>
            /// SOH marks the 128-byte header packet and STX marks 1024-byte data packets.
            /// </summary>
            private const byte SOH = 0x01;
            private const byte STX = 0x02;
            private const byte EOT = 0x04;
            private const byte ACK = 0x06;
            private const byte NACK = 0x15;
            private readonly AutoResetEvent _dataReceived;

            /// <summary>
            /// Fed by OnDataReceived; SendPacket empties it before each send and ReadByte takes
            /// replies from it.
            /// </summary>
            private readonly ConcurrentQueue<byte> _inData;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="serialConnection">The serial connection to the remote.</param>
            public YModemClient(ISerialGnssDataProvider serialConnection)
            {
                SerialConnection = serialConnection;
                SerialConnection.DataReceived += OnDataReceived;

                _dataReceived = new AutoResetEvent(false);
                _inData = new ConcurrentQueue<byte>();
            }

            /// <summary>
            /// Detaches from the connection and releases the wait handle.
            /// </summary>
            public void Dispose()
            {
                SerialConnection.DataReceived -= OnDataReceived;
                _dataReceived.Dispose();
            }

            /// <summary>
            /// The timeout for how long to wait on a read operation.
            /// </summary>
            public int ReadTimeout { get; set; } = 10000;

            public ISerialGnssDataProvider SerialConnection { get; }

            /// <summary>
            /// Builds the initial packet.
            /// </summary>
            /// <param name="fileName">Name of the file to send.</param>
            /// <param name="length">The file length.</param>
            /// <returns>The bytes within the packet.</returns>
            private static byte[] BuildInitialPacket(string fileName, int length)
            {
                // 133 bytes: SOH, block 0 with its complement 0xFF, 128 data bytes, and 2 CRC
                // bytes. The data holds the name, a NUL, the decimal length, a NUL, and zeros. For
                // example, "fw.bin" with length 5000 puts the name at offsets 3 to 8, NUL at 9,
                // "5000" at 10 to 13, and NUL at 14.
                var buffer = new byte[1 + 2 + 128 + 2];
                buffer[0] = SOH;
                buffer[1] = 0x00;
                buffer[2] = 0xFF;
                var name = Encoding.ASCII.GetBytes(fileName);
                Array.Copy(name, 0, buffer, 3, name.Length);
                buffer[3 + name.Length] = 0x00;
                var size = Encoding.ASCII.GetBytes(length.ToString());
                Array.Copy(size, 0, buffer, 4 + name.Length, size.Length);
                buffer[4 + name.Length + size.Length] = 0x00;
                // The CRC covers only the 128 data bytes and is stored high byte first.
                var crc = CalculateCRC(buffer.Skip(3).Take(128));
                buffer[131] = (byte) (crc >> 8);
                buffer[132] = (byte) (crc & 0xFF);
                return buffer;
            }

            /// <summary>
            /// Builds a packet with the provided data.
            /// </summary>
            /// <param name="block">The block number.</param>
            /// <param name="data">The data.</param>
            /// <returns>The packet bytes.</returns>
            private static byte[] BuildPacket(int block, byte[] data)
            {
                // 1029 bytes: STX, block number, its one's complement, 1024 data bytes, and CRC.
                // The number is truncated to a byte, so block 1 gives 0x01 and 0xFE, and block 256
                // goes out as 0x00.
                var buffer = new byte[1 + 2 + 1024 + 2];
                buffer[0] = STX;
                buffer[1] = (byte) block;
                buffer[2] = (byte) ~block;
                Array.Copy(data, 0, buffer, 3, data.Length);

                // A short final block is padded with 0x1A. For a 5000-byte file, block 5 carries
                // 904 bytes and 120 pad bytes.
                for (var i = 3 + data.Length; i < buffer.Length - 2; i++)
                    buffer[i] = 0x1A;

                var crc = CalculateCRC(buffer.Skip(3).Take(1024));
                buffer[1027] = (byte) (crc >> 8);
                buffer[1028] = (byte) (crc & 0xFF);

                return buffer;
            }

            /// <summary>
            /// Calculates the CRC of the provided data.
            /// </summary>
            /// <param name="data">The data.</param>
            private static ushort CalculateCRC(IEnumerable<byte> data)
            {
                // Runs every byte through UpdateCRC and then two zero bytes to flush the register,
                // giving the CRC-16 with polynomial 0x1021 and a zero start value.
                return (ushort) UpdateCRC(UpdateCRC(data.Aggregate(0, UpdateCRC), 0), 0);
            }

            /// <summary>
            /// Handles data received events.
            /// </summary>
            private void OnDataReceived(object sender, Devices.GnssDataReceivedEventArgs e)
            {
                // Every received byte is queued before the event is set.
                foreach (var b in e.Data) _inData.Enqueue(b);
                _dataReceived.Set();
            }

            /// <summary>
            /// Reads one byte from the connection in the queue.
            /// </summary>
            private async Task<byte> ReadByte()
            {
                // Tries once at once, then up to 100 more times 100 ms apart (about 10 s) before
                // throwing IOException.
                if (_inData.TryDequeue(out var b)) return b;
                for (var i = 0; i < 100; i++)
                {
                    if (_inData.TryDequeue(out b)) return b;
                    await Task.Delay(100);
                }

                throw new IOException("Read operation failed.");
            }

            /// <summary>
            /// Sends EOT.
            /// </summary>
            private async Task SendEOT()
            {
                await SendPacket(new[] {EOT});
            }

            /// <summary>
            /// Sends a file to the remote.
            /// </summary>
            /// <param name="stream">Source file stream.</param>
            /// <param name="name">File name.</param>
            public async Task SendFile(Stream stream, string name)
            {
                // The length counts the bytes from the current position to the end, not the whole
                // stream.
                var length = (int) (stream.Length - stream.Position);
                var headerPacket = BuildInitialPacket(name, length);
                await SendPacket(headerPacket);

                var data = new byte[1024];
                var block = 1;
                while (stream.Position < stream.Length)
                {
                    var read = await stream.ReadAsync(data, 0, 1024);
                    var packet = BuildPacket(block, data.Take(read).ToArray());
                    await SendPacket(packet);
                    // Progress is capped at the length. For 5000 bytes, block 5 reports min(5000,
                    // 5120) = 5000.
                    ProgressUpdated?.Invoke(this, new ProgressEventArgs(Math.Min(length, block * 1024), length));
                    block += 1;
                }

                // EOT also goes through SendPacket, so the transfer ends only once EOT is
                // acknowledged.
                await SendEOT();
            }

            public event EventHandler<ProgressEventArgs> ProgressUpdated;

            /// <summary>
            /// Sends a file to the remote.
            /// </summary>
            /// <param name="fileName">The file name.</param>
            public Task SendFile(string fileName)
            {
                return SendFile(File.OpenRead(fileName), Path.GetFileName(fileName));
            }

            /// <summary>
            /// Sends a packet to the remote.
            /// </summary>
            /// <param name="packet">The packet.</param>
            private async Task SendPacket(byte[] packet)
            {
                // Leftover bytes are discarded so an earlier reply cannot be read as the answer to
                // this packet.
                while (_inData.TryDequeue(out var temp))
                    ;

                var attempts = 0;
                // Any non-ACK byte causes a resend, up to 10 sends. A read timeout throws from
                // ReadByte and is not retried.
                while (attempts < 10)
                {
                    SerialConnection.SendCommand(packet);
                    if (await ReadByte() == ACK) return;
                    attempts++;
                }

                throw new IOException("Remote did not acknowledge packet within the number of retry attempts.");
            }

            /// <summary>
            /// Updates the CRC for the byte.
            /// </summary>
            /// <param name="crc">The original CRC.</param>
            /// <param name="b">The data byte.</param>
            /// <returns>The computed CRC.</returns>
            private static int UpdateCRC(int crc, byte b)
            {
                // Moves the byte in one bit at a time, most significant first. The 0x100 marker
                // reaches bit 16 after eight shifts and ends the loop. Overflow past bit 15 is
                // dropped by the final mask.
                var data = b | 0x100;
                do
                {
                    crc <<= 1;
                    data <<= 1;
                    if ((data & 0x100) != 0) crc += 1;
                    if ((crc & 0x10000) != 0) crc ^= 0x1021;
                } while ((data & 0x10000) == 0);

                return crc & 0xFFFF;
            }
        }
    }
}
