/*
 * Screen-change request that opens the geometry editor for one ScreenGeometryViewModel and hands
 * itself to the editor's view model once the screen is shown.
 */
using Geode.Core.Services;

using Mvvm.Core;
using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class EditGeometryMessage : ScreenChangeMessage<EditGeometryViewModel>
    {
        public EditGeometryMessage(ScreenGeometryViewModel geometry) : base(ViewContext.None)
        {
            Geometry = geometry;
        }

        #region Properties

        public ScreenGeometryViewModel Geometry { get; }

        #endregion


        protected override void OnShow(IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);

            // Runs after base.OnShow so the view model is available; OnLoad gives the editor
            // access to Geometry.
            ViewModel.OnLoad(this);
        }
    }
}
