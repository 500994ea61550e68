// Part of the replacement NTRIP caster for tests and local runs, standing in for a real caster (a
// server that can't be had here).
using System;
using System.Linq;
using System.Threading;

namespace Stubs.Ntrip
{
    /// <summary>
    /// Runs the caster until Ctrl+C:
    /// NtripCaster &lt;port&gt; &lt;mount&gt;:&lt;format&gt; [&lt;mount&gt;:&lt;format&gt; ...] &lt;user&gt;:&lt;password&gt; &lt;correctionsFile&gt;
    /// Every mount point given here asks for Basic authentication.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: NtripCaster <port> <mount>:<format> [<mount>:<format> ...] <user>:<password> <correctionsFile>");
                return 2;
            }

            var mountPoints = args.Skip(1).Take(args.Length - 3)
                .Select(a => a.Split(new[] { ':' }, 2))
                .Select(p => new NtripMountPoint(p[0], p.Length > 1 ? p[1] : string.Empty));
            var credentials = args[args.Length - 2].Split(new[] { ':' }, 2);

            using (var caster = new NtripCaster(int.Parse(args[0]), mountPoints, credentials[0],
                       credentials.Length > 1 ? credentials[1] : string.Empty, args[args.Length - 1]))
            using (var stopped = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                caster.Start();
                Console.WriteLine($"NTRIP caster listening on 127.0.0.1:{caster.Port} (Ctrl+C stops it)");
                stopped.Wait();
            }
            return 0;
        }
    }
}
