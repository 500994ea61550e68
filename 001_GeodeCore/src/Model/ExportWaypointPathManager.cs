/*
 * Supplies the folder, file name and extension for one waypoint export; the path and the extension
 * are computed on every read by replaceable functions applied to the fixed format.
 */
using System;

namespace Geode.Core.Model
{
    public class ExportWaypointPathManager : IFileStorePathManager
    {
        /// <summary>
        /// With no path function the path is the current directory "."; with no extension function,
        /// Json, Csv, Kml and Kmz map to their lowercase names and NotSpecified maps to null.
        /// </summary>
        public ExportWaypointPathManager(ExportWaypointsFormat format, string filename, Func<ExportWaypointsFormat, string> getPathFunc = null, Func<ExportWaypointsFormat, string> getExtensionFunc = null)
        {
            this.ExportWaypointsFormat = format;
            Filename = filename;
            GetPath = getPathFunc ?? (f =>
            {
                return ".";
            });
            GetExtension = getExtensionFunc ?? (f =>
            {
                switch (f)
                {
                    case ExportWaypointsFormat.Json:
                        return "json";
                    case ExportWaypointsFormat.Csv:
                        return "csv";
                    case ExportWaypointsFormat.Kml:
                        return "kml";
                    case ExportWaypointsFormat.Kmz:
                        return "kmz";
                    default:
                        return null;
                }
            });
        }

        public ExportWaypointsFormat ExportWaypointsFormat { get; }
        /// <summary>
        /// Both are re-evaluated on each access, so replacing GetExtension or GetPath later changes
        /// the result.
        /// </summary>
        public string Extension => GetExtension(ExportWaypointsFormat);
        public string Filename { get; set; }
        public Func<ExportWaypointsFormat, string> GetExtension { get; set; }
        public Func<ExportWaypointsFormat, string> GetPath { get; set; }
        public string Path => GetPath(ExportWaypointsFormat);
    }
}
