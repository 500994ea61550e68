/*
 * Defines an exception subclass of ChangeableMessageException; each constructor only forwards to
 * the matching base constructor.
 */
using SELVEREN.Common.Core;
using System;

namespace SELVEREN.Common.Android;


public class BluetoothPermissionException : ChangeableMessageException
{
    /// <summary>
    /// Adds no message or state of its own.
    /// </summary>
    public BluetoothPermissionException() { }
    public BluetoothPermissionException(string message) : base(message) { }

    public BluetoothPermissionException(string message, Exception innerException) :
        base(message, innerException) { }
}
