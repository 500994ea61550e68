/*
 * Records data from the current GNSS receiver into a file named with a timestamp in the capture
 * folder. UpdateReceiver attaches OnDataProcessed to the receiver, which forwards data to
 * WriteDataFromInput only while logging is on. EnableNmea (or EnableBinary) opens the file and
 * starts a 3-second check that cancels the capture and deletes the file if no data arrived. Write
 * handlers queue the incoming data, and only one drain loop at a time writes it out, flushing at
 * most once per 20 seconds. DisableDataCapture stops logging, waits for the NMEA drain, closes the
 * writers and returns the file name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SELVEREN.Common;

namespace GARRINIX.Devices.Hemisphere
{
    public class CaptureDataStream
    {
        private readonly string _captureInputDataFolder;
        private CaptureType _captureType;

        private string _fileSaveDirectory;

        /// <summary>
        /// Counts 20-second flush intervals. It starts at 1, so the first flush can happen once 20
        /// s have elapsed.
        /// </summary>
        private long _writerCounter;
        /// <summary>
        /// Set by the first call to a write handler and read by the 3-second check in
        /// EnableCommonElementsAndWaitToCheck.
        /// </summary>
        private bool _startedLoggingData;
        private bool _logDataToFile;

        private StreamWriter _nmeaWriter;
        private BinaryWriter _binaryWriter;

        private ConcurrentQueue<string> _nmeaQueue = new ConcurrentQueue<string>();
        private ConcurrentQueue<byte[]> _binaryQueue = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// Keeps a second drain loop from starting while one is running. Later events only enqueue,
        /// and the running loop picks up their items.
        /// </summary>
        private bool _loggerBusy;
        /// <summary>
        /// Completes when the latest NMEA drain ends, so DisableDataCapture can wait for it before
        /// disposing the writer. It starts completed, so awaiting it with no drain running returns
        /// at once.
        /// </summary>
        private Task _nmeaDrainTask = Task.CompletedTask;

        private IGnssReceiverHost _receiverHost;
        private IGnssReceiver _receiver;

        public List<HemisphereBinaryMessages> BinaryCaptureMessages = new List<HemisphereBinaryMessages>()
            { HemisphereBinaryMessages.Bin35,
                HemisphereBinaryMessages.Bin36,
                HemisphereBinaryMessages.Bin65,
                HemisphereBinaryMessages.Bin66,
                HemisphereBinaryMessages.Bin76,
                HemisphereBinaryMessages.Bin93,
                HemisphereBinaryMessages.Bin94,
                HemisphereBinaryMessages.Bin95
                };

        public Stopwatch CaptureDurationStopwatch { get; private set; } = new Stopwatch();
        public string CapturingFileName { get; private set; }
        /// <summary>
        /// The "mm" format shows only the minutes component (0–59), so a capture of 1 h 5 min reads
        /// "05:00".
        /// </summary>
        public string CaptureDurationFormatted => CaptureDurationStopwatch.Elapsed.ToString("mm\\:ss");
        public bool IsAttemptingToLogData => _logDataToFile;
        public string CaptureInputDataFolder => _captureInputDataFolder;

        public event EventHandler<GnssProcessedDataEventArgs> WriteDataFromInput;
        public event EventHandler CancelCaptureCallback;

        public CaptureDataStream(IGnssReceiverHost receiverHost,
            string captureInputDataFolder)
        {
            _receiverHost = receiverHost;
            _captureInputDataFolder = captureInputDataFolder;
        }

        public async void EnableBinary()
        {
            NotificationHelper.SendUser(this, new NotificationArgs("Binary Capture is incomplete", "EnableBinary",
                Severity.Error, UserNotificationActionGroup.None));
            FileStream fs = InitFileStream(CaptureType.Binary);
            _binaryWriter = new BinaryWriter(fs);

            EnableCommonElementsAndWaitToCheck();
        }

        public void EnableNmea()
        {
            FileStream fs = InitFileStream(CaptureType.Nmea);
            _nmeaWriter = new StreamWriter(fs);
            WriteDataFromInput += WriteNmeaDataToLoggingStream;

            EnableCommonElementsAndWaitToCheck();
        }

        /// <summary>
        /// Runs without being awaited by its callers. After 3 s, if logging is still on but no
        /// write handler has run, it disables the capture, deletes the empty file, warns the user
        /// and raises CancelCaptureCallback.
        /// </summary>
        private async void EnableCommonElementsAndWaitToCheck()
        {
            _writerCounter = 1;
            _logDataToFile = true;
            CaptureDurationStopwatch.Restart();

            await Task.Delay(3000);
            // Checking _logDataToFile skips the cancel when capture was already stopped during the
            // delay.
            if(_logDataToFile && !_startedLoggingData)
            {
                string capFile = await DisableDataCapture();
                // DisableDataCapture returns only the file name, so the folder is joined back on
                // here.
                File.Delete(Path.Combine(_captureInputDataFolder, capFile));
                NotificationHelper.SendUser(this, new NotificationArgs(
                    $"While enabling data capturing, no incoming data in {_captureType} format was detected. Capture has been canceled. Please enable {_captureType} incoming messages and try again",
                    "No Data Found", Severity.Warning, UserNotificationActionGroup.None));
                CancelCaptureCallback?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the name from the capture type, the local date and time to the second, and "bin"
        /// or "txt". It also records the type, which the no-data warning reports.
        /// </summary>
        private FileStream InitFileStream(CaptureType captureType)
        {
            _captureType = captureType;
            string extension = captureType == CaptureType.Binary ? "bin" : "txt";
            // The 24-hour clock, so a morning and an evening capture at the same clock time do not
            // share a name.
            CapturingFileName = $"{captureType}_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}.{extension}";

            return File.OpenWrite(Path.Combine(_captureInputDataFolder, CapturingFileName));
        }

        private void OnDataProcessed(object sender, GnssProcessedDataEventArgs e)
        {
            if(!_logDataToFile)
                return;

            WriteDataFromInput?.Invoke(this, e);
        }

        /// <summary>
        /// Marks data as seen and queues every NMEA string. If no drain is running, it writes
        /// queued lines until the queue is empty or logging stops. Lines still queued when logging
        /// stops are not written.
        /// </summary>
        private async void WriteNmeaDataToLoggingStream(object sender, GnssProcessedDataEventArgs e)
        {
            _startedLoggingData = true;

            if(e.IsNmea)
                e.NmeaEventArgs?.NmeaStrings?.ForEach(x => _nmeaQueue.Enqueue(x));

            if(!_loggerBusy)
            {
                _loggerBusy = true;
                // The completion is set in finally, so DisableDataCapture's await ends even if a
                // write throws.
                var drainDone = new TaskCompletionSource<bool>();
                _nmeaDrainTask = drainDone.Task;
                try
                {
                    while(_nmeaQueue.TryDequeue(out string s) && _logDataToFile)
                        await _nmeaWriter.WriteLineAsync(s);

                    // Integer division sets the flush times. With the counter at 1, an event at 21
                    // s gives 21000/20000 = 1 ≥ 1, so it flushes and the counter becomes 2. An
                    // event at 35 s gives 1 < 2, so no flush. An event at 40.5 s gives 2 ≥ 2, so
                    // it flushes.
                    if(_logDataToFile && CaptureDurationStopwatch.ElapsedMilliseconds / 20000 >= _writerCounter)
                    {
                        _writerCounter++;
                        await _nmeaWriter.FlushAsync();
                    }
                }
                finally
                {
                    _loggerBusy = false;
                    drainDone.SetResult(true);
                }
            }
        }

        /// <summary>
        /// NMEA strings from non-BIN messages are queued as text lines, and BIN payloads are framed
        /// with "$BIN" and CRLF. The queue is drained only when an event carries both Data and
        /// Message, so text queued by other events waits for the next such event.
        /// </summary>
        private async void WriteBinaryDataToLoggingStream(object sender, GnssProcessedDataEventArgs e)
        {
            _startedLoggingData = true;

            if(e.NmeaEventArgs != null)
            {
                if(!(e.Message?.StartsWith("BIN") ?? false))
                    e.NmeaEventArgs?.NmeaStrings?.ForEach(x =>
                        _binaryQueue.Enqueue(StringToByteArray($"{x}\r\n")));
            }

            if(e.Data != null && e.Message != null)
            {
                if(e.Message.StartsWith("BIN"))
                {
                    byte[] combined = StringToByteArray("$BIN").Concat(e.Data).Concat(StringToByteArray("\r\n"))
                        .ToArray();

                    _binaryQueue.Enqueue(combined);
                }

                if(!_loggerBusy)
                {
                    _loggerBusy = true;
                    // Items dequeued while logging is off are dropped, not written.
                    while(!_binaryQueue.IsEmpty)
                    {
                        if(_binaryQueue.TryDequeue(out byte[] b) && _logDataToFile)
                            _binaryWriter.Write(b);
                    }

                    if(CaptureDurationStopwatch.ElapsedMilliseconds / 20000 >= _writerCounter)
                    {
                        _writerCounter++;
                        await Task.Run(() =>
                        {
                            _binaryWriter.Flush();
                        });
                    }

                    _loggerBusy = false;
                }
            }
        }

        /// <summary>
        /// BitConverter turns each char into two bytes in the machine's byte order, so "$BIN"
        /// becomes 8 bytes and "\r\n" becomes 4.
        /// </summary>
        private byte[] StringToByteArray(string s)
        {
            return s.ToCharArray().SelectMany(x => BitConverter.GetBytes(x)).ToArray();
        }

        /// <summary>
        /// Removing a handler that was never added has no effect, so both handlers can be removed
        /// whichever mode was used. Returns null if no capture file was open.
        /// </summary>
        public async Task<string> DisableDataCapture()
        {
            WriteDataFromInput -= WriteNmeaDataToLoggingStream;
            WriteDataFromInput -= WriteBinaryDataToLoggingStream;

            _logDataToFile = false;

            // Waiting here keeps the writer from being disposed in the middle of a WriteLineAsync.
            await _nmeaDrainTask;

            if(_nmeaWriter != null)
            {
                await _nmeaWriter.FlushAsync();
                _nmeaWriter.Dispose();
                _nmeaWriter = null;
            }

            _binaryWriter?.Flush();
            _binaryWriter?.Dispose();
            _binaryWriter = null;

            // Reset so the next check after enabling starts from "no data seen".
            _startedLoggingData = false;
            CaptureDurationStopwatch.Stop();

            string retVal = CapturingFileName;
            CapturingFileName = null;

            return retVal;
        }

        /// <summary>
        /// Call this when the host's current receiver changes. It detaches from the old receiver
        /// first, so events never arrive from two receivers. If Current is null, no receiver is
        /// attached.
        /// </summary>
        public void UpdateReceiver()
        {
            if(_receiver != null)
                _receiver.DataProcessed -= OnDataProcessed;

            _receiver = _receiverHost.Current;
            if(_receiver != null)
                _receiver.DataProcessed += OnDataProcessed;
        }
    }
}
