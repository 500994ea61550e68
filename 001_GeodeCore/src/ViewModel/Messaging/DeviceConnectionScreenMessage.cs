/*
 * Screen-change message that opens the device connection view, carrying the device, a
 * first-connection flag and a port name for its view model.
 */
using Geode.Core.Model;
using Mvvm.Core;

namespace Geode.Core.ViewModel.Messaging
{
    public class DeviceConnectionScreenMessage : ScreenChangeMessage<DeviceConnectionViewModel>
    {
        public DeviceConnectionScreenMessage() : base(ViewContext.CleanOnMain)
        {
        }

        public IDeviceInfo Device { get; set; }
        public bool IsFirstTimeConnection { get; set; }
        public string PortName { get; set; }

        protected override void OnShow(IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel,
            bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);
            // Runs after base.OnShow, including on a reshow, so the view model reloads from this
            // message each time the screen is shown.
            ViewModel.OnLoad(this);
        }
    }
}
