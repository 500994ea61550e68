/*
 * Lists the waypoint export formats; each real format has a Description display label, and
 * NotSpecified has none.
 */
using System.ComponentModel;

namespace Geode.Core.Model
{
      public enum ExportWaypointsFormat
        {
            [Description("JSON File")]
            Json,
            [Description("CSV File")]
            Csv,
            [Description("KML File")]
            Kml,
            [Description("KMZ File")]
            Kmz,
            NotSpecified,
        }
}
