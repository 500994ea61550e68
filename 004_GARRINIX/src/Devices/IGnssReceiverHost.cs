/*
 * Keeps registered GnssReceiver types, optionally appending them at the end, and detects which one
 * a data provider carries, taking an optional type hint. Connect attaches a chosen type directly.
 * The active receiver is exposed as Current and announced by an event, and detection results can
 * be read per provider.
 */
using System;
using System.Collections.Generic;

namespace GARRINIX.Devices
{
    public interface IGnssReceiverHost : IDisposable
    {
        void RegisterReceiver<T>()
            where T : GnssReceiver;

        void RegisterReceiver<T>(bool appendToEnd)
            where T : GnssReceiver;

        bool DetectReceiverType(string receiverTypeHint = null);

        IGnssReceiver DetectReceiverType(IGnssDataProvider provider, bool leaveEnabled = false, string receiverTypeHint = null);

        bool Connect<T>(IGnssDataProvider provider) where T : IGnssReceiver;

        IGnssReceiver Current { get; }

        void UpdateDataProvider(IGnssDataProvider dataProvider);

        event EventHandler CurrentGnssDeviceChanged;

        IList<DetectionResult> GetDetectionResults(IGnssDataProvider dataProvider);

        event EventHandler<GnssDeviceErrorEventArgs> ReceiverError; 
    }
}
