/*
 * Device that exposes an NTRIP controller for correction streams.
 */
using GARRINIX.Ntrip;

namespace GARRINIX.Devices
{
    public interface INtripDevice
    {
        NtripController NtripController { get; }
    }
}
