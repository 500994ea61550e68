/*
 * Carries the state that BluetoothDataProvider's State setter has just switched to.
 */
using System;

namespace SELVEREN.Common.Android
{
    public class BluetoothStateChangeEventArgs : EventArgs
    {
        public readonly BluetoothState State;

        public BluetoothStateChangeEventArgs(BluetoothState state)
        {
            State = state;
        }
    }
}
