/*
 * Builds and parses the receiver command that chooses which SBAS satellite PRNs are tracked.
 * Setting Mode rebuilds the outgoing text from the SBAS cluster table. Parsing a reply goes the
 * other way: each returned field is added to the PRN list and used to infer the mode. Before each
 * character is parsed, the length of the current command text decides whether a fixed
 * acknowledgement is expected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
    public class JWaasPrnCommand : HemisphereAsciiCommand
    {
        public const string ID = "JWAASPRN";

        /// <summary>
        /// Bare query form. Its length is the threshold ProcessChar uses to tell a query from a set
        /// command.
        /// </summary>
        private const string AsciiCommand = "$JWAASPRN\r\n";

        private SBAS _mode;
        private List<string> _currentPrnList = new List<string>();

        public JWaasPrnCommand() : base(ID, AsciiCommand)
        {
            Timeout = TimeSpan.FromSeconds(2);
        }

        public SBAS Mode 
        { 
            get => _mode;
            set
            {
                _mode = value;
                UpdateCommandMode();
            }
        }

        public List<string> CurrentPrnCodes 
        { 
            get => _currentPrnList;
            set => _currentPrnList = value;
        }

        private void UpdateCommandMode()
        {
            var command = new StringBuilder();

            command.Append("$JWAASPRN");

            switch (_mode)
            {
                case SBAS.Auto:
                    command.Append(",AUTO");
                    break;
                case SBAS.EGNOS:
                case SBAS.GAGAN:
                case SBAS.MSAS:
                case SBAS.SDCM:
                case SBAS.SouthPAN:
                case SBAS.WAAS:
                    // Enumerable.First throws if no cluster carries this SBAS code. A cluster
                    // listing PRNs p and q produces $JWAASPRN,p,q followed by CRLF.
                    var cluster = SbasCluster.SbasClusters.First(sbas => sbas.SbasCode == this._mode);
                    foreach (var prnCode in cluster.PrnCodes)
                    {
                        command.Append("," + prnCode);
                    }
                    break;
                // None is sent as a single 0 field. OnFieldParsed maps a PRN list made only of 0
                // entries back to None.
                case SBAS.None:
                    command.Append(",0");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            command.Append("\r\n");

            this.UpdateCommand(command.ToString());
        }

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new NotImplementedException("SBAS PRN is a global setting and cannot be configured per port");
        }

        /// <summary>
        /// When the current command text plus CRLF is longer than the bare query, a set command is
        /// assumed and the short $&gt; acknowledgement is expected. Otherwise the fixed response is
        /// cleared before the character goes to the base parser.
        /// </summary>
        protected override ParseResult ProcessChar(char ch, ReceiverReplyArgs args)
        {
            if ((this.ToString() + "\r\n").Length > AsciiCommand.Length)
            {
                FixedResponse = "$>\r\n";
            }
            else
            {
                FixedResponse = string.Empty;
            }

            return base.ProcessChar(ch, args);
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {
            // A non-numeric field such as AUTO leaves fieldDataNumber at 0, and the cluster lookup
            // below then uses that 0.
            int.TryParse(fieldData, out var fieldDataNumber);

            var clusters = SbasCluster.SbasClusters.Where(cluster => cluster.PrnCodes.Contains(fieldDataNumber));

            var sbasClusters = clusters as SbasCluster[] ?? clusters.ToArray();

            var count = sbasClusters.Count();

            // PRN fields build up in the current list, with duplicates skipped. The list is not
            // cleared here, so repeated replies keep adding to it unless CurrentPrnCodes is
            // replaced.
            if (!fieldData.Contains("AUTO") && !_currentPrnList.Contains(fieldData))
            {
                _currentPrnList.Add(fieldData);
            }

            if (fieldData.Equals("AUTO"))
            {
                _mode = SBAS.Auto;
            }
            else if (count == 1)
            {
                // A PRN sets the SBAS mode only when exactly one cluster contains it. A PRN found
                // in several clusters, or in none, leaves the mode unchanged.
                _mode = sbasClusters.First().SbasCode;
            }

            if (fieldData.Equals("0"))
            {
                // Only a list made up entirely of 0 entries means SBAS is off. A 0 alongside real
                // PRNs keeps the mode inferred from those PRNs.
                if (_currentPrnList.All(s => s == "0"))
                {
                    _mode = SBAS.None;
                }
            }

            return true;
        }
    }
}
