/*
 * Carries an exception from device handling together with a flag that marks whether the error is
 * fatal.
 */
using System;

namespace GARRINIX.Devices
{
    public class GnssDeviceErrorEventArgs : EventArgs
    {
        public GnssDeviceErrorEventArgs(Exception exception, bool fatal)
        {
            Exception = exception;
            Fatal = fatal;
        }

        public Exception Exception { get; private set; }

        public bool Fatal { get; private set; }
    }
}
