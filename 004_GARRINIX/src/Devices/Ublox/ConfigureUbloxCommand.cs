/*
 * Base for the configuration commands in this folder: wraps a message id and payload into a
 * UbloxCommand whose length is taken from the payload.
 */
namespace GARRINIX.Devices.Ublox
{
    public class ConfigureUbloxCommand : UbloxCommand
    {
        public const byte StandardNmeaClass = 0xF0;

        /// <summary>
        /// Passes a fixed 6 ahead of the message id and expects the standard acknowledgement reply;
        /// a null payload throws when Length is read.
        /// </summary>
        public ConfigureUbloxCommand(byte messageId, byte[] payload, string commandName = "CFG-MSG") : base(commandName, 6, messageId, (ushort)payload.Length, payload)
        {
            CommandAcknowledgementReplyType = UbloxResponse.StandardAcknowledgement;
            
        }
    }
}
