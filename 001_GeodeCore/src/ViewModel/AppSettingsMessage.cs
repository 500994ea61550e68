/*
 * Opens the preferences screen in the CleanOnMain context and, once shown, hands itself to the
 * view model's OnLoad so that view model can later hide the screen.
 */
using Geode.Core.ViewModel;
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    public class AppSettingsMessage : ScreenChangeMessage<AppSettingsViewModel>
    {
        #region Constructor(s)
        public AppSettingsMessage() : base(ViewContext.CleanOnMain)
        {
        }
        #endregion

        #region Protected Method(s)
        protected override void OnShow(IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);
            ViewModel.OnLoad(this);
        }
        #endregion

    }
}
