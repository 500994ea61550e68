/*
 * Processes raw data from its settable data provider into NMEA device events, tracking the last
 * receive time and an estimated update rate.
 */
using System;

namespace GARRINIX.Devices
{
    public interface INmeaProcessor : INmeaGnssDevice, IDisposable
    {
        ReceiverUpdateRates EstimatedUpdateRate { get; }

        void ProcessRawNmeaData(GnssDataReceivedEventArgs e);

        event EventHandler<EventArgs> DataProviderChanged;

        IGnssDataProvider DataProvider { get; set; }

        TimeSpan LastReceiveTime { get; }
    }
}
