/*
 * GNSS device fed by NMEA, adding events for GGA strings, battery and diagnostic information,
 * every sentence, and checksum or parse failures, plus a nullable NMEA precision.
 */
using System;
using GARRINIX.Nmea;

namespace GARRINIX.Devices
{
    public interface INmeaGnssDevice : IGnssDevice
    {
        event EventHandler<NmeaGgaStringEventArgs> GgaReceived;

        event EventHandler<BatteryInfoReceivedEventArgs> BatteryInfoReceived;

        event EventHandler<AtlasDiagnosticInfoRecievedEventArgs> AtlasDiagnosticInfoReceived;

        event EventHandler<NmeaEventArgs> NmeaChecksumFailed;

        event EventHandler<NmeaEventArgs> NmeaParseFailed;

        event EventHandler<NmeaEventArgs> NmeaReceived;

        int? NmeaPrecision { get; }

    }
}
