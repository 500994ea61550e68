/*
 * Builds the receiver reset command, which by default sends an ALL reset and expects a
 * memory-reset reply; AsHardReset switches this instance to a BOOT reset with a started reply.
 */
using System;

namespace GARRINIX.Devices.Hemisphere
{
    public class JResetCommand : JSaveCommand
    {
        public JResetCommand() : base("JRESET", "$JRESET,ALL\r\n")
        {
            FixedResponse = "$> Resetting Memory";
        }

        public JResetCommand AsHardReset()
        {
            UpdateCommand("$JRESET,BOOT\r\n");
            FixedResponse = "$>STARTED";
            return this;
        }
    }
}
