namespace Geode.Core.Model
{
    /// <summary>
    /// How a receiver is reached: a wired serial port, a Bluetooth link, Apple's iAP2 accessory
    /// protocol, or Bluetooth serial (SPP). Uncategorized is the default of an unset class.
    /// </summary>
    public enum DeviceClass
    {
        Uncategorized,
        Serial,
        Bluetooth,
        AppleIap2,
        BTSerial
    }
}
