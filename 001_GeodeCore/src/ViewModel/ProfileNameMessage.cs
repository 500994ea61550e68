/*
 * Opens the profile-name screen with a slide-up animation, defaulting to the ManageProfiles view
 * context, and carries the callback for the chosen name. On show it passes itself to the screen's
 * view-model through OnLoad.
 */
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    using System;

    public class ProfileNameMessage : ScreenChangeMessage<ProfileNameViewModel>
    {
        public ProfileNameMessage(Action<string> onSelectOk, ViewContext viewContext = null)
            : base(viewContext ?? new ViewContext("ManageProfiles"))
        {
            OnSelectOk = onSelectOk;
            Animation = AnimationType.SlideUp;
        }

        public Action<string> OnSelectOk { get; }

        protected override void OnShow(
            IViewNavigation viewHost,
            GalaSoft.MvvmLight.ViewModelBase
                viewModel,
                bool
                isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);
            ViewModel.OnLoad(this);
        }
    }
}
