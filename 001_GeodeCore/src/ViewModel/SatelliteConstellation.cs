/*
 * Satellite systems a value can name. Unknown is zero, so it is the default.
 */
namespace Geode.Core.ViewModel
{
    public enum SatelliteConstellation
    {
        Unknown,
        Gps,
        Glonass,
        Sbas,
        Beidou,
        Galileo,
        Qzss
    }
}
