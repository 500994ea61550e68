using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;

namespace Mvvm.Core.Notification
{
    /// <summary>
    /// Tracks busy messages process-wide. The first Send broadcasts a show message over Messenger,
    /// and removing the last one broadcasts a hide message.
    /// </summary>
    public class WorkingMessage : IEquatable<WorkingMessage>
    {
        /// <summary>
        /// The working messages currently being displayed
        /// </summary>
        private static readonly List<WorkingMessage> WorkingMessages = new List<WorkingMessage>();
        /// <summary>
        /// Maps each message to the event its waiters block on; the event is set and removed when
        /// that message is hidden.
        /// </summary>
        private static readonly Dictionary<WorkingMessage, ManualResetEventSlim> WaitEvents =
            new Dictionary<WorkingMessage, ManualResetEventSlim>();

        /// <summary>
        /// Special GUID that is sent to trigger the removal of working message
        /// </summary>
        private static readonly Guid HideGuid = new Guid(1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);

        /// <summary>
        /// Trash collector for things that might go missing
        /// </summary>
        private static readonly Dictionary<object, ManualResetEventSlim> Trash = new Dictionary<object, ManualResetEventSlim>();


        /// <summary>
        /// Guid to uniquely identify the working message
        /// </summary>
        private readonly Guid _id;

        /// <summary>
        /// Token to identify the message so it can be hidden again
        /// </summary>
        private object _token;

        private string _toString;

        /// <summary>
        /// Stopwatch to report how quickly messages are removed once another work process takes over
        /// </summary>
        private readonly Stopwatch _timer = Stopwatch.StartNew();

        /// <summary>
        /// Private constructors: instances come only from Send or from the show and hide signals
        /// built inside this class.
        /// </summary>
        private WorkingMessage(Guid guid)
        {
            _id = guid;
        }

        private WorkingMessage()
        {
            _id = Guid.Empty;
        }

        /// <summary>
        /// Gets a value indicating whether a message is displayed
        /// </summary>
        public static bool IsWorking
        {
            get
            {
                lock (WorkingMessages)
                {
                    return WorkingMessages.Count > 0;
                }
            }
        }

        /// <summary>
        /// Gets elapsed time since the working message was created
        /// </summary>
        public TimeSpan Elapsed
        {
            get
            {
                return _timer.Elapsed;
            }
        }

        protected internal static ILog Logger { get; internal set; }

        #region equality


