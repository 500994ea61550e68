/*
 * Contract for a GNSS device that reports fix quality, fix type, position, position status and
 * satellite information, both as current properties and as change events. It also raises an Error
 * event and can be enabled or disabled, synchronously or asynchronously.
 */
using System;
using System.Threading.Tasks;
using GARRINIX.Positioning;

namespace GARRINIX.Devices
{
    public interface IGnssDevice
    {
        event EventHandler<GnssDeviceErrorEventArgs> Error;

        event EventHandler<GnssFixQualityChangedEventArgs> GnssFixQualityChanged;

        event EventHandler<GnssPositionReceivedEventArgs> GnssPositionReceived;

        event EventHandler<GnssPositionStatusChangedEventArgs> GnssPositionStatusChanged;

        event EventHandler<GnssSatelliteInfoReceivedEventArgs> GnssSatelliteInfoReceived;

        FixQuality FixQuality { get; }

        FixType FixType { get; }

        GnssPosition Position { get; }

        GnssPositionStatus Status { get; }

        GnssSatelliteInfo SatelliteInfo { get; }

        bool IsEnabled { get; }

        void Disable();

        Task DisableAsync();

        void Enable();

        Task EnableAsync();
    }
}
