/*
 * Wraps text in a JRELAY sentence addressed to a port, defaulting to port A and empty data, and
 * expects no reply. Data and Port can be changed after construction; each setter rebuilds the
 * whole sentence from both stored values, so changing one keeps the other.
 */
using SELVEREN.Common.Logging;
using System;
using System.Collections.Generic;

namespace GARRINIX.Devices.Hemisphere
{
    public class JRelayCommand : HemisphereAsciiCommand
    {
        private string _data;
        private string _port;

        public JRelayCommand(string data = "", string port = "A") : base("$JRELAY", BuildSentence(data, port))
        {
            this._data = data;
            this._port = port;
            this.HasReply = false;
        }
        /// <summary>
        /// Relays another command by using its AsciiCommand text as the data.
        /// </summary>
        public JRelayCommand(HemisphereAsciiCommand command, string port = "A") : this(command.AsciiCommand, port)
        { 
        }

        public string Data
        {
            get => _data;
            set
            {
                _data = value;
                UpdateCommand(BuildSentence(_data, _port));
            }
        }

        public string Port
        {
            get => _port;
            set
            {
                _port = value;
                UpdateCommand(BuildSentence(_data, _port));
            }
        }

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new NotImplementedException();
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)

        {
            return false;
        }

        private static string BuildSentence(string data, string port)
        {
            // The "\\n" literal adds a backslash and an n, not a newline, before the closing CR
            // LF; data "$JI" on port B gives "$JRELAY,B,$JI" then those two characters then CR LF.
            return "$JRELAY," + port + "," + data + "\\n" + "\r\n";
        }
    }
}
