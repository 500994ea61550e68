/*
 * Screen message for the TCP server settings, shown with ViewContext.None. When shown, it passes
 * itself to the view model's OnLoad so the enabled state is read again.
 */
using Mvvm.Core;
using Geode.Core.Services;
using GalaSoft.MvvmLight;
using Geode.Core.Properties;
using Mvvm.Core.Notification;

namespace Geode.Core.ViewModel
{
    public class ConfigureTcpServerMessage : ScreenChangeMessage<ConfigureTcpServerViewModel>
    {
        public ConfigureTcpServerMessage(): base(ViewContext.None)
        {
        }

        protected override void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);
            ViewModel.OnLoad(this);
        }
    }
}
