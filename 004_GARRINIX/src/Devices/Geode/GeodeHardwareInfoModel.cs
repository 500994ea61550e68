using GARRINIX.Devices.Geode.BluetoothFirmware;

namespace GARRINIX.Devices.Geode
{
    /// <summary>
    /// Hardware information for one Geode, as the hardware information service returns it (JSON).
    /// </summary>
    public class GeodeHardwareInfoModel
    {
        /// <summary>
        /// The newest Bluetooth module firmware released for this Geode's hardware, or null when
        /// there is none.
        /// </summary>
        public GeodeBluetoothFirmware BluetoothFirmware { get; set; }
    }
}
