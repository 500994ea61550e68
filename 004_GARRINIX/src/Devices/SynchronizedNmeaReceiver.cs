/*
 * A generic NMEA receiver whose processor is a SynchronizedNmeaGnssDevice sharing its logger.
 * SynchronizedNmea exposes that processor with its specific type.
 */
using SELVEREN.Common.Logging;

namespace GARRINIX.Devices
{
    public class SynchronizedNmeaReceiver : NmeaGnssReceiver
    {
        public SynchronizedNmeaReceiver(ILogger logger) : base(logger, new SynchronizedNmeaGnssDevice(logger))
        {
        }

        public SynchronizedNmeaGnssDevice SynchronizedNmea => (SynchronizedNmeaGnssDevice)NmeaProcessor;

        public override string ReceiverName => Properties.Resources.PerformanceNMEAReceiverType;
    }
}
