using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
    /// <summary>
    /// Log the almanac data. 
    /// </summary>
    public class LogAlmanacDataCommand : JascCommand
    {
        /// <summary>
        /// Asks for the GP almanac sentence, and a reply is expected.
        /// </summary>
        public LogAlmanacDataCommand() : base("GP", "ALM")
        {
            HasReply = true;
        }
    }
}
