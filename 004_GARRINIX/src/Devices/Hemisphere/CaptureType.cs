/*
 * Whether data is captured as binary messages or as NMEA sentences.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum CaptureType
    {
        Binary = 0,
        Nmea
    }
}
