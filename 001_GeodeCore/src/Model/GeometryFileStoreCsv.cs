/*
 * Exports point geometries to a CSV file at the path manager's location. Loading is not supported.
 * Save rebuilds the file from scratch, writes a fixed header row and one row per point, then
 * stores the saved list in GeometryData and raises OnSaveComplete. Exceptions are not caught here,
 * so a failure reaches the caller and no completion event is raised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELVEREN.Common;
using SELVEREN.Common.Csv;
using SELVEREN.Common.Logging;
using GARRINIX.Geometry;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Globalization;

namespace Geode.Core.Model
{
    public class GeometryFileStoreCsv : GeometryFileStoreBase
    {
        private readonly object _lockDummy = new object();

        public GeometryFileStoreCsv(IFileStorePathManager pathManager) : base(pathManager)
        {
        }

        public Func<IEnumerable<string>> GetCsvHeader { get; set; }

        public override List<SerializableGeometry> LoadData()
        {
            throw new NotSupportedException();
        }

        public override void Save(List<SerializableGeometry> geometryData = null)
        {
            // A null argument means the current GeometryData is exported.
            geometryData = geometryData ?? GeometryData;
            if (!Directory.Exists(PathManager.Path))
            {
                Directory.CreateDirectory(PathManager.Path);
            }

            var file = Path.Combine(PathManager.Path, $"{PathManager.Filename}.{PathManager.Extension}");
            // The old file is deleted first because File.OpenWrite does not truncate. Without it,
            // a shorter export would leave trailing bytes of the previous file.
            if (File.Exists(file))
            {
                File.Delete(file);
            }

            using (var sw = new StreamWriter(File.OpenWrite(file)))
            {
                // The lock only serializes Save calls on this same instance.
                lock (_lockDummy)
                {
	                var exp = new CsvExporter(sw);
                    var payload = new CsvPayload(new List<string>{"Number", "Name", "Description", "GeometryType", "Latitude", "Longitude", "Elevation", "GeoidOffset"});
	                foreach (var point in geometryData)
                    {
                        // Any geometry that is not a Point2D stops the export with
                        // NotSupportedException. Nothing has been exported yet at that point, so
                        // the file is left empty.
                        if (!(point.Geometry is GARRINIX.Geometry.Point2D))
                        {
                            throw new NotSupportedException();
                        }

                        string elev = null;
                        if (point.Geometry is Point3D point3D)
                        {
                            elev = point3D.Z.ToString(CultureInfo.InvariantCulture);
                        }
                        // Columns follow the header order, with latitude from Y and longitude from
                        // X. Numbers use the invariant culture, so a point with Y 51.5 gives
                        // "51.5" in any locale. A missing number, elevation or geoid offset
                        // becomes a null cell.
                        payload.AddData(new List<string>{point.Number?.ToString(), point.Name, point.Description, "Point", ((Point2D)point.Geometry).Y.ToString(CultureInfo.InvariantCulture), ((Point2D)point.Geometry).X.ToString(CultureInfo.InvariantCulture), elev, point.GeoidalOffset?.ToString(CultureInfo.InvariantCulture)});
                    }

                    exp.ProgressChanged += WhenCsvExportProgressUdpates;
                    exp.ExportCsvPayload(payload);
                    sw.Flush();
                    // Stored only after the export has completed.
                    GeometryData = geometryData;
                    NotifySaveComplete(new SuccessMessageEventArgs(true));
                }
            }
        }

        private void WhenCsvExportProgressUdpates(object sender, ProgressEventArgs e)
        {

        }

    }
}
