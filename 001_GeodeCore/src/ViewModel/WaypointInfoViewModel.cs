using GARRINIX.Geometry;
using Mvvm.Core.ViewModel;
using SELVEREN.Common.Units;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// The distance and bearing from one waypoint to another, in the map's units.
    /// </summary>
    public class WaypointInfoViewModel : ScreenViewModel<WaypointInfoMessage>
    {
        private string _bearing;
        private string _distance;
        private ScreenGeometryViewModel _from;
        private ScreenGeometryViewModel _to;

        /// <summary>
        /// Whole degrees from From to To, for example "124°".
        /// </summary>
        public string Bearing
        {
            get => _bearing;
            private set => Set(ref _bearing, value);
        }

        public string Distance
        {
            get => _distance;
            private set => Set(ref _distance, value);
        }

        public ScreenGeometryViewModel From
        {
            get => _from;
            private set => Set(ref _from, value);
        }

        public ScreenGeometryViewModel To
        {
            get => _to;
            private set => Set(ref _to, value);
        }

        public override void OnLoad(WaypointInfoMessage message)
        {
            From = message.From;
            To = message.To;

            // Only points and waypoints offer "from here to", so both geometries are points.
            var from = (Point2D)From.Geometry;
            var to = (Point2D)To.Geometry;
            Distance = From.Parent.GetDistanceAway(from, to);
            Bearing = string.Format("{0:N0}{1}", GreatCircle.GetBearing(from, to), Unit.Degrees.ShortDisplay);
        }
    }
}
