// Plain stand-in for the App Center SDK (Microsoft.AppCenter), an online analytics and crash
// reporting service that is not rebuilt here. Nothing is sent anywhere; events go to the debug output.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Stands in for App Center analytics.
    /// </summary>
    public static class Analytics
    {
        /// <summary>
        /// Writes the event and its properties to the debug output.
        /// </summary>
        /// <param name="name">Name of the event.</param>
        /// <param name="properties">Properties of the event; may be null.</param>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var text = properties == null
                ? name
                : name + " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            System.Diagnostics.Debug.WriteLine("Analytics event: " + text);
        }
    }
}
