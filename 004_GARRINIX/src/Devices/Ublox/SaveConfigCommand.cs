/*
 * Defines three commands that share configuration message id 0x09 and differ only in their fixed
 * 13-byte payload and command name. The three commands save the current settings, reset to
 * defaults, and load stored settings. Each payload is three four-byte masks followed by one device
 * byte, in the order labelled in SaveConfigCommand.
 */
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// No reply type is set here, so acknowledgement handling uses ConfigureUbloxCommand's default.
    /// </summary>
    public class SaveConfigCommand : ConfigureUbloxCommand  
    {
        public const byte CfgCfgId = 0x09;

        public SaveConfigCommand() : base(CfgCfgId, CreatePayload(), "CFG-CFG")
        {
        }

        private static byte[] CreatePayload()
        {
            return new byte[]
            {
                0x00, 0x00, 0x00, 0x00, // Clear mask
                0xFF, 0xFF, 0x00, 0x00, // Save mask, all current configurations
                0x00, 0x00, 0x00, 0x00, // Load mask
                0x03 // Device mask
            };
        }

    }

    /// <summary>
    /// Sets both the clear mask and the load mask in one message. ResetReceiverConfiguration sends
    /// this command before reapplying its defaults.
    /// </summary>
    public class ResetDefaultsCommand : ConfigureUbloxCommand
    {
        public ResetDefaultsCommand() : base(SaveConfigCommand.CfgCfgId, CreatePayload(), "CFG-RESET-DEFAULTS")
        {
        }

        private static byte[] CreatePayload()
        {
            return new byte[]
            {
                0xFF, 0xFB, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00,
                0xFF, 0xFF, 0x00, 0x00,
                0x03
            };
        }
    }

    /// <summary>
    /// Only the load mask is set; nothing is cleared or saved.
    /// </summary>
    public class LoadConfigCommand : ConfigureUbloxCommand
    {
        public LoadConfigCommand() : base(SaveConfigCommand.CfgCfgId, CreatePayload(), "CFG-CFG-LOAD")
        {
        }

        private static byte[] CreatePayload()
        {
            return new byte[]
            {
                0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00,
                0xFF, 0xFF, 0x00, 0x00,
                0x03
            };
        }
    }
}
