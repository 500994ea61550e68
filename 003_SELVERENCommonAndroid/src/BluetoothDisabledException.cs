/*
 * Declares an exception derived from ChangeableMessageException whose constructors pass their
 * arguments straight to the base.
 */
using SELVEREN.Common.Core;
using System;

namespace SELVEREN.Common.Android;

public class BluetoothDisabledException : ChangeableMessageException
{
    /// <summary>
    /// Sets no message of its own here.
    /// </summary>
    public BluetoothDisabledException() { }
    public BluetoothDisabledException(string message) : base(message) { }

    public BluetoothDisabledException(string message, Exception innerException) :
        base(message, innerException) { }
}
