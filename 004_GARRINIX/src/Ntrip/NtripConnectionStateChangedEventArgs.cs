/*
 * Carries the new and previous connection states for the event that NtripController raises each
 * time its ConnectionState setter runs.
 */
using System;

namespace GARRINIX.Ntrip
{
    public class NtripConnectionStateChangedEventArgs : EventArgs
    {
        public NtripConnectionState NewState { get; }
        public NtripConnectionState OldState { get; }

        public NtripConnectionStateChangedEventArgs(NtripConnectionState newState, NtripConnectionState oldState)
        {
            NewState = newState;
            OldState = oldState;
        }
    }
}
