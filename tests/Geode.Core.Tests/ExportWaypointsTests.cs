/*
 * The constructor clears the notifications and deletes the saved waypoints. It then connects,
 * loads the map and marks two waypoints, each at a fix pushed just before it. The theory runs the
 * export dialog once per format and reads the written file, unzipping doc.kml for KMZ. It checks
 * that the file holds every waypoint's name and both coordinate pairs, that a completion toast
 * appeared and that the dialog closed. The fact checks that a missing name or format blocks both
 * the OK command and a direct export, and that no file is written.
 */
using System;
using System.IO;
using System.IO.Compression;
using Geode.Core.Model;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The map's waypoints are exported through the export dialog in each file format.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class ExportWaypointsTests
    {
        private readonly AppFixture _app;
        private readonly MapViewModel _map;

        public ExportWaypointsTests(AppFixture app)
        {
            _app = app;
            _app.Notifications.Clear();
            // With the saved waypoints gone, the map loads empty, so only the two marked below are
            // exported.
            File.Delete(Path.Combine(_app.Locations.LocalAppDataFolder, "GeodeWaypoints.json"));
            _app.Connect();
            _map = _app.Container.Get<MapViewModel>();
            _map.Load();
            // Each fix is confirmed before marking, so each waypoint takes the position pushed
            // just before it.
            Assert.NotNull(_app.PushFix(41.75, -111.5));
            _map.MarkWaypointCommand.Execute(null);
            Assert.NotNull(_app.PushFix(41.625, -111.875));
            _map.MarkWaypointCommand.Execute(null);
        }

        [Theory]
        [InlineData(ExportWaypointsFormat.Csv)]
        [InlineData(ExportWaypointsFormat.Kml)]
        [InlineData(ExportWaypointsFormat.Kmz)]
        [InlineData(ExportWaypointsFormat.Json)]
        public void ExportedFileHoldsTheWaypointsNamesAndCoordinates(ExportWaypointsFormat format)
        {
            var dialog = OpenExportDialog();
            var name = "trip-" + format;
            // The dialog shows the model's format before the user picks one.
            _ = dialog.ExportWaypointsFormat;
            dialog.ExportWaypointsFormat = format;
            dialog.ExportFileName = name;
            dialog.SelectOkCommand.Execute(null);

            // The extension is the format's name in lower case, so Kmz with the name trip-Kmz
            // gives trip-Kmz.kmz.
            var file = Path.Combine(_app.Locations.ExportFilesFolder, name + "." + format.ToString().ToLowerInvariant());
            // KMZ is a zip archive, so its text is read from the entry inside it and not from the
            // raw bytes.
            var content = format == ExportWaypointsFormat.Kmz ? ReadKmz(file) : File.ReadAllText(file);
            foreach (var waypoint in _map.ScreenGeometry)
            {
                Assert.Contains(waypoint.Name, content);
            }

            // The coordinates are searched as plain text, so every format must write them in this
            // decimal form.
            Assert.Contains("41.75", content);
            Assert.Contains("-111.5", content);
            Assert.Contains("41.625", content);
            Assert.Contains("-111.875", content);
            Assert.NotNull(_app.Notifications.WaitForToast(t => t.Message == "Export complete."));
            // A successful export closes the dialog, so the current view model is no longer the
            // export dialog.
            Assert.IsNotType<ExportWaypointsViewModel>(_app.CurrentViewModel);
        }

        [Fact]
        public void ExportNeedsAFileNameAndAFormat()
        {
            var dialog = OpenExportDialog();
            // With no file name yet, OK is disabled, and the model throws
            // InvalidOperationException when asked to export.
            Assert.False(dialog.SelectOkCommand.CanExecute(null));
            Assert.Throws<InvalidOperationException>(() => dialog.ExportModel.ExportGeometry());

            dialog.ExportFileName = "unnamed-format";
            // NotSpecified counts as no format, so a name alone is still not enough to export.
            dialog.ExportWaypointsFormat = ExportWaypointsFormat.NotSpecified;
            Assert.Throws<InvalidOperationException>(() => dialog.ExportModel.ExportGeometry());

            // The pattern matches any extension, so a refused export must leave no file at all.
            Assert.Empty(Directory.GetFiles(_app.Locations.ExportFilesFolder, "unnamed-format*"));
            // Cancel closes the dialog, so the map is current again for the next test.
            dialog.CancelCommand.Execute(null);
        }

        private ExportWaypointsViewModel OpenExportDialog()
        {
            // The command is checked first, so a disabled export fails here and not as a wrong
            // view model type.
            Assert.True(_map.ExportGeometryCommand.CanExecute(null));
            _map.ExportGeometryCommand.Execute(null);
            return Assert.IsType<ExportWaypointsViewModel>(_app.CurrentViewModel);
        }

        private static string ReadKmz(string file)
        {
            using (var zip = ZipFile.OpenRead(file))
            using (var reader = new StreamReader(zip.GetEntry("doc.kml").Open()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