        public bool Equals(WorkingMessage other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equality rests only on the id, so the two empty-id show signals compare equal to
            // each other.
            return _id.Equals(other._id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact type, so a subclass instance is never equal to a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((WorkingMessage)obj);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        public static bool operator ==(WorkingMessage left, WorkingMessage right)
        {
            // Static object.Equals handles null on either side before calling the override.
            return Equals(left, right);
        }

        public static bool operator !=(WorkingMessage left, WorkingMessage right)
        {
            return !Equals(left, right);
        }
        #endregion

        #region factory methods

        /// <summary>
        /// Send a working message to be displayed on the working messagebus.
        /// Caller should call Hide() to remove it.
        /// </summary>
        /// <param name="caller">name of the calling member.  Defaults to CompilerServices</param>
        /// <returns>created WorkingMessage</returns>
        public static WorkingMessage Send([CallerMemberName]string caller = null)
        {
            return Send((object)caller);
        }

        /// <summary>
        /// Send a working message to be displayed on the working messagebus.
        /// Caller should call Hide() to remove it.
        /// </summary>
        /// <remarks>There can be only one message with the token other wise nothing happens</remarks>
        /// <param name="token">token to uniquely identify the working message keys off this object for equality</param>
        /// <returns>A WorkingMessage instance</returns>
        public static WorkingMessage Send(object token)
        {
            lock (WorkingMessages)
            {
                WorkingMessage newMessage = null;
                if (token != null)
                {
                    foreach (WorkingMessage workingMessage in WorkingMessages)
                    {
                        // Tokens are compared by reference, not with Equals, so equal strings
                        // built at run time count as different tokens.
                        if (workingMessage._token == token)
                        {
                            // Sending with a token that is already active returns the existing
                            // message and does not add a second one.
                            newMessage = workingMessage;
                            break;
                        }
                    }
                }

                if (newMessage == null)
                {
                    newMessage = new WorkingMessage(Guid.NewGuid())
                    {
                        _token = token
                    };
                    WorkingMessages.Add(newMessage);

                    // Broadcasts only on the transition from zero to one message; later sends stay
                    // silent.
                    if (WorkingMessages.Count == 1)
                    {
                        Logger?.DebugFormatted("Showing worker message {0}", newMessage);
                        Messenger.Default.Send(new WorkingMessage());
                    }
                }

                return newMessage;
            }
        }

        /// <summary>
        /// Check to see if the work message given is currently being processed.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static bool IsWorkRunning(object token)
        {
            lock (WorkingMessages)
            {
                // Uses reference comparison, like Send; a null token matches any message sent
                // without a token.
                return WorkingMessages.Any(msg => token == msg._token);
            }
        }

        /// <summary>
        /// Hides the working message if is displayed
        /// </summary>
        /// <param name="msg">message to be hidden</param>
        /// <returns>true if the message is hidden</returns>
        public static bool Hide(WorkingMessage msg)
        {
            // The finally block raises Hidden even when the message was not present or was already
            // removed, so Hidden can fire more than once.
            try
            {
                lock (WorkingMessages)
                {
                    bool removed = WorkingMessages.Remove(msg);
                    if (removed)
                    {
                        if (WaitEvents.ContainsKey(msg))
                        {
                            Logger?.DebugFormatted("Clearing wait event for '{0}' {1}", msg, msg._id);
                            // Releases every thread blocked in Wait for this message before the
                            // entry is dropped.
                            WaitEvents[msg].Set();
                            WaitEvents.Remove(msg);
                        }

                        // The hide signal goes out only when the list becomes empty, so
                        // overlapping work keeps the indicator visible.
                        if (WorkingMessages.Count == 0)
                        {
                            Logger?.DebugFormatted("Hiding last worker message {0} after {1} ms", msg, msg._timer.ElapsedMilliseconds);
                            Messenger.Default.Send(new WorkingMessage(HideGuid));
                            // The stopwatch is stopped only for the last message, so Elapsed on
                            // other hidden messages keeps counting.
                            msg._timer.Stop();
                        }
                        else if (msg._timer.ElapsedMilliseconds > 6)
                        {
                            Logger?.DebugFormatted("Hiding worker message {0} after {1} ms", msg, msg._timer.ElapsedMilliseconds);
                        }
                    }

                    return removed;
                }
            }
            finally
            {
                //fire the hidden event to signal that processing is done.
                msg.RaiseHidden();
            }
        }

        /// <summary>
        /// Event fired when the Working Message has been hidden
        /// </summary>
        public event EventHandler Hidden;

        /// <summary>
        /// Hides the working message if is displayed
        /// </summary>
        /// <returns>true if the message is hidden</returns>
        public bool Hide()
        {
            return Hide(this);
        }

        /// <summary>
        /// Wait until the message is hidden
        /// </summary>
        /// <remarks>Do not used this to chase infinite loops.  Once a timeout has occurred, all future calls
        /// with the same token are getting the same wait event.</remarks>
        /// <param name="token">token for the work messages</param>
        /// <param name="timeout">Time to wait for message to complete</param>
        public static void Wait(object token, int timeout = Timeout.Infinite)
        {
            ManualResetEventSlim nextEvent;

            lock (WorkingMessages)
            {
                var msg = WorkingMessages.FirstOrDefault(worker => worker._token == token);

                if (msg == null) { return; }

                if (WaitEvents.ContainsKey(msg))
                {
                    nextEvent = WaitEvents[msg];
                }
                else
                {
                    nextEvent = new ManualResetEventSlim(false);
                    WaitEvents.Add(msg, nextEvent);
                }
            }

            try
            {
                Logger?.DebugFormatted("Waiting for worker '{0}' to complete", token);

                // A successful waiter disposes the shared event, so other waiters on the same
                // event can hit ObjectDisposedException; it is caught below and logged.
                if (nextEvent.Wait(timeout))
                {
                    nextEvent.Dispose();
                }
                else
                {
                    Logger?.WarnFormatted("timeout waiting for '{0}'", token);
                    // After a timeout the event is kept in Trash, only once per token, until
                    // Cleanup disposes it.
                    lock (Trash)
                    {
                        //don't add more events, if they keep calling it is very bad.
                        if (!Trash.ContainsKey(token))
                        {
                            Trash.Add(token, nextEvent);
                        }
                    }
                }
            }
            catch (ObjectDisposedException e)
            {
                Logger?.Warn(e.Message, e);
            }
        }

        /// <summary>
        /// Remove and dispose all messages and locks.
        /// </summary>
        public static void Cleanup()
        {
            try
            {
                lock (WorkingMessages)
                {
                    foreach (WorkingMessage msg in WorkingMessages)
                    {
                        //don't send hidden event because this method is assumed to be called at shutdown
                        msg._token = null;
                    }
                    WorkingMessages.Clear();
                    // Disposing the events releases no waiters; those waiters fail with
                    // ObjectDisposedException instead. WaitEvents is not cleared here.
                    foreach (KeyValuePair<WorkingMessage, ManualResetEventSlim> waitEvent in WaitEvents)
                    {
                        //this is the only way to free the pointer and clear out
                        //all the waiting threads.
                        waitEvent.Value.Dispose();
                    }
                }

                lock (Trash)
                {
                    foreach (KeyValuePair<object, ManualResetEventSlim> itemPair in Trash)
                    {
                        itemPair.Value.Dispose();
                    }
                    Trash.Clear();
                }
            }
            catch (ObjectDisposedException e)
            {
                Logger?.Warn(e.Message, e);
                // Retries the whole cleanup after a dispose failure; the retry is unbounded if
                // disposing keeps failing.
                Cleanup();
            }


        }

        /// <summary>
        /// Raises the Hidden Event
        /// </summary>
        protected virtual void RaiseHidden()
        {
            Hidden?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region overrides

        public override string ToString()
        {
            // The text is cached on first use, so later token changes, such as Cleanup nulling it,
            // are not reflected.
            if (_toString == null)
            {
                // Uses the first six characters of the id followed by the token text, or by the
                // token's type name when the token is not a string.
                _toString = _id.ToString().Substring(0, 6);
                if (_token != null)
                {
                    if (_token is string)
                    {
                        _toString += " " + _token;
                    }
                    else
                    {
                        _toString += " " + _token.GetType().Name;
                    }
                }
            }
            return _toString;
        }
        #endregion
    }
}
