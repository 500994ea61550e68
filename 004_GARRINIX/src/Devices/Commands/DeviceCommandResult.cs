/*
 * Tracks one device command from send to completion and, on failure, until the caller decides what
 * to do next. A stopwatch starts at construction, and the first Complete call records its elapsed
 * time. Complete marks success or stores the exception, then signals CommandWaitHandle.
 * ErrorDecisionWaitHandle is released at once on success. After a failed Complete it stays
 * unsignalled until DecideToAbort, DecideToIgnore or DecideToRetry is called. Both handles are
 * created lazily under Locker, and after Dispose releases them their getters throw.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace GARRINIX.Devices.Commands
{
	public class DeviceCommandResult : IDeviceCommandResult, IDisposable
	{
		public Boolean Abort { get; private set; }
		private Boolean _disposed;
		private Boolean _hasErrorDecision;
		private Boolean _isComplete;
		/// <summary>
		/// Created on the first read of CommandWaitHandle. Until then, signalling skips it, because
		/// the getter builds the event already set from IsComplete.
		/// </summary>
		private ManualResetEvent _waitHandle;
		private ManualResetEvent _errorDecisionWaitHandle;
	    private TimeSpan? _elapsed = null;
		
		private readonly Object _locker = new Object();
		private readonly Stopwatch _stopWatch = new Stopwatch();

		protected internal DeviceCommandResult()
		{
            _stopWatch.Start();
		}

		public DeviceCommandResult(String commandId) : this()
		{
			CommandId = commandId;
		}

		public String Response { get; set; }
		public String CommandId { get; set; }

		public WaitHandle CommandWaitHandle
		{
			get
			{
				lock (Locker)
				{
					if (_disposed)
					{
						throw new ObjectDisposedException("The device command result has been disposed.");
					}
					// The event starts in the IsComplete state, so a handle requested after
					// completion is already signalled and a late waiter does not block.
					return _waitHandle ?? (_waitHandle = new ManualResetEvent(IsComplete));
				}
			}
		}

		public bool CompletedSuccessfully { get; private set; }
		public bool CompletedSynchronously { get; private set; }

		public bool Disposed
		{
			get { return _disposed; }
		}

        public WaitHandle ErrorDecisionWaitHandle
		{
			get
			{
				lock (Locker)
				{
					if (Disposed)
					{
						throw new ObjectDisposedException("The device command result has been disposed.");
					}
					// Same lazy pattern: a handle first requested after a decision has been made
					// starts set.
					return _errorDecisionWaitHandle ?? (_errorDecisionWaitHandle = new ManualResetEvent(HasErrorDecision));
				}
			}
			
		}

		public Exception Exception { get; private set; }

		public bool HasErrorDecision
		{
			get
			{
				lock (Locker)
				{
					return _hasErrorDecision;
				}
			}
			private set
			{
				lock (Locker)
				{
					_hasErrorDecision = value;
				}
			}
		}

		public bool IsComplete
		{
			get
			{
				return _isComplete;
			}
			private set
			{
				lock (Locker)
				{
					_isComplete = value;
				}
			}
		}

		public bool Retry { get; private set; }

		protected Object Locker
		{
			get { return _locker; }
		}

		public bool IsPending { get; internal set; }

		public virtual void Complete(bool completedSynchronously = false)
		{
	        // The first completion fixes CompletionTime; later calls keep that first reading.
	        if (!_elapsed.HasValue)
	        {
	            _elapsed = _stopWatch.Elapsed;
	        }

            lock (Locker)
			{
				// The flags are set before signalling, so a thread woken by the handle already
				// sees IsComplete and CompletedSuccessfully as true.
				IsComplete = true;
				CompletedSuccessfully = true;
				CompletedSynchronously = completedSynchronously;
				HasErrorDecision = true; //there's no error decision to be made.
				SignalWaitHandle();
				SignalDecisionWaitHandle(); //there's no error decision to be made.
			}
		}

		public void Complete(Exception exception, bool completedSynchronously = false)
		{
			if (!_elapsed.HasValue)
			{
				_elapsed = _stopWatch.Elapsed;
			}

			lock (Locker)
			{
				IsComplete = true;
				CompletedSuccessfully = false;
				CompletedSynchronously = completedSynchronously;
				// HasErrorDecision stays false here, so anyone waiting on ErrorDecisionWaitHandle
				// keeps blocking until one of the Decide methods runs.
				Exception = exception;
				//there should be an error decision to be made.
				SignalWaitHandle();
			}
		}

        /// <summary>
        /// this will record the amount of time it took to send a command and receive a response. if it's called multiple times, after the first time, the value returned will always be the time of the first call
        /// </summary>
	    public TimeSpan? CompletionTime
	    {
	        get { return _elapsed; }
	    }

		public void DecideToAbort()
		{
			lock (Locker)
			{
				// Every Decide method sets both Retry and Abort, so a later decision fully
				// replaces an earlier one.
				HasErrorDecision = true;
				Retry = false;
				Abort = true;
				SignalDecisionWaitHandle();
			}
		}

		public void DecideToIgnore()
		{
			//consider the send successful
			lock (Locker)
			{
				HasErrorDecision = true;
				Retry = false;
				Abort = false;
				SignalDecisionWaitHandle();
			}
		}

		public void DecideToRetry()
		{
			lock (Locker)
			{
				HasErrorDecision = true;
				Retry = true;
				Abort = false;
				SignalDecisionWaitHandle();
			}
		}

		public void Dispose()
		{
			lock (Locker)
            {
                // Monitor locks are re-entrant, so taking Locker here and again inside
                // Dispose(bool) does not deadlock.
                Dispose(true);
            }
		}

		protected virtual void Dispose(bool disposing)
		{
			lock (Locker)
            {
                // A second Dispose call finds _disposed set and does nothing.
                if (disposing && !_disposed)
                {
                    _disposed = true;

                    if (_waitHandle != null)
                    {
                        _waitHandle.Dispose();
                    }

                    if (_errorDecisionWaitHandle != null)
                    {
                        _errorDecisionWaitHandle.Dispose();
                        _errorDecisionWaitHandle = null;
                    }
                    
                    _stopWatch.Stop();
                }
            }
		}

		private void SignalDecisionWaitHandle()
		{
			lock (Locker)
			{
				// After disposal the handle may already be disposed, so Set is skipped rather than
				// called on it.
				if (!Disposed && _errorDecisionWaitHandle != null)
				{
					_errorDecisionWaitHandle.Set();
				}
			}
		}

		private void SignalWaitHandle()
		{
			lock (Locker)
			{
				if (!_disposed && _waitHandle != null)
				{
					_waitHandle.Set();
				}
			}
		}
	}
}
