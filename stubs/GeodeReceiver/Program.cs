// Part of the replacement Geode receiver for tests and local runs, standing in for a real Geode (a
// Hemisphere GNSS receiver the app reaches over Bluetooth, which can't be had here).
using System;
using System.Threading;

namespace Stubs.Geode
{
    /// <summary>
    /// Runs the receiver until Ctrl+C:
    /// GeodeReceiver &lt;port&gt; [&lt;nmeaFile&gt; &lt;scriptFile&gt;]
    /// Without files it streams geode.nmea and answers from geode.script, next to the assembly.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: GeodeReceiver <port> [<nmeaFile> <scriptFile>]");
                return 2;
            }

            var nmeaFile = args.Length == 3 ? args[1] : GeodeReceiver.DefaultNmeaFile;
            var scriptFile = args.Length == 3 ? args[2] : GeodeReceiver.DefaultScriptFile;
            using (var receiver = new GeodeReceiver(int.Parse(args[0]), nmeaFile, scriptFile))
            using (var stopped = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                receiver.Start();
                Console.WriteLine($"Geode receiver stand-in listening on 127.0.0.1:{receiver.Port} (Ctrl+C stops it)");
                stopped.Wait();
            }
            return 0;
        }
    }
}
