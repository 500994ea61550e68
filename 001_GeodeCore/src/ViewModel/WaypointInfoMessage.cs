using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// Opens the "from here to" screen for two waypoints on the map view context.
    /// </summary>
    public class WaypointInfoMessage : ScreenChangeMessage<WaypointInfoViewModel>
    {
        /// <summary>
        /// The context of the map screen and of the screens shown over it.
        /// </summary>
        public static readonly ViewContext MapViewContext = new ViewContext("Map");

        public WaypointInfoMessage(ScreenGeometryViewModel from, ScreenGeometryViewModel to) : base(MapViewContext)
        {
            From = from;
            To = to;
        }

        public ScreenGeometryViewModel From { get; }

        public ScreenGeometryViewModel To { get; }

        protected override void OnShow(IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel, bool isReshow)
        {
            // The base runs first so that ViewModel is set before OnLoad is called on it.
            base.OnShow(viewHost, viewModel, isReshow);

            ViewModel.OnLoad(this);
        }
    }
}
