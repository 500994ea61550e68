/*
 * Screen-change request for the waypoint export dialog, carrying the title and the export model
 * the dialog edits. With no view context given it uses the map view context.
 */
using Geode.Core.Model;

using Mvvm.Core;
using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class ExportWaypointsMessage : ScreenChangeMessage<ExportWaypointsViewModel>
    {
        public ExportWaypointsMessage(string title, ExportWaypointsModel exportModel, ViewContext viewContext = null) : 
            base(viewContext ?? WaypointInfoMessage.MapViewContext)
        {
            Title = title;
            ExportModel = exportModel;
        }

        public ExportWaypointsModel ExportModel { get; }

        public string Title { get; }

        protected override void OnShow(IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);

            // Called after base.OnShow so the view model receives the title and model once the
            // screen is shown.
            ViewModel.OnLoad(this);
        }
    }
}
