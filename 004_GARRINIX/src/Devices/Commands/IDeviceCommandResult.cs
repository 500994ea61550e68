/*
 * Exposes the state of a command sent to a device: whether it completed, synchronously or
 * successfully, any exception, and wait handles for completion and for an error decision. It also
 * reports whether the command was aborted or retried, and its completion time.
 */
using System;
using System.Threading;

namespace GARRINIX.Devices.Commands
{
    public interface IDeviceCommandResult : IDisposable
    {
        bool CompletedSynchronously { get; }

        bool CompletedSuccessfully { get; }

        Exception Exception { get; }

        bool IsComplete { get; }

        WaitHandle CommandWaitHandle { get; }

        bool Abort { get; }

        WaitHandle ErrorDecisionWaitHandle { get; }

        bool HasErrorDecision { get; }

        bool Retry { get; }

        bool IsPending { get; }

        TimeSpan? CompletionTime { get; }

        string CommandId { get; }
    }
}
