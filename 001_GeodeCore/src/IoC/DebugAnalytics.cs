/*
 * Implements the analytics interface by printing each call to the console; no state is kept, so
 * the three calls work in any order.
 */
using System;
using System.Collections.Generic;
using Geode.Core.Services;

namespace Geode.Core.IoC
{
    public class DebugAnalytics : IAnalytics
    {
        public void Initialize()
        {
            Console.WriteLine($"Debug analytics initialzied.");
        }

        public void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"Debug analytics TrackEvent: {name} ->");
            if (properties != null)
            {
                // Each pair prints on its own line in KeyValuePair's "[key, value]" form; a null
                // dictionary prints just the header.
                Console.WriteLine(string.Join(Environment.NewLine, properties));
            }
        }

        public void CaptureException(Exception exception)
        {
            Console.WriteLine($"Debug analytics CaptureException: {exception}");
        }
    }
}
