namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Which reply completes a <see cref="UbloxCommand"/>.
    /// </summary>
    public enum UbloxResponse
    {
        /// <summary>
        /// An ACK-ACK (or ACK-NAK) carrying the command's class and id.
        /// </summary>
        StandardAcknowledgement = 0,

        /// <summary>
        /// A message with the command's class and id, whose payload is the reply.
        /// </summary>
        MatchedCommandId,

        /// <summary>
        /// A message with the command's class and id, then an ACK-ACK (polls of CFG messages).
        /// </summary>
        CommandIdReplyAndStandardAcknowledgement
    }
}
