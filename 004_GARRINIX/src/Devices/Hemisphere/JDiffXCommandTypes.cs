namespace GARRINIX.Devices.Hemisphere
{
    /// <summary>
    /// Defines Hemisphere JDiffX Commands
    /// </summary>
    /// <remarks>
    /// Hemisphere JDiffX commands are preceded by ASCII characters '$JDIFFX' and have a command code corresponding to the values below, followed by parameters appropriate to the command type.  Example
    /// <code>
    /// $JDIFFX,TYPE,4,PASSWORD*
    /// 
    /// TYPE is the command
    /// 4 is the type (CORRECTIONTYPE.NTRIP)
    /// PASSWORD is the string password
    /// </code>
    /// Command responses follow a similar structure
    /// <code>
    /// $JDIFFX,TYPE,4,PASSWORD*
    /// </code>
    /// </remarks>
    public enum JDiffXCommandTypes
    {
        /// <summary>
        /// Values run from 0 in order and are used as the command codes; append new commands only
        /// at the end.
        /// </summary>
        AVAILABLE = 0,
        EXCLUDE,
        INCLUDE,
        SOURCE,
        TYPE
    }
}
