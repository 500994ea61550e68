/*
 * Writes the geometry list with SharpKml as a KML document, or as a zipped KMZ when
 * KmlOutputFormat is Kmz. Loading is not supported. Each item becomes a placemark with its name,
 * its description and extended data for Number, plus ToPointName when it is set. Point2D and
 * Point3D geometries get a point coordinate, and any other geometry type leaves the placemark
 * without geometry. The file is overwritten, then GeometryData is updated and OnSaveComplete
 * raised. Exceptions are not caught, so a failure throws and no event is raised.
 */
using System;
using SharpKml.Dom;
using SharpKml.Engine;
using System.IO;
using System.Collections.Generic;

namespace Geode.Core.Model
{
    public class GeometryFileStoreKml : GeometryFileStoreBase
    {
        public GeometryFileStoreKml(IFileStorePathManager pathManager, KmlOutputFormat kmlOutputFormat ) : base(pathManager)
        {
            KmlOutputFormat = kmlOutputFormat;
        }

        public KmlOutputFormat KmlOutputFormat { get; set; }

        public override List<SerializableGeometry> LoadData()
        {

            throw new NotSupportedException();
        }

        public override void Save(List<SerializableGeometry> geometryData = null)
        {
            // A null argument means the current GeometryData is written.
            geometryData = geometryData ?? GeometryData;
            var kml = new Document();
            SharpKml.Base.KmlFactory.RegisterExtension<Document, Placemark>();
            foreach (var point in geometryData)
            {
                var placeMark = new Placemark
                {
                    Name = point.Name,
                    Description = new Description { Text = point.Description },
                    ExtendedData = new ExtendedData(),
                };

                // A null Number gives an empty string, because ToString on an empty nullable int
                // returns an empty string.
                placeMark.ExtendedData.AddData(new Data { Name = "Number", Value = point.Number.ToString() } );

                if (!string.IsNullOrEmpty(point.ToPointName))
                {
                    placeMark.ExtendedData.AddData(new Data { Name = "ToPointName", Value = point.ToPointName });
                }

                switch (point.Geometry.GeometryType)
                {
                    case GARRINIX.Geometry.GeometryType.Point2D:
	                    
                        // The Vector takes latitude first, so Y is passed before X, e.g. X -0.12
                        // and Y 51.5 become latitude 51.5 and longitude -0.12.
                        placeMark.Geometry = new SharpKml.Dom.Point {Coordinate = new SharpKml.Base.Vector(((GARRINIX.Geometry.Point2D)point.Geometry).Y, ((GARRINIX.Geometry.Point2D)point.Geometry).X)};
                        break;
                    case GARRINIX.Geometry.GeometryType.Point3D:
	                    
	                    // Z is passed as the third Vector argument, which gives the point an
	                    // altitude.
	                    placeMark.Geometry = new SharpKml.Dom.Point { Coordinate = new SharpKml.Base.Vector(((GARRINIX.Geometry.Point3D)point.Geometry).Y, ((GARRINIX.Geometry.Point3D)point.Geometry).X, ((GARRINIX.Geometry.Point3D)point.Geometry).Z) };
                        break;
                }

                kml.AddChild(placeMark);
            }

            if (!Directory.Exists(PathManager.Path))
            {
                Directory.CreateDirectory(PathManager.Path);
            }

            var file = Path.Combine(PathManager.Path, $"{PathManager.Filename}.{PathManager.Extension}");

            var kmlResult = KmlFile.Create(kml, false);

            // The KMZ is built from the KML file already created, so both formats hold the same
            // document.
            var kmzResult = KmlOutputFormat == KmlOutputFormat.Kmz ? KmzFile.Create(kmlResult) : null;

            // FileMode.Create truncates an existing file, so a shorter output leaves no old bytes
            // behind.
            using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                if(kmzResult != null)
                {
                    kmzResult.Save(stream);
                }
                else
                {
                    kmlResult.Save(stream);
                }

            }

            GeometryData = geometryData;
            NotifySaveComplete(new SuccessMessageEventArgs(true));
        }
    }

}
