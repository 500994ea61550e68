namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// CFG-MSG for one NMEA message: class, id and the rate on the port the command arrives on
    /// (0 off, 1 once per navigation solution).
    /// </summary>
    public class SetMessageRateCommand : ConfigureUbloxCommand
    {
        public SetMessageRateCommand(UbloxNmeaMessages message, byte rate)
            : base(PollMessageConfigCommand.CfgMsgId, new[] { StandardNmeaClass, (byte)message, rate }, "CFG-MSG-" + message)
        {
        }
    }
}
