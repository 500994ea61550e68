using GalaSoft.MvvmLight;
using Mvvm.Core;

namespace Geode.Core.ViewModel.Profiles
{
    /// <summary>
    /// Opens the manage profiles screen in its own "ManageProfiles" context, which the screens it
    /// opens (such as the profile name dialog) share.
    /// </summary>
    public class ManageProfilesMessage : ScreenChangeMessage<ManageProfilesViewModel>
    {
        public ManageProfilesMessage() : base(new ViewContext("ManageProfiles"))
        {
        }

        protected override void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow)
        {
            // The base runs first so that ViewModel is set before OnLoad is called on it.
            base.OnShow(viewHost, viewModel, isReshow);
            ViewModel.OnLoad(this);
        }

        protected override void OnHidden(IViewNavigation viewHost)
        {
            base.OnHidden(viewHost);
            // Tells the view model the screen is gone, so a profile applied later is not
            // reported as applied in this screen.
            ViewModel.OnHidden();
        }
    }
}
