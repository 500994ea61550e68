/*
 * Positioning engine kinds, with Unknown as the zero default.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum GpsEngine
    {
        Unknown = 0,
        DF4r,
        DF5r,
        Atlasiii
    }
}
