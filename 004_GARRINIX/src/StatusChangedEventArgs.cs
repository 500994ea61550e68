/*
 * Event arguments carrying one status string, set once at construction.
 */
using System;

namespace GARRINIX
{
    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(string status)
        {
            Status = status;
        }

        public string Status { get; }
    }
}
