/*
 * Gathers factory accessors for the Hemisphere receiver command objects. Every property builds a
 * new instance on each access, so callers never share command state between sends.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public static class HemisphereCommands
    {
        public static ReceiverInfoCommand ReceiverInfo => new ReceiverInfoCommand();

        public static GgaCommand GgaCommand => new GgaCommand();

        public static GllCommand GllCommand => new GllCommand();
        
        public static GsaCommand GsaCommand => new GsaCommand();
        
        public static GsvCommand GsvCommand => new GsvCommand();
        
        public static RmcCommand RmcCommand => new RmcCommand();
        
        public static VtgCommand VtgCommand => new VtgCommand();

        public static ZdaCommand ZdaCommand => new ZdaCommand();

        public static GnsCommand GnsCommand => new GnsCommand();

        public static GbsCommand GbsCommand => new GbsCommand();

        public static LogAlmanacDataCommand LogAlmanacDataCommand => new LogAlmanacDataCommand();

        public static JshowCommand Jshow => new JshowCommand();

        public static JBaudCommand JBaud => new JBaudCommand();

        public static JMaskCommand JMask => new JMaskCommand();

        public static JtCommand JtCommand => new JtCommand();

        public static JSaveCommand JSave => new JSaveCommand();

        public static JDiffCommand JDiffCommand => new JDiffCommand();

        public static JResetCommand JReset => new JResetCommand();

        public static JWaasPrnCommand JWaasPrn => new JWaasPrnCommand();

        /// <summary>
        /// Wraps the caller's message in a new JAtlasLimitCommand on each call.
        /// </summary>
        public static JAtlasLimitCommand JAtlasLimit(string message) => new JAtlasLimitCommand(message);

        /// <summary>
        /// An empty additionalInfo selects the single-argument constructor with null and drops
        /// fixedResponse. Any other value, null included, passes both arguments through.
        /// </summary>
        public static JkCommand JkCommand(string additionalInfo = "", string fixedResponse = null) => 
                additionalInfo == "" ? new JkCommand(null) : new JkCommand(additionalInfo, fixedResponse);

        /// <summary>
        /// Uses the same selection as JkCommand: an empty string gives a null-argument command, and
        /// anything else forwards both arguments.
        /// </summary>
        public static JkShowCommand JkShowCommand(string additionalInfo = "", string fixedResponse = null) => 
                additionalInfo == "" ? new JkShowCommand(null) : new JkShowCommand(additionalInfo, fixedResponse);

        /// <summary>
        /// Uses two constructor overloads: the boolean one builds the query form, while
        /// NmeaPrecision passes 8.
        /// </summary>
        public static NmeaPrecisionCommand NmeaPrecisionQuery => new NmeaPrecisionCommand(true);

        public static NmeaPrecisionCommand NmeaPrecision => new NmeaPrecisionCommand(8);
    }
}
