using System;
using System.Linq;
using System.Text;

namespace GARRINIX.Devices.Hemisphere.PELNERO
{
    /// <summary>
    /// Relays a command by prefixing "$JRELAY,A,$PJSI," and expecting a reply id of "PJSI," plus
    /// the id. Leading '$' is stripped so it is not doubled. E.g. BUILD is sent as
    /// "$JRELAY,A,$PJSI,BUILD\r\n" and awaits "PJSI,BUILD". Timeout is two seconds.
    /// </summary>
    public abstract class PelneroAsciiCommand : HemisphereAsciiCommand
    {
        private readonly StringBuilder _stringResponseData = new StringBuilder();
        private const string ResponsePrefix = "PJSI,";
        private const string Prefix = "$JRELAY,A,$PJSI,";

        protected internal PelneroAsciiCommand(string commandId, string command) : base(ResponsePrefix + commandId.TrimStart('$'),
            Prefix + command.TrimStart('$') + "\r\n")
        {
            Timeout = TimeSpan.FromSeconds(2);
        }

        protected internal PelneroAsciiCommand(string commandId, string command, string fixedReply) : base(ResponsePrefix + commandId.TrimStart('$'), Prefix + command.TrimStart('$') + "\r\n", fixedReply)
        {
            Timeout = TimeSpan.FromSeconds(2);
        }

        /// <summary>
        /// Leading '$' bytes are skipped and the prefix is UTF-8 encoded. Here the line ending goes
        /// on the command bytes, not on the reply id.
        /// </summary>
        protected internal PelneroAsciiCommand(string commandId, byte[] command) : base(ResponsePrefix + commandId.TrimStart('$'), Encoding.UTF8.GetBytes(Prefix).Concat(command.SkipWhile(b => b == (byte) '$')).Concat(Encoding.UTF8.GetBytes("\r\n")).ToArray())
        {
            Timeout = TimeSpan.FromSeconds(2);
        }
    }
}
