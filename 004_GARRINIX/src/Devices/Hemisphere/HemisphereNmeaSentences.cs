/*
 * NMEA sentence types, numbered consecutively from D1 at zero.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum HemisphereNmeaSentences
    {
        D1 = 0,
        Dtm,
        Gbs,
        Gga,
        Gll,
        Gns,
        Grs,
        Gsa,
        Gst,
        Gsv,
        Rmc,
        Rre,
        Vtg,
        Zda
    }
}
