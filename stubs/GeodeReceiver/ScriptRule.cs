// Part of the replacement Geode receiver for tests and local runs, standing in for a real Geode (a
// Hemisphere GNSS receiver the app reaches over Bluetooth, which can't be had here).
using System;
using System.Collections.Generic;
using System.IO;

namespace Stubs.Geode
{
    /// <summary>
    /// One rule of a script file: the command lines it answers and its reply. A line
    /// "&lt;prefix&gt; =&gt; &lt;reply&gt;" answers a command that starts with the prefix (ignoring case and
    /// leading white space); "= &lt;command&gt; =&gt; &lt;reply&gt;" answers a command that is exactly that
    /// text (ignoring surrounding white space). These are the matches of TestSerialPort.AnswerWith
    /// and GeodeScripts.Exactly in the tests. The characters \r\n in the reply stand for CR LF.
    /// </summary>
    internal sealed class ScriptRule
    {
        private const string Arrow = "=>";

        private readonly string _command;
        private readonly bool _exact;

        private ScriptRule(string command, bool exact, string reply)
        {
            _command = command;
            _exact = exact;
            Reply = reply;
        }

        /// <summary>
        /// The reply, with its line ends as CR LF.
        /// </summary>
        public string Reply { get; }

        /// <summary>
        /// Reads the rules of a script file, in file order; blank lines and '#' lines are skipped.
        /// </summary>
        /// <exception cref="FormatException">A rule line has no "=>" or no command.</exception>
        public static IReadOnlyList<ScriptRule> Load(string scriptFile)
        {
            var rules = new List<ScriptRule>();
            foreach (var line in File.ReadAllLines(scriptFile))
            {
                var text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                var arrow = text.IndexOf(Arrow, StringComparison.Ordinal);
                var command = arrow < 0 ? string.Empty : text.Substring(0, arrow).Trim();
                var exact = command.StartsWith("=", StringComparison.Ordinal);
                if (exact)
                {
                    command = command.Substring(1).Trim();
                }
                if (command.Length == 0)
                {
                    throw new FormatException($"{scriptFile}: not a rule: {line}");
                }

                var reply = text.Substring(arrow + Arrow.Length).Trim().Replace(@"\r\n", "\r\n");
                rules.Add(new ScriptRule(command, exact, reply));
            }
            return rules;
        }

        /// <summary>
        /// Whether the rule answers the command line (given without its CR LF).
        /// </summary>
        public bool Matches(string commandLine)
        {
            return _exact
                ? commandLine.Trim() == _command
                : commandLine.TrimStart().StartsWith(_command, StringComparison.OrdinalIgnoreCase);
        }
    }
}
