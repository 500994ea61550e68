/*
 * Source of GNSS positions that can be asked once, with optional timeout, cancellation and
 * heading, or listened to through PositionChanged, also giving the last position and provider
 * name.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GARRINIX.Positioning;

namespace GARRINIX.Devices
{
    public interface IGeoLocator
    {
        Task<GnssPosition> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);

        bool IsListening { get; }

        event EventHandler<GnssPositionReceivedEventArgs> PositionChanged;
       

        Task<GnssPosition> GetLastKnownLocationAsync();

        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance);

        Task<bool> StopListeningAsync();

        string ProviderName { get; }

        GnssPosition LastReceivedPosition { get; }
    }
}
