using GalaSoft.MvvmLight;
using Mvvm.Core.ViewModel;

namespace Mvvm.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: a screen message written the way Geode.Core writes its own, loading its view
    /// model when shown and telling it when hidden.
    /// </summary>
    public class SampleScreenMessage : ScreenChangeMessage<SampleScreenViewModel>
    {
        public SampleScreenMessage()
            : base(new ViewContext("Sample"))
        {
        }

        protected override void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);
            ViewModel.OnLoad(this);
        }

        protected override void OnHidden(IViewNavigation viewHost)
        {
            base.OnHidden(viewHost);
            ViewModel.OnHidden();
        }
    }

    /// <summary>
    /// Test helper: the view model of <see cref="SampleScreenMessage"/>; it holds the message from
    /// load until hidden.
    /// </summary>
    public class SampleScreenViewModel : ScreenViewModel<SampleScreenMessage>
    {
        public SampleScreenMessage Message { get; private set; }

        public override void OnLoad(SampleScreenMessage message)
        {
            Message = message;
        }

        public void OnHidden()
        {
            Message = null;
        }
    }
}
