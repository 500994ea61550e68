/*
 * The constructor deletes the saved waypoints and connects. The test marks a waypoint at a pushed
 * fix and checks that its point matches the fix to seven decimal places, with Y as latitude and X
 * as longitude. A second map view model then loads the waypoint back with the same name and point.
 * Marking another waypoint there checks that the numbering goes on from the loaded one.
 */
using System.IO;
using GARRINIX.Geometry;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The map marks waypoints at the receiver's position and keeps them in the local folder.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class WaypointTests
    {
        private readonly AppFixture _app;

        public WaypointTests(AppFixture app)
        {
            _app = app;
            // Starting with no saved waypoints, Assert.Single sees only the waypoint marked in the
            // test.
            File.Delete(Path.Combine(_app.Locations.LocalAppDataFolder, "GeodeWaypoints.json"));
            _app.Connect();
        }

        [Fact]
        public void MarkedWaypointIsAtTheCurrentPositionAndLoadsBack()
        {
            var map = _app.Container.Get<MapViewModel>();
            map.Load();
            Assert.NotNull(_app.PushFix(41.75, -111.5));

            Assert.True(map.MarkWaypointCommand.CanExecute(null));
            map.MarkWaypointCommand.Execute(null);

            var marked = Assert.Single(map.ScreenGeometry);
            // Y holds the latitude and X the longitude, compared to seven decimal places.
            Assert.Equal(41.75, ((Point2D) marked.Geometry).Y, 7);
            Assert.Equal(-111.5, ((Point2D) marked.Geometry).X, 7);

            var reopened = _app.Container.Get<MapViewModel>();
            // Loading through a view model got again from the container reads the waypoint back
            // from the local folder.
            reopened.Load();
            var loaded = Assert.Single(reopened.ScreenGeometry);
            Assert.Equal(marked.Name, loaded.Name);
            Assert.Equal(41.75, ((Point2D) loaded.Geometry).Y, 7);
            Assert.Equal(-111.5, ((Point2D) loaded.Geometry).X, 7);

            // Numbering goes on above the loaded waypoints, so a number names one waypoint.
            Assert.NotNull(_app.PushFix(41.625, -111.875));
            reopened.MarkWaypointCommand.Execute(null);
            // The newest waypoint is first in ScreenGeometry, numbered one above the loaded one.
            Assert.Equal(marked.Number + 1, reopened.ScreenGeometry[0].Number);
        }
    }
}
