/*
 * Screen-change message that opens the NTRIP info screen in the map view context, keeps the
 * MainViewModel passed in as Parent, and calls the view model's OnLoad with itself on every show.
 */
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    public class NtripInfoMessage : ScreenChangeMessage<NtripInfoViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NtripInfoMessage"/> class.
        /// </summary>
        public NtripInfoMessage(MainViewModel parent) : base(WaypointInfoMessage.MapViewContext)
        {
            Parent = parent;
        }

        public MainViewModel Parent { get; }

        protected override void OnShow(Mvvm.Core.IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);
            ViewModel.OnLoad(this);
        }
    }
}
