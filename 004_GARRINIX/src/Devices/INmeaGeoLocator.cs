/*
 * Locator that also exposes an NMEA processor.
 */
namespace GARRINIX.Devices
{
    public interface INmeaGeoLocator : IGeoLocator
    {
        INmeaProcessor NmeaProcessor { get; }
    }
}
