namespace GARRINIX.Devices.Geode.BluetoothFirmware
{
    /// <summary>
    /// One release of the Geode's Bluetooth module firmware.
    /// </summary>
    public class GeodeBluetoothFirmware
    {
        /// <summary>
        /// The version, in the form the module's BUILD reply gives it.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Where the firmware image can be downloaded from.
        /// </summary>
        public string Url { get; set; }
    }
}
