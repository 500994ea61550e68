using System.ComponentModel;

namespace GARRINIX.Devices.Hemisphere
{
    /// <summary>
    /// The Description text is the name shown for each port.
    /// </summary>
    public enum Port
    {
        /// <summary>
        /// Represents a bluetooth connection for A4135-based receivers
        /// </summary>
        [Description("Bluetooth")]
        PORTA = 0,
        /// <summary>
        /// Represents the serial connection for A4135-based receivers
        /// </summary>
        [Description("Serial")]
        PORTB,
        /// <summary>
        /// Represents the USB connection for A4135-based receivers 
        /// </summary>
        [Description("USB")]
        PORTU
    }
}
