/*
 * Receiver environment choices; with no explicit values, OpenSky is zero.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum ReceiverEnvironment
    {
        OpenSky,
        Forest,
        Fast,
        Custom
    }
}
