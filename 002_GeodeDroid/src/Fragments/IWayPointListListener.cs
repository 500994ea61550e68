/*
 * Receives the waypoint model bound to a row when that row is clicked.
 */
using Geode.Droid.ViewModels;

namespace Geode.Droid.Fragments
{
    public interface IWayPointListListener
    {
        void OnWaypointSelection(SelectableWaypointViewModel waypoint);
    }
}
