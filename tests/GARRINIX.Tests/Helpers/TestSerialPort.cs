using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using SELVEREN.Common.IO.Ports;

namespace GARRINIX.Tests.Helpers
{
    /// <summary>
    /// Test helper: an <see cref="ISerialPort"/> with no device behind it. It records what is written,
    /// lets a test push received bytes in through the callback given to <see cref="Enable"/>, and can
    /// be scripted to answer a written command with a reply, as a receiver on the other end would.
    /// </summary>
    public class TestSerialPort : ISerialPort
    {
        private readonly object _lock = new object();
        private readonly object _pushLock = new object();
        private readonly List<byte[]> _writes = new List<byte[]>();
        private readonly List<Tuple<Func<byte[], bool>, byte[]>> _answers = new List<Tuple<Func<byte[], bool>, byte[]>>();

        private readonly BlockingCollection<byte[]> _replies = new BlockingCollection<byte[]>();

        private Action<byte[]> _dataReceived;
        private Thread _replyThread;

        public event EventHandler<SerialPortErrorReceivedEventArgs> ErrorReceived;
        public event EventHandler<SerialPortPinChangedEventArgs> PinChanged;
        public event EventHandler<SerialPortChangedEventArgs> PortChanged;

        public string PortName { get; set; } = "TEST1";

        /// <summary>
        /// Above 9600 so the receivers add no slow-link time to their command timeouts.
        /// </summary>
        public int BaudRate { get; set; } = 115200;

        public bool BreakState => false;

        public bool CDHolding => false;

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Gets every block written to the port, strings as their ASCII bytes, in order.
        /// </summary>
        public IReadOnlyList<byte[]> WrittenBytes
        {
            get
            {
                lock (_lock)
                {
                    return _writes.ToList();
                }
            }
        }

        /// <summary>
        /// Gets every block written to the port as ASCII text, in order.
        /// </summary>
        public IReadOnlyList<string> Written => WrittenBytes.Select(Encoding.ASCII.GetString).ToList();

        public void Enable(Action<byte[]> dataReceived)
        {
            _dataReceived = dataReceived;
            IsOpen = true;
        }

        public void Disable()
        {
            IsOpen = false;
        }

        public void Write(byte[] data)
        {
            Record(data);
        }

        public void Write(string text)
        {
            Record(Encoding.ASCII.GetBytes(text));
        }

        /// <summary>
        /// Answers every written block whose text starts with <paramref name="command"/> (ignoring
        /// case and leading white space) with <paramref name="reply"/>.
        /// </summary>
        public void AnswerWith(string command, string reply)
        {
            AnswerWith(data => Encoding.ASCII.GetString(data).TrimStart().StartsWith(command, StringComparison.OrdinalIgnoreCase),
                Encoding.ASCII.GetBytes(reply));
        }

        /// <summary>
        /// Answers every written block that <paramref name="match"/> accepts with
        /// <paramref name="reply"/>. Answers arrive in order, after the write has returned, on a
        /// thread of the port's own, as a real port's data does; the first matching answer wins.
        /// </summary>
        public void AnswerWith(Func<byte[], bool> match, byte[] reply)
        {
            lock (_lock)
            {
                _answers.Add(Tuple.Create(match, reply));
            }
        }

        /// <summary>
        /// Passes the bytes to the receiving side now, on the calling thread, if the port is open.
        /// Blocks never overlap, as a real port delivers from one reading thread.
        /// </summary>
        public void Push(byte[] data)
        {
            lock (_pushLock)
            {
                if (IsOpen)
                {
                    _dataReceived?.Invoke(data);
                }
            }
        }

        /// <summary>
        /// Passes the ASCII text to the receiving side now, on the calling thread, if the port is open.
        /// </summary>
        public void Push(string text)
        {
            Push(Encoding.ASCII.GetBytes(text));
        }

        public void Dispose()
        {
            IsOpen = false;
        }

        private void Record(byte[] data)
        {
            lock (_lock)
            {
                _writes.Add(data);

                var answer = _answers.FirstOrDefault(a => a.Item1(data));
                if (answer != null)
                {
                    _replies.Add(answer.Item2);
                    if (_replyThread == null)
                    {
                        // A thread of its own, so replies are not held up when the thread pool is
                        // busy with the receivers' blocking waits.
                        _replyThread = new Thread(() =>
                        {
                            foreach (var reply in _replies.GetConsumingEnumerable())
                            {
                                Push(reply);
                            }
                        }) { IsBackground = true };
                        _replyThread.Start();
                    }
                }
            }
        }
    }
}
