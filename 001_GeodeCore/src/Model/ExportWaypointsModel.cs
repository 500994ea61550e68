/*
 * Runs a waypoint export. ExportGeometry checks that geometry, path, file name and extension are
 * present, builds an ExportWaypointPathManager from the model's format and functions, picks a CSV,
 * KML, KMZ or JSON store by format, records an analytics event and saves. Completion comes back
 * through the store's OnSaveComplete, which records a second analytics event and forwards the
 * result to OnExportWaypointsComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geode.Core.Services;

namespace Geode.Core.Model
{
    public class ExportWaypointsModel
    {
        private readonly IAnalytics _analytics;
        /// <summary>
        /// Holds the store from the most recent export; each call replaces it.
        /// </summary>
        private GeometryFileStoreBase _exportFileStore;

        /// <summary>
        /// A public delegate field rather than an event; it is invoked with this model as sender
        /// when the store reports a completed save.
        /// </summary>
        public EventHandler<SuccessMessageEventArgs> OnExportWaypointsComplete;

        /// <summary>
        /// NotSpecified yields null here, which ExportGeometry rejects as an invalid extension.
        /// </summary>
        public Func<ExportWaypointsFormat, string> GetExtension { get; set; } = (f =>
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

        public ExportWaypointsModel(IAnalytics analytics)
        {
            _analytics = analytics;
        }


        public string ExportFileExtension => GetExtension(ExportWaypointsFormat);
        public string ExportFileName { get; set; }
        public string ExportFilePath => GetPath(ExportWaypointsFormat);
        public ExportWaypointsFormat ExportWaypointsFormat { get; set; }

        public List<SerializableGeometry> GeometryData { get; set; }
        /// <summary>
        /// Has no default; it must be set before ExportGeometry, because reading ExportFilePath
        /// calls it.
        /// </summary>
        public Func<ExportWaypointsFormat, string> GetPath { get; set; }

        public void ExportGeometry()
        {
            if (GeometryData == null || !GeometryData.Any())
            {
                throw new InvalidOperationException("Not Geometry Data to export.");
            }

            if (string.IsNullOrWhiteSpace(ExportFilePath))
            {
                throw new InvalidOperationException("Invalid Path for export.");
            }

            if (string.IsNullOrWhiteSpace(ExportFileName))
            {
                throw new InvalidOperationException("Invalid Filename for export.");
            }

            if (string.IsNullOrWhiteSpace(ExportFileExtension))
            {
                throw new InvalidOperationException("Invalid Extension for export.");
            }

            var pathManager = new ExportWaypointPathManager(ExportWaypointsFormat, ExportFileName, GetPath, GetExtension);

            // A format with no case of its own is written as JSON; NotSpecified reaches this only
            // if a replaced GetExtension returns a non-empty extension for it.
            switch (ExportWaypointsFormat)
            {
                case ExportWaypointsFormat.Csv:
                    _exportFileStore = new GeometryFileStoreCsv(pathManager);
                    _analytics.TrackEvent("Export Started: CSV");
                    break;
                case ExportWaypointsFormat.Kml:
                    _exportFileStore = new GeometryFileStoreKml(pathManager, KmlOutputFormat.Kml);
                    _analytics.TrackEvent("Export Started: KML");
                    break;
                case ExportWaypointsFormat.Kmz:
                    _exportFileStore = new GeometryFileStoreKml(pathManager, KmlOutputFormat.Kmz);
                    _analytics.TrackEvent("Export Started: KMZ");
                    break;
                case ExportWaypointsFormat.Json:
                default:
                    _exportFileStore = new GeometryFileStoreJson(pathManager);
                    _analytics.TrackEvent("Export Started: JSON");
                    break;
            }

            _exportFileStore.GeometryData = GeometryData;
            // The handler is attached before Save, so a completion raised during Save is still
            // seen.
            _exportFileStore.OnSaveComplete += (sender, e) =>
            {
                _analytics.TrackEvent("Export Saved");
                OnExportWaypointsComplete(this, e);
            };
            _exportFileStore.Save();
        }
    }
}
